using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public partial class playerBuilder:MonoBehaviour {

  private void getClosestCellToMouse() {// gets the cord that the user's mousePosition lies / indicates

    Vector2 mousePos = Input.mousePosition;

    // coverts in-game unit to pixel unit
    mousePos = CameraController.self.mainCamera.ScreenToWorldPoint(mousePos);

    // Taking ydiff off before rounding lowers the rounded x index by exactly one for these tools.
    if(placingType == 4 || placingType == 5) {
      // these tools point at a position lower than the traditional wall
      mousePos.y -= ydiff;
    }

    float gridX = mousePos.x; // abbr for readability
    // Removes the first cell's height and the lift of layer p.z, so the rounding below works in
    // the current layer's own grid. p.z itself is never changed by this method.
    float gridY = mousePos.y - (firstCellOrigin.y + (p.z * zdiff));
    // rounds X and Y to the nearest whole number
    int y = Mathf.RoundToInt(gridX / xdiff);
    // y rounds along world x, where getCellPosition moves xdiff per unit of (cell.y - cell.x). x
    // rounds along world y, where it moves ydiff per unit of (cell.x + cell.y).
    int x = Mathf.RoundToInt(gridY / ydiff);
    // For a real cell, the sum and the difference always share parity. So both odd or both even
    // lands on a cell, and mixed parity means the cursor is on the seam between cells. C# % gives
    // -1 for negative odd numbers, so these tests also hold below zero.
    if(x % 2 != 0 && y % 2 != 0) {

      // the lowest X or leftmost Cord
      int min_x = (y + 1) / 2;

      // Example: x = 5, y = 3 gives p.x = 3 - 2 = 1 and p.y = 2 + 2 = 4, whose sum is 5 and
      // difference 3. Integer division truncates toward zero, which matters for negative values.
      p.x = ((x + 1) / 2) - min_x;
      p.y = ((x - 1) / 2) + min_x;
    } else if((y + x) % 2 == 0) {
      // if the mouse is in a full square
      // Grid coords are calculatable if the numbers are both even
      int min_x = y / 2;
      // subtract the bottom Cord from the upperCord to get Grid X
      // for any given point Grid X will start at 0 (furthest left) and
      // go up to negative.
      p.x = (x / 2) - (min_x);
      // add the two numbers together to get grid Y.
      p.y = (x / 2) + (min_x);

    } else if((y + x) % 2 != 0) {// if the mouse is in a rhombus square (a 2 pixel line in-between cells)

      // Seam case: a base cell is derived from whichever index is even, then it and three
      // neighbours are compared by distance to the cursor.
      int newx = 0;//placeholders init
      int newy = 0;

      if(x % 2 == 0) {
        // now get grid x by subtracting half the odd vect.x from half the even vect.y
        newx = x / 2 - (y + 1) / 2;
        newy = x / 2 + (y + 1) / 2;

      } else if(y % 2 == 0) {
        // half the evenY - half the rounded upper oddY = gridx,
        //  and add the two to get grid y.
        int min_x = (y + 2) / 2;
        newx = ((x + 1) / 2) - min_x;
        newy = ((x - 1) / 2) + min_x;
      }

      // calculate the 4 cells involved with the rhombus
      Vector3 A = getCellPosition(newx, newy, p.z);
      // B, C and D are the neighbours of base cell A at (+1,0), (+1,-1) and (0,-1).
      Vector3 B = getCellPosition(newx + 1, newy, p.z);
      Vector3 C = getCellPosition(newx + 1, newy - 1, p.z);
      Vector3 D = getCellPosition(newx, newy - 1, p.z);
      //put them in a list
      Vector3[]options = new Vector3[4];
      options[0] = A;
      options[1] = B;
      options[2] = C;
      options[3] = D;

      // find which Cell is closest to mousePos
      int numberClosest = 0; // which of the 4 elements of options is closest to mouse.pos
      // The Vector3 positions convert to Vector2 here, so their depth is ignored. With the strict
      // < below, a tie keeps the earlier cell in A, B, C, D order.
      float distanceClosest = Vector2.Distance(mousePos, options[0]);
      // check if the mouse is closer to Cell B, C, or D
      for(int i = 1; i < 4; i++) {
        float calc = Vector2.Distance(mousePos, options[i]);
        if(calc < distanceClosest) {
          numberClosest = i;
          distanceClosest = calc;
        }
      }

      switch(numberClosest) {// whichever number is the least is the place that the mouse is nearest to
      case 0://a
        p.x = newx;
        p.y = newy;
        break;
      case 1://b
        p.x = newx + 1;
        p.y = newy;
        break;
      case 2://c
        p.x = newx + 1;
        p.y = newy - 1;
        break;
      case 3://d
        p.x = newx;
        p.y = newy - 1;
        break;
      }
    }
    // check if the cord p is within the allowed grid area
    bool inMapArea = false;

    // same gates every redraw below. lastp only advances at the end of the method, so every
    // restore in between still sees the previous cell.
    bool same = cord.same(p, lastp);

    // The itemID and areaID lookups in this block are made only when p is in the main range.
    if(cellInMainRange(p)) { // handles interactions when moving mouse across cell while not clicking

      if(placingType == 0 && placingNumber == 0 && !builderUI.onUI && builderUI.dockingDestination.Contains(itemID[p.z, p.x, p.y])) {

        builderUI.self.lastSelectedDock = docks.IndexOf(p);

        builderUI.self.showDockInfo();
      } else if(!builderUI.dockingDestination.Contains(itemID[p.z, p.x, p.y]) && builderUI.self.showingDockInfo) {
        builderUI.self.hideDockInfo();
      }

      if(placingType == 0 && placingNumber == 0 && !builderUI.onUI && !same) {// non click while mouse-moving functions

        if(builderUI.sleepableFurniture.Contains(itemID[p.z, p.x, p.y])) {
          builderUI.self.showQuartersInfo(areaID[p.z, p.x, p.y]);
          tipHandler.addTip(30);
        }

        if(builderUI.hyperdriveFurnitre.Contains(itemID[p.z, p.x, p.y])) {
          string content = chargingHyperdrive ? "<color=lime>CHARGING</color>" : "<color=red>NOT CHARGING</color>";
          builderUI.self.showTooltipTitle(content + System.Environment.NewLine + "<color=grey>(Left click to toggle)</color>");
          showingHyperdrive = true;
        }
      } else if(!builderUI.sleepableFurniture.Contains(itemID[p.z, p.x, p.y]) && !Input.GetKey(KeyCode.LeftShift) && builderUI.self.showingQuartInfo) {
        builderUI.self.hideQuartersInfo();
      } else if(builderUI.hyperdriveFurnitre.Contains(itemID[p.z, p.x, p.y]) == false && showingHyperdrive) {
        showingHyperdrive = false;
        builderUI.self.hideTooltip();
      }

    }

    // The previous ghost wall colors must be restored before the tile tool records new ones
    // further down. Otherwise the saved colors would be the green ghost color.
    if(!same) {
      hideLanewayGhosts();

      // handles the moving functionality of the blueprintGhoster
      // updates the selector to show the proper room size
      if(blueprintGhoster.rendering) {
        placingType = 0;
        placingNumber = 0;
        blueprintGhoster.self.updateGhostPosition(p);
      }

      // neighboringtiles to the placing location - these tiles show ghost walls
      // used to display a ghost wall when not grabbing a tile
      for(int i = 0; i < adjacents.Count; i++) {
        if(cellInRange(adjacents[i])) {
          if(tileRens[adjacents[i].z, adjacents[i].x, adjacents[i].y] != null) {
            tileRens[adjacents[i].z, adjacents[i].x, adjacents[i].y].color = adjacentColors[i];
          }
        }
      }

      // remove data from the adjacents list
      adjacents.Clear();
      adjacentColors.Clear();

    }

    // The map is 64 by 64; p.z is not checked here.
    if(p.x >= 0 && p.x < 64 && p.y >= 0 && p.y < 64) {
      inMapArea = true;
    }

    // Everything in this block indexes with p, so it only runs inside the map. Outside it, the
    // highlighter, pointer text and this.buildable keep their last values.
    if(inMapArea) {

      // only redraw when the cursor moved
      if(!same) {

        // clears all elements from the cursorOomitted list
        // used for hiding and drawing a path and its dots
        for(int i = 0; i < cursorOmitted.Count; i++) {
          if(tileRens[cursorOmitted[i].z, cursorOmitted[i].x, cursorOmitted[i].y] != null) {
            tileRens[cursorOmitted[i].z, cursorOmitted[i].x, cursorOmitted[i].y].color = cursorOmittedColors[i];
            LwallRens[cursorOmitted[i].z, cursorOmitted[i].x, cursorOmitted[i].y].color = cursorOmittedColors[i];
            RwallRens[cursorOmitted[i].z, cursorOmitted[i].x, cursorOmitted[i].y].color = cursorOmittedColors[i];
            CwallRens[cursorOmitted[i].z, cursorOmitted[i].x, cursorOmitted[i].y].color = cursorOmittedColors[i];
          }

          if(itemRens[cursorOmitted[i].z, cursorOmitted[i].x, cursorOmitted[i].y] != null) {
            itemRens[cursorOmitted[i].z, cursorOmitted[i].x, cursorOmitted[i].y].color = cursorOmittedColors[i];
          }

          if(jobRens[cursorOmitted[i].z, cursorOmitted[i].x, cursorOmitted[i].y] != null) {
            // Cells marked for salvage go back to idleColor rather than their saved color.
            if(jobRens[cursorOmitted[i].z, cursorOmitted[i].x, cursorOmitted[i].y].sprite == salvageSelector) {
              jobRens[cursorOmitted[i].z, cursorOmitted[i].x, cursorOmitted[i].y].color = idleColor;
            } else {
              jobRens[cursorOmitted[i].z, cursorOmitted[i].x, cursorOmitted[i].y].color = cursorOmittedColors[i];
            }
          }

          if(scaffoldRens[cursorOmitted[i].z, cursorOmitted[i].x, cursorOmitted[i].y] != null) {
            scaffoldRens[cursorOmitted[i].z, cursorOmitted[i].x, cursorOmitted[i].y].color = cursorOmittedColors[i];
          }
        }

        // Cleared only after every saved color has been written back. The cursorOmit call below
        // refills the lists for the new cell.
        cursorOmitted.Clear();
        cursorOmittedColors.Clear();

        // hides the cells that block the view of the placing location
        if(placingNumber > 0) {

          cursorOmit(getViewBlockingCells(p, true));
        }

        // color resetting
        if(cellID[lastp.z, lastp.x, lastp.y] != 0 && tileRens[lastp.z, lastp.x, lastp.y] != null && highlightingNew && lastp.z == p.z) {
          tileRens[lastp.z, lastp.x, lastp.y].color = lastpCol;
        }

        highlightingNew = false;

        // indicate with the cell the mouse is current on with orange
        // ONlY WHEN NOT USING PlACING TOOLS
        if(cellID[p.z, p.x, p.y] != 0 && tileRens[p.z, p.x, p.y] != null && placingNumber == 0 && placingType == 0) {
          highlightingNew = true;
          // Saved before tinting so the next move can restore it; the tile's own alpha is kept in
          // the orange.
          lastpCol = tileRens[p.z, p.x, p.y].color;
          Color highlightColor = new Color(.8f, .5f, 0, 1);
          highlightColor.a = tileRens[p.z, p.x, p.y].color.a;
          tileRens[p.z, p.x, p.y].color = highlightColor;
        }


        if(placingType == 0 && placingNumber == 0 && !builderUI.onUI && getItemID(p) == 0 && getCellID(p) == 0) {
          builderUI.self.hideTooltip();
        }
      }
      //visually showing the cursor cell - either a selector or an orange highlight.
      Vector3 vec = getCellPosition(p.x, p.y, p.z);
      // 0.051 lower z than the cell it marks.
      Vector3 vecnew = new Vector3(vec.x, vec.y, vec.z - .051f);
      highlighter.transform.position = vecnew;

      // indicate when the cursor is at a point beyond the threshold
      if(p.x < 16 || p.x > 47 || p.y < 16 || p.y > 47) {
        highlighterRen.color = Color.red;
      } else {
        highlighterRen.color = Color.white;
      }

      // indicate the  name of the tile at the cursor cell
      string txt = string.Empty;

      if(cellID[p.z, p.x, p.y] == 0) { // indicate with text
        txt = "(space)";
      } else {
        txt = builderUI.tileNames[cellID[p.z, p.x, p.y]];
      }
      // putting item name into the pointerInfo
      if(itemID[p.z, p.x, p.y] > 0) {
        txt += System.Environment.NewLine + builderUI.itemNames[itemID[p.z, p.x, p.y]];
      }
      pointerInfo.text = txt;


      StringBuilder stringBuilder = new StringBuilder();
      stringBuilder.Append($"X {p.x}").AppendLine();
      stringBuilder.Append($"Y {p.y}").AppendLine();
      stringBuilder.Append($"Z {p.z + 1}");
      this.txt.text = stringBuilder.ToString(); // updating the coord text

      // assume buildable until a check fails
      bool buildable = true;

      // showing Channels
      if(showingUtilities) {

        // gets a list of the power / comms pipe network
        List<Vector2Int>systemsHit = new List<Vector2Int>();
        for(int i = 0; i < channels.Length; i++) {
          if(channelID[p.z, p.x, p.y, i] != 0) {
            systemsHit.Add(new Vector2Int(i, channelID[p.z, p.x, p.y, i]));
          }
        }

        // if theres a channel, then the tooltip appears
        if(systemsHit.Count > 0 && !trader.trading && !gameUI.menuOpen && !builderUI.onUI) {
          // The second argument is true only when the cursor stayed on the same cell and the
          // channel tooltip was already up.
          builderUI.self.showChannels(systemsHit, same && hoveringOnChannel);
          // setting true so we can hide it
          hoveringOnChannel = true;
        } else if(hoveringOnChannel) {
          // hide
          hoveringOnChannel = false;
          builderUI.self.hideTooltip();
        }
      }

      //alter selector on playerBuilder.highlighter
      if(placingType == 0 && placingNumber == 0) {

        Color col1 = highlighterRen.color;
        col1.a = 1;
        highlighterRen.color = col1;
        highlighterRen.sprite = normalSelector;

        // showing room button
        if(roomID[p.z, p.x, p.y] != 0 && currentRoom != roomID[p.z, p.x, p.y] && !trader.trading && !gameUI.menuOpen && !builderUI.onUI) {

          if(currentRoom != 0) {
            hideRoom(currentRoom);
          }

          // Rooms are tracked only while areas are not shown; the area block below does the
          // opposite.
          if(!showingArea) {
            currentRoom = roomID[p.z, p.x, p.y];
            hoveringOnRoom = currentRoom;
          }
        } else if(currentRoom != 0 && roomID[p.z, p.x, p.y] == 0) {
          hideRoom(currentRoom);
        }

        // showing Area Button
        if(areaID[p.z, p.x, p.y] != 0 && currentArea != areaID[p.z, p.x, p.y] && !trader.trading && !gameUI.menuOpen && !builderUI.onUI) {
          //un highlight the old one
          if(currentArea != 0) {
            hideArea(currentArea);
            currentArea = 0;
          }
          //highlight the new one
          if(showingArea) {
            currentArea = areaID[p.z, p.x, p.y];
            hoveringOnArea = currentArea;
          }

        } else if(currentArea != 0 && areaID[p.z, p.x, p.y] == 0) {
          hideArea(currentArea);
          currentArea = 0;
        }

        // showing room / area information
        if(!same && !trader.trading && !builderUI.onUI && (planetHandler.self == null || !planetHandler.self.mapMenu.activeSelf)) {
          if(!mob.hoveringOnMob && !meeple.hoveringOnMeeple) {
            // showing information about rooms
            if(hoveringOnRoom != -1 && !showingArea && !showingHyperdrive && !builderUI.self.showingQuartInfo) {//hoveringOnRoom will be set from the processRoom Func
              // Multiplied by 100 and divided by 100 again, so the percent is oxygen per cell.
              // Example: 4 cells holding 300 give (int)(300 / 4f) = 75 %. The cast truncates.
              int roomsize = rooms[hoveringOnRoom].Count * 100;
              int roomo2 = (int)(roomOxygen[hoveringOnRoom] / (roomsize / 100f));

              System.Text.StringBuilder sb = new System.Text.StringBuilder();
              sb.Append(roomo2).Append(" %");
              builderUI.self.showTooltip(sprites.unique[0], sb.ToString());
              // highlight not the whole room, just the selected room
              showRoom(hoveringOnRoom, roomo2);

            } else if(hoveringOnArea != -1 && showingArea) {
              showArea(hoveringOnArea);
            }
          }
        }
        // depending on what tool is selected, the cursor highlight will change its sprite
      } else if(placingType < 2) { // tile placing tool selected, showing selector

        // shows the icon at the currently hovered tile
        Color highlighterColor = highlighterRen.color;
        // Only placingType 0 (tiles) and 1 (items) reach here. A blocked spot ends as a
        // half-transparent red selector.
        highlighterRen.sprite = normalSelector; // sprite for the middle of the selector

        if(inMapArea) {
          if(placingType == 0 && builderUI.simpleTile.Contains(placingNumber)) { // if the tile is include in the reserved tiles
            highlighterRen.sprite = null;
            highlighterRen.sprite = sprites.tilesheet[placingNumber][0]; // the top left tile for that type
          } else {
            setTileSprite(p.x, p.y, p.z, true);
          }
        }
        if(devTools == false && cellInMainRange(p) == false) {
          buildable = false;
        } else { // ITEM PLACING
          if(placingType == 1) { // item

            bool tileBuildable = false;

            if(inMapArea) { // preventing segfaults
              int cell = cellID[p.z, p.x, p.y];

              // The first matching check refuses the spot. dynamicFurniture needs a
              // conduit-holding tile, other furniture an item-holding tile. outdoorFurniture needs
              // empty space (cellID 0), and all other furniture needs a tile.
              if(itemID[p.z, p.x, p.y] != 0) {
                tileBuildable = false;
              } else if(cell > 0 && !builderUI.itemHoldableTiles.Contains(cell) && !builderUI.dynamicFurniture.Contains(placingNumber)) {
                tileBuildable = false;
              } else if(cell > 0 && !builderUI.conduitHoldableTiles.Contains(cell) && builderUI.dynamicFurniture.Contains(placingNumber)) {
                tileBuildable = false;

              } else if(itemID[p.z, p.x, p.y] == placingNumber) {
                tileBuildable = false;

              } else if(cell == 0 && !builderUI.outdoorFurniture.Contains(placingNumber)) {
                tileBuildable = false;
              } else if(cell != 0 && builderUI.outdoorFurniture.Contains(placingNumber)) {
                tileBuildable = false;
              } else {

                int[]cell_ids = GetAdjacentCellIDs(p.x, p.y, p.z);
                cord[]adjacents = GetAllAdjacentCords(p);
                int[]item_ids = GetAdjacentItemIDs(p.x, p.y, p.z);

                if(builderUI.fixedRotation.Contains(placingNumber)) {
                  // Hovering alone resets rotation to 0 for fixed-rotation items, so the next
                  // build uses 0.
                  rotation = 0;
                }

                tileBuildable = furniture.canBuild(adjacents, item_ids, cell_ids, placingNumber, rotation);


              }
            } else {
              tileBuildable = false;
            }
            buildable = tileBuildable;
          } else if(placingType == 0) {
            if(inMapArea) {
              // A tile cannot replace the same tile. It also cannot go on an exterior tile holding
              // furniture not allowed outdoors, or on any cell holding outdoor furniture.
              if(cellID[p.z, p.x, p.y] == placingNumber) {
                buildable = false;
              } else if(builderUI.exteriorTiles.Contains(cellID[p.z, p.x, p.y]) && !builderUI.outdoorBuildAllowedFurniture.Contains(itemID[p.z, p.x, p.y])) {
                buildable = false;
              } else if(builderUI.outdoorFurniture.Contains(itemID[p.z, p.x, p.y])) {
                buildable = false;
              }
            } else {
              buildable = false;
            }

            // setting ghost walls adjacent to the player builder
            if(buildable && !same) {
              // Replaces the adjacents list. Its colors are recorded below and restored on the
              // next move near the top of this method.
              adjacents = new List<cord>() {
                    new cord(p, 1, 0, 0),
                    new cord(p, -1, 0, 0),
                    new cord(p, 0, 1, 0),
                    new cord(p, 0, -1, 0),
                };

              // asumes stairs
              if(placingNumber == 2 || placingNumber == 3) {
                adjacents.Add(new cord(p, 0, 0, 1));
                adjacents.Add(new cord(p, 0, 0, -1));
              }

              for(int i = 0; i < adjacents.Count; i++) {
                if(cellInRange(adjacents[i])) {
                  if(tileRens[adjacents[i].z, adjacents[i].x, adjacents[i].y] != null) {
                    // The old color is saved before the green tint; a null renderer still gets a
                    // white entry.
                    adjacentColors.Add(tileRens[adjacents[i].z, adjacents[i].x, adjacents[i].y].color);
                    tileRens[adjacents[i].z, adjacents[i].x, adjacents[i].y].color = new Color(.2f, .8f, .2f, 1);
                  } else {
                    adjacentColors.Add(Color.white);

                  }
                }
              }
            }
          }
        }
        // Laneway cells refuse building for both tile and item tools, overriding every earlier
        // check.
        bool isOnLanewayTile = trader.isCellInALaneway(p);
        if(isOnLanewayTile) {
          buildable = false;
        }
        if(isOnLanewayTile && !same) { //if mouse hovers on a Laneway tile
          buildable = false; // preventing building on lanewayTiles

          // getting laneway tiles to use for highlighting/showing the space
          List<cord>surroundingTiles = cord.getSurroundingCordsByDistance(p, 5);
          // a spaced based opacity
          Color highlight = new Color(1, 0, 0);

          for(int i = 0; i < surroundingTiles.Count; i++) {
            if(trader.isCellInALaneway(surroundingTiles[i])) {
              // calculate opacity by distance
              int distance = cord.distance(p, surroundingTiles[i]);
              // Opacity falls with distance: 1 cell gives 1, 2 gives 0.5, 5 gives 0.2.
              highlight.a = 1f / distance;

              // we need an available lawneway ghost
              // since we're doing all iterations at once
              // search for one befoer using it

              int lanewayGhostIndex = getLanewayGhostID();
              // draw the ghost

              lanewayGhosts[lanewayGhostIndex].color = highlight;
              lanewayGhosts[lanewayGhostIndex].transform.position = getCellPosition(surroundingTiles[i]);
              lanewayGhosts[lanewayGhostIndex].gameObject.SetActive(true);
            }
          }

        }

        if(!buildable) { // cant buildhere
          highlighterColor = Color.red;
        }
        // Half opacity marks the build tools, whether the color is red or not.
        highlighterColor.a = .5f; //visually show the mouse is in a building tool mode
        highlighterRen.color = highlighterColor;
      } else if(placingType == 2) {// salvage
        highlighterRen.sprite = salvageSelector;
        highlighterRen.color = Color.yellow;

      } else if(placingType == 3) {//cancel
        highlighterRen.sprite = cancelSelector;
        highlighterRen.color = Color.red;
      } else if(placingType == 4) {// sprayTile
        // spray a new Tile based on what kind of tile the hover tile is
        int tileSelection = 3;
        // The spray tool shows entry 3 of the chosen tile's sheet; the simple-tile preview above
        // uses entry 0.
        highlighterRen.sprite = sprites.tilesheet[placingNumber][tileSelection];
        // emphasizing the selector
        Color emphasis = Color.white;
        emphasis.a = 0.5f;
        highlighterRen.color = emphasis;
      } else if(placingType == 5) { // salvage the wall
        highlighterRen.sprite = salvageWallSelectoColumn;
        // emphasizing the selector
        highlighterRen.color = Color.yellow;
      } else if(placingType == 6) { // delete internal channel
        if(placingNumber > 0) {
          highlighterRen.sprite = sprites.channelIcons[placingNumber];
        }
        highlighterRen.color = Color.white;
      } else if(placingType == 7) { // rebuild internal channel
        if(placingNumber > 0) {
          highlighterRen.sprite = sprites.channelIcons[0];
        }
        highlighterRen.color = Color.red;
      } else if(placingType == 8) {
        highlighterRen.sprite = blueprintSelector;
        highlighterRen.color = Color.blue;
      } else if(placingType == 10) {
        highlighterRen.sprite = rallySelector;
        highlighterRen.color = Color.red;
      }


      // hide room indicator
      if(hoveringOnRoom != -1) {
        // Any active tool or the area view hides the room highlight, even while a room is hovered.
        if(placingNumber != 0 || placingType != 0 || showingArea) {
          hideRoom(currentRoom);
        }
      }
      // hide Area Indicator
      if(hoveringOnArea != -1) {
        if(placingNumber != 0 || placingType != 0) {
          hideArea(currentArea);
        }
      }

      // hide highlighter
      if(builderUI.onUI) {
        highlighterRen.enabled = false;
      } else {
        highlighterRen.enabled = true;
      }

      // Only written inside the map; outside it the previous value remains.
      this.buildable = buildable;
    }

    // Collects p plus two diagonally shifted cells for each layer below and above it. An asteroid
    // on another layer can then be found from this cursor position.
    if(!same && placingNumber == 0 /*mouse selector is the normal arrow */) {
      // highlights level below and above when hovering
      int level = 1;
      int count = 1;
      List<cord>cords = new List<cord>();
      cords.Add(p);
      // below
      for(int i = p.z - 1; i > -1; i--) {
        // Offsets grow by one per layer, with an extra step every third layer. For layers 1, 2 and
        // 3 below p, they start at +1, +2 and +4.
        cords.Add(new cord(p.x + count , p.y + count, i));
        cords.Add(new cord(p.x + count + 1, p.y + count + 1, i));
        level++;
        count++;
        if(level % 3 == 0) {
          count++;// skips diagnal cell every 3 levels
        }

      }
      count = 1;
      level = 1;
      // above
      for(int i = p.z + 1; i < cellID.GetLength(0); i++) {
        // Above p, the same offsets are subtracted.
        cords.Add(new cord(p.x - count, p.y - count, i));
        cords.Add(new cord(p.x - count - 1, p.y - count - 1, i));
        level++;
        count++;
        if(level % 3 == 0) {
          count++;// skips diagnal cell every 3 levels
        }
      }



      //are asteroid tiles around the cursor
      bool check = false;

      if(!builderUI.onUI && (planetHandler.self == null || !planetHandler.self.mapMenu.activeSelf)) {
        // Asteroids are only looked for while moveX and moveY are both zero. Otherwise any shown
        // asteroid is hidden.
        if(moveX == 0 && moveY == 0) {
          for(int i = 0; i < cords.Count; i++) {
            if(cellInRange(cords[i])) {
              int val = cellID[cords[i].z, cords[i].x, cords[i].y];


              // The first asteroid cell in cords order wins, so p itself is checked before any
              // other layer.
              if(builderUI.asteroidTiles.Contains(val)) {
                showingAsteroid = true;
                asteroidType = val;
                check = true;
                showAsteroid(cords[i]);
                break;
              }
            }
          }
          if(showingAsteroid && !check) {
            showingAsteroid = false;
            builderUI.self.hideTooltip();
            hideAsteroid();
          }
        } else {
          if(showingAsteroid) {
            showingAsteroid = false;
            builderUI.self.hideTooltip();
            hideAsteroid();
          }
        }
      } else {
        if(showingAsteroid) {
          showingAsteroid = false;
          builderUI.self.hideTooltip();
          hideAsteroid();
        }
      }


    }

    // Runs even when the cursor has not moved, so choosing any tool clears the asteroid highlight.
    if(showingAsteroid && placingType != 0) {
      showingAsteroid = false;
      builderUI.self.hideTooltip();
      hideAsteroid();
    }

    // lastp only takes cells inside the map, which keeps the lastp lookups above within the
    // arrays.
    if(!same && inMapArea) {
      lastp = new cord(this.p, 0, 0, 0);
    }
  }

  // checks all the require things to show if an item should be
  // indicated as 'red' in its current location
  bool canBuildItem(cord pos,int num) {
    // Same checks in the same order as the item branch of getClosestCellToMouse; keep the two in
    // step. Like that branch, it may set rotation to 0.
    bool checkValue = false;
    // preventing errors
    if(cellInMainRange(p) == false && devTools == false) {
      return false;

    }
    int cellIDval = cellID[p.z, p.x, p.y];
    if(itemID[p.z, p.x, p.y] != 0) {
      checkValue = false;
    } else if(cellIDval > 0 && !builderUI.itemHoldableTiles.Contains(cellIDval) && !builderUI.dynamicFurniture.Contains(placingNumber)) {
      checkValue = false;
    } else if(cellIDval > 0 && !builderUI.conduitHoldableTiles.Contains(cellIDval) && builderUI.dynamicFurniture.Contains(placingNumber)) {
      checkValue = false;

    } else if(itemID[p.z, p.x, p.y] == placingNumber) {
      checkValue = false;

    } else if(cellIDval == 0 && !builderUI.outdoorFurniture.Contains(placingNumber)) {
      checkValue = false;
    } else if(cellIDval != 0 && builderUI.outdoorFurniture.Contains(placingNumber)) {
      checkValue = false;
    } else {

      int[]cell_ids = GetAdjacentCellIDs(p.x, p.y, p.z);
      cord[]adjacents = GetAllAdjacentCords(p);
      int[]item_ids = GetAdjacentItemIDs(p.x, p.y, p.z);

      if(builderUI.fixedRotation.Contains(placingNumber)) {
        rotation = 0;
      }

      checkValue = furniture.canBuild(adjacents, item_ids, cell_ids, placingNumber, rotation);
    }
    return checkValue;
  }

  // tile drawing function that draws all asteroids
  // assumes the position given is asteroids
  // Handles the highlighting.
  void showAsteroid(cord pos) {

    // The fill is rebuilt only when pos lies outside the current asteroid. Moving within the same
    // one reuses the list and just recolors.
    if(!asteroid.Contains(pos)) {

      builderUI.self.hideTooltip();
      // Old cells are reset before the list is replaced, or they would stay tinted.
      hideAsteroid(); // if the last selected tiles are still there

      asteroid = new List<cord>();
      asteroid.Add(pos);
      int val = cellID[pos.z, pos.x, pos.y];

      // flood fill algo
      bool foundAll = true;
      int index = 0;
      // Breadth-first fill: index walks the list while it grows. It collects every cell with the
      // same cellID connected through the six face neighbours, including the layers above and
      // below. It ends when index reaches the end.
      while(foundAll) {
        if(index >= asteroid.Count) {
          foundAll = false;
          break;
        }
        // check 6 neighbouring cells
        cord[]options = {
            new cord(asteroid[index], 1, 0, 0),
            new cord(asteroid[index], -1, 0, 0),
            new cord(asteroid[index], 0, 1, 0),
            new cord(asteroid[index], 0, -1, 0),
            new cord(asteroid[index], 0, 0, 1),
            new cord(asteroid[index], 0, 0, -1)
          };
        for(int i = 0; i < options.Length; i++) {
          if(cellInRange(options[i])) {
            // if its the same tile and your not adding it twice
            if(cellID[options[i].z, options[i].x, options[i].y] == val && !asteroid.Contains(options[i])) {
              asteroid.Add(options[i]);
            }
          }
        }
        index++;
      }
    }
    // color the tiles
    Color highlight = new Color(1, 0.8f, 0.4f, 1);
    for(int i = 0; i < asteroid.Count; i++) {
      if(tileRens[asteroid[i].z, asteroid[i].x, asteroid[i].y] != null) {
        tileRens[asteroid[i].z, asteroid[i].x, asteroid[i].y].color = highlight;
      }
    }
  }
  // function for miningAsteroid job drawing
  // it gets every asteroid tile (flood) from the last asteroid position
  public void mineAsteroid() {
    // finding how how to draw the jobs
    bool skipShake = false;

    // If no cell is still non-zero, startingIndex stays 0.
    int startingIndex = 0;

    for(int i = 0; i < asteroid.Count; i++) { //getting job data
      if(cellID[asteroid[i].z, asteroid[i].x, asteroid[i].y] != 0) {
        startingIndex = i;
        break;
      }
    }

    cord c = asteroid[startingIndex];
    // When the first remaining cell already has jobs, every cell is added with 3 instead of 2 as
    // addJob's third argument.
    skipShake = meeple.getJobs(c, 1).Count > 0;




    // adding jobs
    for(int i = 0; i < asteroid.Count; i++) {

      // Cells already at 0 get no job.
      if(cellID[asteroid[i].z, asteroid[i].x, asteroid[i].y] != 0) { // adding the blue job/animation

        if(skipShake) {
          addJob(asteroid[i], 0, 3, -1);
        } else {
          addJob(asteroid[i], 0, 2, -1);
        }
        tutorial.triggerNode(412, 413);
      }
    }

    hideAsteroid();
  }
  /// <summary>
  /// Writing plain white drops each tile's layer transparency, which setLayer(p.z) then reapplies.
  /// The asteroid list itself is kept.
  /// </summary>
  private void hideAsteroid() {
    //colors the tiles the original color
    Color original = new Color(1, 1, 1, 1);
    for(int i = 0; i < asteroid.Count; i++) {
      if(tileRens[asteroid[i].z, asteroid[i].x, asteroid[i].y] != null) {
        tileRens[asteroid[i].z, asteroid[i].x, asteroid[i].y].color = original;
      }
    }
    // resets the transparency for each Z layer
    setLayer(p.z);
  }


  // room - int of the index of the room in the playerBuilder.areas jagged array
  public static int getRoomValue(int room) {
    // Sums the item and tile status values of each cell in areas[room]. It also adds 1 for every
    // third cell counting from the first, so 4 cells add 2 and 7 cells add 3.
    int value = 0;
    for(int i = 0; i < areas[room].Count; i++) {
      value += builderUI.itemStatusValue[getItemID(areas[room][i])];
      if(i % 3 == 0) {
        value++;
      }
      value += builderUI.tileStatusValue[getCellID(areas[room][i])];
    }
    return value;

  }

  public static string getRoomValueString(int room) {
    int value = getRoomValue(room);
    string qualifier = "Royal";
    // Bands step by 5 up to 40, then by 10; 80 or more stays "Royal". They match the bands in
    // getRoomValueColor, so change both together.
    if(value < 5) {
      qualifier = "Poor";
    } else if(value < 10) {
      qualifier = "Meager";
    } else if(value < 15) {
      qualifier = "Modest";
    } else if(value < 20) {
      qualifier = "Satisfactory";
    } else if(value < 25) {
      qualifier = "Decent";
    } else if(value < 30) {
      qualifier = "Acceptable";
    } else if(value < 35) {
      qualifier = "Pleasant";
    } else if(value < 40) {
      qualifier = "Comfortable";
    } else if(value < 50) {
      qualifier = "Exceptional";
    } else if(value < 60) {
      qualifier = "Luxurious";
    } else if(value < 70) {
      qualifier = "Splendid";
    } else if(value < 80) {
      qualifier = "Grand";
    }
    // The English word is the translation key.
    qualifier = locHandler.getTIPtranslation(qualifier);
    return qualifier;
  }
  public static Color getRoomValueColor(int room) {
    int value = getRoomValue(room);
    if(value < 5) {
      return Color.red;
    } else if(value < 10) {
      return new Color(1, .5f, 0, 1);
    } else if(value < 15) {
      return new Color(1, .75f, 0, 1);
    } else if(value < 20) {
      return new Color(1, 1, 0, 1);
    } else if(value < 25) {
      return new Color(.75f, 1, 0, 1);
    } else if(value < 30) {
      return new Color(.5f, 1, 0, 1);
    } else if(value < 35) {
      return new Color(0, 1, 0, 1);
    } else if(value < 40) {
      return new Color(0, 1, .5f, 1);
    } else if(value < 50) {
      return new Color(0, .5f, 1, 1);
    } else if(value < 60) {
      return new Color(0, 0, 1, 1);
    } else if(value < 70) {
      return new Color(.25f, 0, 1, 1);
    } else if(value < 80) {
      return new Color(.75f, 0, 1, 1);
    } else {
      // 80 and above, the "Royal" band.
      return new Color(1, 0, 1, 1);
    }
  }

  // Calculate the Cartesian coordinate at which a given cell should sit
  // The top left is the origin and the resulting coords scales with the column/row


  // this is used to figure out where sprites should be placed
  public static Vector3 getCellPositionForItem(cord pos,int id) {
    return getCellPositionForItem(pos.x, pos.y, pos.z, id);
  }
  // num1 = curRow num2 = curCol + then num3 = curLayer
  public static Vector3 getCellPositionForItem(int num1,int num2,int num3,int id) {
    // depth distance between two layers
    float layerDepth = 1f;

    // top left cell
    Vector3 curPos = firstCellOrigin;
    // xdiff and ydiff are specific to Cartesian conversion
    curPos.y += ydiff * (num1 + num2) + (num3 * zdiff);
    // Example: cell (2,3) on layer 1 gets y += 5·ydiff + zdiff, x += 1·xdiff and z += 0.05 - 1.
    curPos.x += xdiff * (num2 - num1);

    // creates an waterfall effect between tiles
    curPos.z += 0.01f * (num1 + num2) - (layerDepth * num3);

    // Item depth offsets relative to the cell: -0.004 always. A further -0.05 for ceiling items,
    // -0.002 for wall items at rotation 0 or 3, and -0.05 for outdoor furniture while the roof is
    // shown.
    curPos.z -= .004f; // puts items above floor tiles and below walls

    if(builderUI.ceilingItem.Contains(id)) {
      curPos.z -= .05f;// putting ceilingItems above walls and below the Wall top tiles

    }
    // this is for non wall items being squashed by the foreground tiles
    if(!builderUI.nonwallFurniture.Contains(id)) {
      // Reads the rotation stored for this cell, not anything derived from id.
      if(itemRotation[num3, num1, num2] == 0 || itemRotation[num3, num1, num2] == 3) {
        curPos.z -= .002f;
      }
    }

    // if furniture is outside, it'll be hidden behind the surface wall
    if(builderUI.outdoorFurniture.Contains(id) && showRoof) {
      curPos.z -= .05f;
    }
    return curPos;
  }
  // creates a new Vector3 from num1,num2, and num3
  public static Vector3 getCellPosition(int num1,int num2,int num3) {
    float layerDepth = 1f; // see above

    // top left cell
    Vector3 curPos = firstCellOrigin;
    curPos.y += ydiff * (num1 + num2) + (num3 * zdiff);
    // This formula is repeated in getCellPositionForItem and the cord overload, and inverted in
    // getClosestCellToMouse. A change must reach all four.
    curPos.x += xdiff * (num2 - num1);

    // creates an waterfall effect between tiles
    curPos.z += 0.01f * (num1 + num2) - (layerDepth * num3);
    // Raises z by 0.01 per step of x+y and lowers it by layerDepth per layer.
    return curPos;
  }
  public static Vector3 getCellPosition(cord tile) {
    float layerDepth = 1f; // see above

    // top left cell
    Vector3 curPos = firstCellOrigin;
    curPos.y += ydiff * (tile.x + tile.y) + (tile.z * zdiff);
    curPos.x += xdiff * (tile.y - tile.x);

    // creates an waterfall effect between tiles
    curPos.z += 0.01f * (tile.x + tile.y) - (layerDepth * tile.z);
    return curPos;
  }
  public void removeItem(cord pos) {
    CommissionItemChange(pos.x, pos.y, pos.z, 0, 0, null);
  }

}
