/*
 * Chooses and assigns sprites for a layered cell grid whose arrays are indexed [z, x, y] (num3,
 * num1, num2), and drives furniture animation, opening sounds and bulkhead room merging.
 * GetAdjacentCells turns the cellID values around a cell into ten neighbour flags. setTileSprite
 * maps those flags to a tilesheet index and setSprite draws it, while setDynamicTileSprite uses
 * three of the flags to pick left-face, right-face, column and floor sprites through the four
 * small setter helpers. updateAdjacentCells re-runs updateCell on neighbouring cells and keeps
 * going from any whose tile sprite changed. setItemAnimator and animateItem hand item renderers to
 * furnitureAnimator, switching to cutoff clips when the cell is on the z level p.z or when
 * alwaysCutoffWalls is set.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class playerBuilder : MonoBehaviour {

    /// <summary>
    /// Sets the resting visual of the item at (num1, num2, num3). Dynamic furniture and
    /// sprite-stage items go to furnitureAnimator's own setters, and any other item gets an idle or
    /// cutoff idle clip in the direction of its rotation. Out-of-range cells are ignored. When
    /// checkAdjacents is true and the item is in any channel furniture list, the four x/y
    /// neighbours are refreshed with checkAdjacents false, so that recursion is one cell deep.
    /// Cells holding a climbable item are also passed to updateCell.
    /// </summary>
    void setItemAnimator(int num1, int num2, int num3, bool checkAdjacents = true) {
        if (!cellInRange(new cord(num1,num2,num3))) {
            return;
        }


        // The old sprite is cleared before any branch assigns a new one. The renderer can be null
        // for a cell, hence the check.
        if (itemRens[num3, num1, num2] != null) {
            itemRens[num3, num1, num2].sprite = null;
        }


        if (builderUI.dynamicFurniture.Contains(itemID[num3, num1, num2])) {
            furnitureAnimator.setDynamicSprite(new cord(num1, num2, num3));
        }
        else if (builderUI.spriteStageItem.Contains(itemID[num3, num1, num2])) {
            cord pos = new cord(num1, num2, num3);
            // Takes the first job meeple.getFirstJob finds at this cell for argument 6. If there
            // is none, a fresh job(pos, 0) is used, so setSpriteStage always gets a non-null job.
            job job = meeple.getFirstJob(pos, 6);

            if (job == null) {
                job = new job(pos, 0);
            }


            furnitureAnimator.setSpriteStage(pos, job);
        }
        else {
            int it = itemID[num3, num1, num2];
            int rot = itemRotation[num3, num1, num2];

            // The cutoff clip is used when the cell is on the same z as p or alwaysCutoffWalls
            // forces cutoff on every level. This is the same rule that animateItem and
            // setDynamicTileSprite use.
            if (builderUI.cutoffWallItem.Contains(it) && (p.z == num3 || alwaysCutoffWalls)) {
                //cut off when above ground furniture
                furnitureAnimator.Animate(itemRens[num3, num1, num2], "cutoffidle", it, rotationToSpriteDirection(rot));
            }
            else {
                bool isAnimated = true;

                // Toggle-animation items are set to the last idle frame instead of being passed to
                // Animate.
                if (builderUI.toggleAnimation.Contains(it)) {
                    furnitureAnimator.self.SetToLastFrame(itemRens[num3, num1, num2], it, "idle", rotationToSpriteDirection(rot));
                }
                else {
                    furnitureAnimator.Animate(itemRens[num3, num1, num2], "idle", it, rotationToSpriteDirection(rot), isAnimated);
                }
            }


            //animateChannel
            if (checkAdjacents) {
                bool channelFur = false;
                // Checks each channel's furniture list. One match is enough, so the loop breaks on
                // the first hit.
                for (int ch = 0; ch < channels.Length; ch++) {
                    if (builderUI.channelFurniture[ch].Contains(it)) {
                        channelFur = true;
                        break;
                    }
                }


                // The neighbours are redrawn with checkAdjacents false, so two adjacent channel
                // items don't keep calling each other. Neighbours outside the grid return at the
                // range check at the top.
                if (channelFur) {
                    setItemAnimator(num1 + 1, num2, num3, false);
                    setItemAnimator(num1 - 1, num2, num3, false);
                    setItemAnimator(num1, num2 + 1, num3, false);
                    setItemAnimator(num1, num2 - 1, num3, false);
                }
            }


        }


        //set sprite tiles under/behind climable, dynamic tiles
        if (builderUI.climableTiles.Contains(itemID[num3, num1, num2])) {
            // A climbable item affects the floor drawn for its cell: setFloorSprite shows
            // sprites.ladderHole when the cell at z-1 also holds a climbable item. The cell is
            // redrawn through updateCell here.
            updateCell(num1, num2, num3,false);
        }
    }

    /// <summary>
    /// Maps an item rotation to the direction index used with furnitureAnimator: 0 gives 3, 1 gives
    /// 1, 2 gives 0 and 3 gives 2. Any other value falls through to 0, the same as rotation 2.
    /// </summary>
    public static int rotationToSpriteDirection(int r) {
        if (r == 0) {
            return 3; //left
        }
        else if (r == 1) {
            return 1; //UP
        }
        else if (r == 2) {
            return 0; //right
        }
        else if (r == 3) {
            return 2; //Down
        }

        return 0;
    }
    /// <summary>
    /// Volume falls with vertical distance from the player's z: 0.7 on the same level, 0.05 less
    /// per level, floored at 0, then scaled by both option volumes. For example, a player at z 2
    /// and a sound at z 5 give 0.7 - 3 * 0.05 = 0.55, and a gap of 14 or more levels gives 0.
    /// </summary>
    public static float getVolume(int zat) {
        float vol = Mathf.Abs(zat - self.p.z);
        vol = 0.7f - vol * 0.05f;
        if (vol < 0) {
            vol = 0;
        }
        float volll = options.soundVolume * options.masterVolume * (vol);
        return volll;
    }

    /// <summary>
    /// Runs the use action of the item at a cell. Output-type-1 productive items trigger
    /// interactiveProduction, openable items play their use or cutoffuse clip, item IDs 1, 2 and 3
    /// play opening sounds, and bulkheads merge the rooms on either side. The method is static and
    /// reaches instance members through self. Cells aren't range-checked here, so callers must pass
    /// a cell inside the arrays.
    /// </summary>
    public static void animateItem(int num1, int num2, int num3) {
        //if productive which every with animation outputtype
        if (builderUI.productiveItem.Contains(itemID[num3, num1, num2])) {
            // outputType runs parallel to productiveItem, so the item's index in productiveItem
            // selects its output type.
            if (builderUI.outputType[builderUI.productiveItem.IndexOf(itemID[num3, num1, num2])] == 1) {
                self.interactiveProduction(new cord(num1, num2, num3));//wallbreaker
            }
        }


        int rot = itemRotation[num3, num1, num2];

        if (builderUI.openableItems.Contains(itemID[num3, num1, num2])) {
            // Uses the same cutoff rule as setItemAnimator, with the use clip. The trailing false
            // is the argument that setItemAnimator passes as isAnimated = true for idle.
            if (builderUI.cutoffWallItem.Contains(itemID[num3, num1, num2]) && (self.p.z == num3 || alwaysCutoffWalls)) {
                furnitureAnimator.Animate(itemRens[num3, num1, num2], "cutoffuse", itemID[num3, num1, num2], rotationToSpriteDirection(rot), false);
            }
            else {
                furnitureAnimator.Animate(itemRens[num3, num1, num2], "use", itemID[num3, num1, num2], rotationToSpriteDirection(rot), false);
            }
        }


        // The sound is picked by fixed item ID, and its volume comes from getVolume for this
        // cell's z.
        if (itemID[num3, num1, num2] == 1) {
            AudioHandler.PlaySound("Furniture/doorOpen", getVolume(num3));
        }

        if (itemID[num3, num1, num2] == 2) {
            AudioHandler.PlaySound("Furniture/airlockOpen1", getVolume(num3));
        }
        if (itemID[num3, num1, num2] == 3) {
            AudioHandler.PlaySound("Furniture/airlockOpen2", getVolume(num3));
        }


        // A bulkhead joins the rooms on its two opposite sides. Rotations 0 and 2 compare the
        // cells at x+1 and x-1, and rotations 1 and 3 compare the cells at y+1 and y-1. Both cells
        // must be in range, and both room IDs must be non-zero and different. For example, rot 2
        // with roomID 4 at x+1 and 7 at x-1 calls osmosisRooms(4, 7), while 4 and 4, or a 0 on
        // either side, does nothing.
        if (builderUI.bulkheadFurniture.Contains(itemID[num3, num1, num2])) {
            if (rot == 0 || rot == 2) {
                if (cellInRange(new cord(num1 + 1, num2, num3)) && cellInRange(new cord(num1 - 1, num2, num3))) {
                    int room1 = roomID[num3, num1 + 1, num2];
                    int room2 = roomID[num3, num1 - 1, num2];

                    if (room1 != 0 && room2 != 0 && room1 != room2) {
                        osmosisRooms(room1, room2);
                    }
                }
            }
            else if (rot == 1 || rot == 3) {
                if (cellInRange(new cord(num1, num2 + 1, num3)) && cellInRange(new cord(num1, num2 - 1, num3))) {
                    int room1 = roomID[num3, num1, num2 + 1];
                    int room2 = roomID[num3, num1, num2 - 1];

                    if (room1 != 0 && room2 != 0 && room1 != room2) {
                        osmosisRooms(room1, room2);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Picks face, column and floor sprites for one cell from its neighbours. An empty cell (cellID
    /// 0) gets faces toward adjacent interior tiles. A simple tile gets edge faces where its own
    /// group ends, plus pillar and inner-wall variants where wall types are stored. Indices address
    /// the tilesheet of the chosen tile type, and cutoff moves each index 9 places later. The floor
    /// branch may redraw the tiles at y-1 and x-1 recursively.
    /// </summary>
    public void setDynamicTileSprite(int num1, int num2, int num3, bool cutoff = false) {
        // Whatever the caller passes is replaced here: cutoff is true when the cell shares p.z, or
        // on every level when alwaysCutoffWalls is set.
        cutoff = num3 == p.z; //only cut off when on same z as player
        if (alwaysCutoffWalls) {
            cutoff = true;
        }


        if (cellID[num3, num1, num2] == 0) {//wall dynamic
            // The interior tile list is passed as the set of IDs that the neighbours are tested
            // against.
            bool[] adjacents = GetAdjacentCells(num1, num2, num3, new List<int>(builderUI.interiorTiles));

            bool up = adjacents[1];
            bool left = adjacents[4];
            bool right = adjacents[2];


            int leftid = -1;
            int rightid = -1;
            int columnid = -1;


            // Indices for an empty cell: column 6 if any of the three tested slots is set, left
            // face 4 if slot 1 is set, right face 5 if slot 4 is set. A value of -1 means no
            // sprite.
            if (up || left || right) {
                columnid = 6;
            }

            if (up) {
                leftid = 4;
            }

            if (left) {
                rightid = 5;
            }


            // The cutoff shift adds 9 only to indices that are in use, so 4, 5 and 6 become 13, 14
            // and 15, and -1 stays -1.
            if (cutoff) {
                if (leftid >= 0) {
                    leftid += 9;
                }
                if (rightid >= 0) {
                    rightid += 9;
                }
                if (columnid >= 0) {
                    columnid += 9;
                }
            }


            // Airlock and trade-dock items drop one face together with the column. Rotation 1
            // removes the right face and rotation 2 removes the left face, while 0 and 3 keep all
            // of them. Docking destinations flip their rotation through trader.flipRotation first.
            if (builderUI.airlockExitfurniture.Contains(itemID[num3, num1, num2]) || builderUI.airlockEntrancefurniture.Contains(itemID[num3, num1, num2]) || builderUI.tradeDockExempt.Contains(itemID[num3, num1, num2])) {
                int rot = itemRotation[num3, num1, num2];

                if (builderUI.dockingDestination.Contains(itemID[num3, num1, num2])) {
                    rot = trader.flipRotation(rot);
                }
                if (rot == 1) {
                    rightid = -1;
                    columnid = -1;
                }
                else if (rot == 2) {
                    leftid = -1;
                    columnid = -1;
                }
            }



            // Stored wall types come first. Zeros are filled in below from the neighbouring tiles,
            // so an empty cell's faces use the tile type they border.
            int column = CwallID[num3, num1, num2];
            int left2 = LwallID[num3, num1, num2];
            int right2 = RwallID[num3, num1, num2];

            int idd = 0;
            // Runs only when the diagonal (x+1, y+1) is in range. The column takes the diagonal's
            // tile, else the tile at x+1, else the tile at y+1. The left face falls back to x+1
            // and the right face to y+1. For example, diagonal 0 and x+1 of type 5 give column
            // type 5. Otherwise the stored IDs are used as they are, and a zero ID leaves that
            // face empty in the setters.
            if (cellInRange(new cord(num1 + 1, num2 + 1, num3))) {
                idd = cellID[num3, num1 + 1, num2 + 1] == 0 ? cellID[num3, num1 + 1, num2] : cellID[num3, num1 + 1, num2 + 1];
                if (idd == 0) {
                    idd = cellID[num3, num1, num2 + 1];
                }
                if (left2 == 0) {
                    left2 = cellID[num3, num1 + 1, num2];
                }
                if (right2 == 0) {
                    right2 = cellID[num3, num1, num2 + 1];
                }
                if (column == 0) {
                    column = idd;
                }
            }


            setLeftWallSprite(num1, num2, num3, left2, leftid);
            setRightWallSprite(num1, num2, num3, right2, rightid);
            setColumnWallSprite(num1, num2, num3, column, columnid);
            // An empty cell has no floor of its own. Type 0 with index -1 clears it, but
            // setFloorSprite can still show the ladder hole.
            setFloorSprite(num1, num2, num3, 0, -1);


            // When nothing is drawn, the stored wall types are reset to 0, so the next call falls
            // back to the neighbour tiles again at the step above.
            if (leftid == -1 && rightid == -1 && columnid == -1) {
                CwallID[num3, num1, num2] = 0;
                LwallID[num3, num1, num2] = 0;
                RwallID[num3, num1, num2] = 0;
            }
        }
        else if (builderUI.simpleTile.Contains(cellID[num3, num1, num2])) {//floors
            // With ofSameType true, slot 1 is the cell at x+1, slot 4 the cell at y+1 and slot 2
            // the diagonal x+1, y+1. Each flag is true only when that cell is in range and in this
            // tile's group.
            bool[] adjacents = GetAdjacentCells(num1, num2, num3);

            bool up = adjacents[1];
            bool left = adjacents[4];
            bool right = adjacents[2];


            // wall and wall2 mean this cell has a stored left or right wall type. wall3 means the
            // cell at y+1 has a left wall type or the cell at x+1 has a right wall type.
            bool wall = LwallID[num3, num1, num2] > 0;
            bool wall2 = RwallID[num3, num1, num2] > 0;
            // The x+1 and y+1 reads here are bounded by the literal 64.
            bool wall3 = num2 + 1 < 64 && (LwallID[num3, num1, num2 + 1] > 0 || (num1 + 1 < 64 && RwallID[num3, num1 + 1, num2] > 0));



            int floorid = 0;


            int leftid = -1;
            int rightid = -1;
            int columnid = -1;



            // Column pillar: index 3 when any of the three tested neighbours is missing, otherwise
            // 9 when a stored wall type touches the cell, otherwise -1.
            if (!left || !right || !up) {
                columnid = 3;
            }
            else if (wall || wall2 || wall3) {
                columnid = 9;
            }



            // Left face: index 1 when the x+1 cell is outside the group, otherwise 7 when this
            // cell has a stored left wall type. The right face below follows the same pattern,
            // using slot 2 with indices 2 and 8.
            if (!up) {
                leftid = 1;
            }
            else if (wall) {
                leftid = 7;
            }


            if (!right) {
                rightid = 2;
            }
            else if (wall2) {
                rightid = 8;
            }



            // For example, a cell on the player's level with no x+1 neighbour gets leftid 1 + 9 =
            // 10 and columnid 3 + 9 = 12.
            if (cutoff) {
                if (leftid >= 0) {
                    leftid += 9;
                }
                if (rightid >= 0) {
                    rightid += 9;
                }
                if (columnid >= 0) {
                    columnid += 9;
                }
            }


            // Cell type 2 shows a column only together with a left or right face, so a lone pillar
            // is dropped. The shift above leaves -1 unchanged, so this test still works after
            // cutoff.
            if (cellID[num3, num1, num2] == 2 && leftid == -1 && rightid == -1) {
                columnid = -1;
            }


            // Applies the same rotation-based trimming for airlocks and trade docks as in the
            // empty-cell branch.
            if (builderUI.airlockExitfurniture.Contains(itemID[num3, num1, num2]) || builderUI.airlockEntrancefurniture.Contains(itemID[num3, num1, num2]) || builderUI.tradeDockExempt.Contains(itemID[num3, num1, num2])) {
                int rot = itemRotation[num3, num1, num2];

                if (builderUI.dockingDestination.Contains(itemID[num3, num1, num2])) {
                    rot = trader.flipRotation(rot);
                }
                if (rot == 1) {
                    rightid = -1;
                    columnid = -1;
                }
                else if (rot == 2) {
                    leftid = -1;
                    columnid = -1;
                }
            }


            // Unlike an empty cell, a floor cell's faces and column fall back to its own tile type
            // when no wall type is stored.
            int tiles = cellID[num3, num1, num2];
            int column = CwallID[num3, num1, num2];
            int left2 = LwallID[num3, num1, num2];
            int right2 = RwallID[num3, num1, num2];


            if (left2 == 0) {
                left2 = tiles;
            }
            if (right2 == 0) {
                right2 = tiles;
            }
            if (column == 0) {
                column = tiles;
            }


            // If this cell now draws a left face, or still displays one, the simple tile at y-1 is
            // redrawn, because that tile's wall3 test reads this cell's LwallID. Each recursive
            // call moves to a lower y here, or a lower x below, so the chain stops at the grid
            // edge or at a cell without the face.
            if (cellInRange(new cord(num1, num2 - 1, num3))) {
                if (leftid != -1 || (leftid == -1 && LwallRens[num3, num1, num2] != null && LwallRens[num3, num1, num2].sprite != null)) {
                    if (cellID[num3, num1, num2 - 1] > 0 && builderUI.simpleTile.Contains(cellID[num3, num1, num2 - 1])) {
                        setDynamicTileSprite(num1, num2 - 1, num3);
                    }
                }
            }
            // Same step for the right face and the tile at x-1, whose wall3 test reads this cell's
            // RwallID.
            if (cellInRange(new cord(num1 - 1, num2, num3))) {
                if (rightid != -1 || (rightid == -1 && RwallRens[num3, num1, num2] != null && RwallRens[num3, num1, num2].sprite != null)) {
                    if (cellID[num3, num1 - 1, num2] > 0 && builderUI.simpleTile.Contains(cellID[num3, num1 - 1, num2])) {
                        setDynamicTileSprite(num1 - 1, num2, num3);
                    }
                }
            }


            // The floor is drawn with index 0 of its own tilesheet. Faces and column left at -1
            // end up with cleared renderers.
            setLeftWallSprite(num1, num2, num3, left2, leftid);
            setRightWallSprite(num1, num2, num3, right2, rightid);
            setColumnWallSprite(num1, num2, num3, column, columnid);
            setFloorSprite(num1, num2, num3, tiles, floorid);


            // Resets the stored wall types when no face or column is drawn, as in the empty-cell
            // branch.
            if (leftid == -1 && rightid == -1 && columnid == -1) {
                CwallID[num3, num1, num2] = 0;
                LwallID[num3, num1, num2] = 0;
                RwallID[num3, num1, num2] = 0;
            }
        }
    }

    /// <summary>
    /// Draws sprites.tilesheet[cellID][tileID] on the tile renderer of a non-empty cell, or clears
    /// it when tileID is negative. Cells with cellID 0 or no renderer are left as they are.
    /// </summary>
    void setTileAndWallSprite(int num1, int num2, int num3, int tileID, int wallType) {
        int cellid = cellID[num3, num1, num2];
        if (tileRens[num3, num1, num2] != null && cellid > 0) {
            tileRens[num3, num1, num2].sprite = null;
            if (tileID >= 0) {
                tileRens[num3, num1, num2].sprite = sprites.tilesheet[cellid][tileID];
            }
        }
    }

    /// <summary>
    /// The face setters clear their renderer first. They draw sprites.tilesheet[id][sp] only when
    /// sp is non-negative and id is positive, so -1 or a zero type gives an empty face. A null
    /// renderer returns at once.
    /// </summary>
    void setLeftWallSprite(int num1, int num2, int num3, int id, int sp) {
        if (LwallRens[num3, num1, num2] == null) {
            return;
        }
        LwallRens[num3, num1, num2].sprite = null;
        if (sp < 0 || id <= 0) {
            return;
        }
        LwallRens[num3, num1, num2].sprite = sprites.tilesheet[id][sp];
    }

    void setRightWallSprite(int num1, int num2, int num3, int id, int sp) {
        if (RwallRens[num3, num1, num2] == null) {
            return;
        }
        RwallRens[num3, num1, num2].sprite = null;
        if (sp < 0 || id <= 0) {
            return;
        }
        RwallRens[num3, num1, num2].sprite = sprites.tilesheet[id][sp];
    }

    /// <summary>
    /// The column follows the same rule, but it draws only for IDs in simpleTile, so a column type
    /// taken from any other tile shows nothing.
    /// </summary>
    void setColumnWallSprite(int num1, int num2, int num3, int id, int sp) {
        if (CwallRens[num3, num1, num2] == null) {
            return;
        }
        CwallRens[num3, num1, num2].sprite = null;
        if (!builderUI.simpleTile.Contains(id)) {//only tiles should have column pillars
            return;
        }

        if (sp < 0 || id <= 0) {
            return;
        }
        CwallRens[num3, num1, num2].sprite = sprites.tilesheet[id][sp];
    }

    /// <summary>
    /// Clears the floor renderer, then shows either sprites.ladderHole or tilesheet[id][sp], using
    /// the same sp/id rule as the face setters.
    /// </summary>
    void setFloorSprite(int num1, int num2, int num3, int id, int sp) {
        if (tileRens[num3, num1, num2] == null) {
            return;
        }
        tileRens[num3, num1, num2].sprite = null;


        bool floorSwitch = false;

        //only lower the floor tileType down once if there are multiple on a vertical column
        if (builderUI.climableTiles.Contains(getItemID(new cord(num1, num2, num3)))) {
            // For example, climbable items at z 3 and z 2 of the same x, y put the hole in the z 3
            // floor, and the z 2 floor gets one only if z 1 also has a climbable item. At z 0 the
            // z-1 cell is out of range, so there is no hole.
            cord belowThePreviousSub1 = new cord(num1, num2, num3 - 1);
            if (cellInRange(belowThePreviousSub1)) {
                if (builderUI.climableTiles.Contains(getItemID(belowThePreviousSub1))) {
                    floorSwitch = true;
                }
            }
        }


        if (floorSwitch) {
            tileRens[num3, num1, num2].sprite = sprites.ladderHole;
        }
        else {
            if (sp < 0 || id <= 0) {
                return;
            }
            tileRens[num3, num1, num2].sprite = sprites.tilesheet[id][sp];
        }
    }

    /// <summary>
    /// Chooses the autotile index for a tile from its neighbour flags. It either draws that index
    /// at the cell or, when isSelector is true, puts a placement preview on highlighterRen. The
    /// selector call tests the neighbours against placingNumber, the type being placed.
    /// </summary>
    void setTileSprite(int num1, int num2, int num3, bool isSelector) {
        bool[] adjacents;

        if (!isSelector) {
            adjacents = GetAdjacentCells(num1, num2, num3);
        }
        else {//selector
            adjacents = GetAdjacentCells(num1, num2, num3, new List<int>() { placingNumber });
        }

        // For the non-selector call (ofSameType true), slot 1 is x+1, 4 is y+1, 2 is x+1,y+1, 0 is
        // x+1,y-1, 7 is x-1,y+1, 5 is x-1,y-1, 3 is y-1, 6 is x-1, 8 is z+1 and 9 is z-1.
        bool up = adjacents[1];
        bool right = adjacents[4];
        bool left = adjacents[2];

        bool upLeft = adjacents[0];
        bool upRight = adjacents[7];

        bool downLeft = adjacents[5];
        bool downRight = adjacents[3];
        bool downDown = adjacents[6];

        bool under = adjacents[8];
        bool above = adjacents[9];


        // Branches are tested in order and the first match wins. The index stays 0 if none
        // matches.
        int spriteID = 0;


        // With the group present at z+1, only up, right, downRight and downDown decide, giving
        // 100-119. For example, none of the four present gives 114.
        if (under) {
            if (up && right && !downRight && !downDown && !left) {
                spriteID = 116;
            }
            else if (up && right && !downRight && downDown && !left) {
                spriteID = 117;
            }
            else if (up && right && downRight && !downDown && !left) {
                spriteID = 118;
            }
            else if (up && right && !downRight && !downDown && !left) {
                spriteID = 119;
            }
            else if (!right && up && !downRight && downDown) {
                spriteID = 100;
            }
            else if (right && !up && downRight && !downDown) {
                spriteID = 101;
            }
            else if (right && up && !downRight && downDown) {
                spriteID = 102;
            }
            else if (right && up && downRight && !downDown) {
                spriteID = 103;
            }
            else if (!right && up && downRight && downDown) {
                spriteID = 104;
            }
            else if (right && !up && downRight && downDown) {
                spriteID = 105;
            }
            else if (right && !up && !downRight && downDown) {
                spriteID = 106;
            }
            else if (right && up && !downRight && !downDown) {
                spriteID = 107;
            }
            else if (!right && up && downRight && !downDown) {
                spriteID = 108;
            }
            else if (!right && !up && downRight && downDown) {
                spriteID = 109;
            }
            else if (!right && !up && !downRight && downDown) {
                spriteID = 110;
            }
            else if (!right && up && !downRight && !downDown) {
                spriteID = 111;
            }
            else if (right && !up && !downRight && !downDown) {
                spriteID = 112;
            }
            else if (!right && !up && downRight && !downDown) {
                spriteID = 113;
            }
            else if (!right && !up && !downRight && !downDown) {
                spriteID = 114;
            }
            else if (right && up && downRight && downDown) {
                spriteID = 115;
            }
        }

        else if (left && right && up && upLeft && upRight && downLeft && downRight && downDown) {
            // Indices 26-41 all need the four straight neighbours (slots 1, 3, 4 and 6) and differ
            // only in the four diagonals. All eight present gives 26.
            spriteID = 26;
        }
        else if (!left && right && up && !upLeft && !upRight && !downLeft && downRight && downDown) {
            spriteID = 27;
        }
        else if (!left && right && up && upLeft && upRight && downLeft && downRight && downDown) {
            spriteID = 28;
        }
        else if (left && right && up && upLeft && upRight && !downLeft && downRight && downDown) {
            spriteID = 29;
        }
        else if (left && right && up && !upLeft && upRight && downLeft && downRight && downDown) {
            spriteID = 30;
        }
        else if (left && right && up && upLeft && !upRight && downLeft && downRight && downDown) {
            spriteID = 31;
        }
        else if (!left && right && up && upLeft && upRight && !downLeft && downRight && downDown) {
            spriteID = 32;
        }
        else if (left && right && up && !upLeft && !upRight && downLeft && downRight && downDown) {
            spriteID = 33;
        }
        else if (!left && right && up && !upLeft && upRight && downLeft && downRight && downDown) {
            spriteID = 34;
        }
        else if (!left && right && up && upLeft && !upRight && downLeft && downRight && downDown) {
            spriteID = 35;
        }
        else if (left && right && up && upLeft && !upRight && !downLeft && downRight && downDown) {
            spriteID = 36;
        }
        else if (left && right && up && !upLeft && upRight && !downLeft && downRight && downDown) {
            spriteID = 37;
        }
        else if (!left && right && up && !upLeft && upRight && !downLeft && downRight && downDown) {
            spriteID = 38;
        }
        else if (!left && right && up && !upLeft && !upRight && downLeft && downRight && downDown) {
            spriteID = 39;
        }
        else if (!left && right && up && upLeft && !upRight && !downLeft && downRight && downDown) {
            spriteID = 40;
        }
        else if (left && right && up && !upLeft && !upRight && !downLeft && downRight && downDown) {
            spriteID = 41;
        }
        else if (right && !up && upRight && !downRight && downDown) {
            spriteID = 18;
        }
        else if (right && !up && !upRight && !downRight && downDown) {
            spriteID = 19;
        }
        else if (!right && up && upLeft && downRight && !downDown) {
            spriteID = 20;
        }
        else if (!right && up && !upLeft && downRight && !downDown) {
            spriteID = 21;
        }
        else if (left && right && up && !downRight && !downDown) {
            spriteID = 22;
        }
        else if (!left && right && up && !downRight && !downDown) {
            spriteID = 23;
        }
        else if (!right && !up && downLeft && downRight && downDown) {
            spriteID = 24;
        }
        else if (!right && !up && !downLeft && downRight && downDown) {
            spriteID = 25;
        }
        else if (left && right && up && upLeft && downRight && !downDown) {
            spriteID = 2;
        }
        else if (!left && right && up && !upLeft && downRight && !downDown) {
            spriteID = 3;
        }
        else if (left && right && up && !upLeft && downRight && !downDown) {
            spriteID = 4;
        }
        else if (!left && right && up && upLeft && downRight && !downDown) {
            spriteID = 5;
        }
        else if (!left && right && up && !upRight && !downRight && downDown) {
            spriteID = 6;
        }
        else if (left && right && up && upRight && !downRight && downDown) {
            spriteID = 7;
        }
        else if (!left && right && up && upRight && !downRight && downDown) {
            spriteID = 8;
        }
        else if (left && right && up && !upRight && !downRight && downDown) {
            spriteID = 9;
        }
        else if (right && !up && upRight && downLeft && downRight && downDown) {
            spriteID = 10;
        }
        else if (right && !up && !upRight && !downLeft && downRight && downDown) {
            spriteID = 11;
        }
        else if (right && !up && !upRight && downLeft && downRight && downDown) {
            spriteID = 12;
        }
        else if (right && !up && upRight && !downLeft && downRight && downDown) {
            spriteID = 13;
        }
        else if (!right && up && !upLeft && !downLeft && downRight && downDown) {
            spriteID = 14;
        }
        else if (!right && up && upLeft && downLeft && downRight && downDown) {
            spriteID = 15;
        }
        else if (!right && up && upLeft && !downLeft && downRight && downDown) {
            spriteID = 16;
        }
        else if (!right && up && !upLeft && downLeft && downRight && downDown) {
            spriteID = 17;
        }
        else if (right && !up && downRight && !downDown) {
            // The last branches look only at the four straight neighbours. An isolated tile, with
            // none of them present, gets 46.
            spriteID = 0;
        }
        else if (!right && up && !downRight && downDown) {
            spriteID = 1;
        }
        else if (!right && up && !downRight && !downDown) {
            spriteID = 42;
        }
        else if (right && !up && !downRight && !downDown) {
            spriteID = 43;
        }
        else if (!right && !up && downRight && !downDown) {
            spriteID = 44;
        }
        else if (!right && !up && !downRight && downDown) {
            spriteID = 45;
        }
        else if (!right && !up && !downRight && !downDown) {
            spriteID = 46;
        }

        // Vertical neighbours shift the index: z-1 alone adds 50, and z+1 together with z-1 adds
        // 20 to the 100-119 range. For example, an isolated tile with its group only at z-1 gets
        // 46 + 50 = 96, and with both it gets 114 + 20 = 134.
        if (above && !under) {
            spriteID += 50;
        }
        else if (under && above) {
            spriteID += 20;
        }


        if (!isSelector) {
            setSprite(num1, num2, num3, spriteID);
        }
        else {
            highlighterRen.sprite = null;
            if (placingType == 1) {
                // A furniture preview uses entry 2 of the item's sprite sheets in the direction
                // given by rotationToSpriteDirection(rotation). The size checks skip the preview
                // if that entry or its four directions are absent.
                if (furnitureAnimator.spriteSheets[placingNumber].Count > 2 && furnitureAnimator.spriteSheets[placingNumber][2].Length > 3) {
                    highlighterRen.sprite = furnitureAnimator.spriteSheets[placingNumber][2][rotationToSpriteDirection(rotation)];
                }
            }
            else if (placingType == 0) {
                // A tile preview uses the autotile index computed above from neighbours of type
                // placingNumber.
                highlighterRen.sprite = sprites.tilesheet[placingNumber][spriteID];
            }
        }
    }

    /// <summary>
    /// Clears the floor and all three face renderers, then draws spriteID from the cell's own
    /// tilesheet, so a tile drawn this way loses its faces. Any exception, such as a null renderer
    /// or an index outside the sheet, stops the remaining steps and is logged with the cell, cellID
    /// and spriteID. During loading it is also written to runTimeLog.
    /// </summary>
    void setSprite(int num1, int num2, int num3, int spriteID) {
        try {
            tileRens[num3, num1, num2].sprite = null;
            LwallRens[num3, num1, num2].sprite = null;
            RwallRens[num3, num1, num2].sprite = null;
            CwallRens[num3, num1, num2].sprite = null;
            tileRens[num3, num1, num2].sprite = sprites.tilesheet[cellID[num3, num1, num2]][spriteID];
        }
        catch {
            if (loading) {
                runTimeLog.self.log("something went wrong when loading sprite - check output log");
                Debug.Log("!!! LOADING ERROR !!!");
            }
            Debug.Log("!!! SPRITE ERROR !!! array out of range: " + num1.ToString() + ", " + num2.ToString() + ", " + num3.ToString() + " - cellID = " + cellID[num3, num1, num2].ToString() + " - spriteID = " + spriteID.ToString());
        }
    }

    /// <summary>
    /// Spreads a change outward. Each listed non-empty neighbour is redrawn with updateCell, and if
    /// its tile sprite reference changed, its own neighbours are processed in turn. The spread
    /// stops at cells whose sprite stays the same. The flags use ofSameType false, so any interior
    /// or exterior tile, or one of this cell's type, counts.
    /// </summary>
    void updateAdjacentCells(int num1, int num2, int num3) {
        bool[] adjacents = GetAdjacentCells(num1, num2, num3, false);

        Sprite oldsprite;

        // The cords from getBelowThree come first. In-range non-empty ones are redrawn and
        // followed on change like the neighbours below, and empty ones get a single updateCell
        // call.
        cord[] belowThree = getBelowThree(num1, num2, num3);

        for (int i = 0; i < belowThree.Length; i++) {
            if (cellInRange(belowThree[i])) {
                bool vis = getCellID(belowThree[i]) > 0;

                if (vis) {
                    oldsprite = tileRens[belowThree[i].z, belowThree[i].x, belowThree[i].y].sprite;
                    updateCell(belowThree[i].x, belowThree[i].y, belowThree[i].z,false);

                    if (tileRens[belowThree[i].z, belowThree[i].x, belowThree[i].y].sprite != oldsprite) {
                        updateAdjacentCells(belowThree[i].x, belowThree[i].y, belowThree[i].z);
                    }

                }
                else {
                    updateCell(belowThree[i].x, belowThree[i].y, belowThree[i].z, vis);
                }
            }
        }


        // Only slots 0, 1, 2, 4 and 7 (x+1,y-1; x+1; x+1,y+1; y+1; x-1,y+1) and the vertical slots
        // are visited. The cells at y-1, x-1 and x-1,y-1 are not.
        if (adjacents[0] && cellID[num3, num1 + 1, num2 - 1] != 0) {
            oldsprite = tileRens[num3, num1 + 1, num2 - 1].sprite;
            updateCell(num1 + 1, num2 - 1, num3,false);

            if (tileRens[num3, num1 + 1, num2 - 1].sprite != oldsprite) {
                updateAdjacentCells(num1 + 1, num2 - 1, num3);
            }
        }
        if (adjacents[1] && cellID[num3, num1 + 1, num2] != 0) {
            oldsprite = tileRens[num3, num1 + 1, num2].sprite;
            updateCell(num1 + 1, num2, num3, false);
            if (tileRens[num3, num1 + 1, num2].sprite != oldsprite) {
                updateAdjacentCells(num1 + 1, num2, num3);
            }
        }
        if (adjacents[2] && cellID[num3, num1 + 1, num2 + 1] != 0) {
            oldsprite = tileRens[num3, num1 + 1, num2 + 1].sprite;
            updateCell(num1 + 1, num2 + 1, num3, false);
            if (tileRens[num3, num1 + 1, num2 + 1].sprite != oldsprite) {
                updateAdjacentCells(num1 + 1, num2 + 1, num3);
            }
        }
        if (adjacents[4] && cellID[num3, num1, num2 + 1] != 0) {
            oldsprite = tileRens[num3, num1, num2 + 1].sprite;
            updateCell(num1, num2 + 1, num3, false);
            if (tileRens[num3, num1, num2 + 1].sprite != oldsprite) {
                updateAdjacentCells(num1, num2 + 1, num3);
            }
        }
        if (adjacents[7] && cellID[num3, num1 - 1, num2 + 1] != 0) {
            oldsprite = tileRens[num3, num1 - 1, num2 + 1].sprite;
            updateCell(num1 - 1, num2 + 1, num3, false);
            if (tileRens[num3, num1 - 1, num2 + 1].sprite != oldsprite) {
                updateAdjacentCells(num1 - 1, num2 + 1, num3);
            }
        }

        // Slot 8 is the cell at z+1 and slot 9 the cell at z-1.
        if (adjacents[8] && cellID[num3 + 1, num1, num2] != 0) {
            oldsprite = tileRens[num3 + 1, num1, num2].sprite;
            updateCell(num1, num2, num3 + 1, false);
            if (tileRens[num3 + 1, num1, num2].sprite != oldsprite) {
                updateAdjacentCells(num1, num2, num3 + 1);
            }
        }

        if (adjacents[9] && cellID[num3 - 1, num1, num2] != 0) {
            oldsprite = tileRens[num3 - 1, num1, num2].sprite;
            updateCell(num1, num2, num3 - 1, false);
            if (tileRens[num3 - 1, num1, num2].sprite != oldsprite) {
                updateAdjacentCells(num1, num2, num3 - 1);
            }
        }
    }

    /// <summary>
    /// Returns the cords built from pos with the offsets (-1,0,0), (0,1,0), (1,0,0) and (0,-1,0).
    /// The offsets (0,0,1) and (0,0,-1) are appended when includeVertical is true. The order
    /// matches GetAdjacentCords.
    /// </summary>
    public List<cord> GetAdjacentCordsInList(cord pos, bool includeVertical = false) {
        if (!includeVertical) {
            List<cord> cs = new List<cord>();

            cord c1 = new cord(pos, -1, 0, 0);
            cs.Add(c1);
            cord c2 = new cord(pos, 0, 1, 0);
            cs.Add(c2);
            cord c3 = new cord(pos, 1, 0, 0);
            cs.Add(c3);
            cord c4 = new cord(pos, 0, -1, 0);
            cs.Add(c4);

            return cs;
        }
        else {
            List<cord> cordss = new List<cord>();
            cord c1 = new cord(pos, -1, 0, 0);
            cordss.Add(c1);
            cord c2 = new cord(pos, 0, 1, 0);
            cordss.Add(c2);
            cord c3 = new cord(pos, 1, 0, 0);
            cordss.Add(c3);
            cord c4 = new cord(pos, 0, -1, 0);
            cordss.Add(c4);
            cord c5 = new cord(pos, 0, 0, 1);
            cordss.Add(c5);
            cord c6 = new cord(pos, 0, 0, -1);
            cordss.Add(c6);
            return cordss;
        }
    }
    /// <summary>
    /// Array form of GetAdjacentCordsInList, with the same offsets in the same order. Indices 0-3
    /// are the horizontal ones in both cases, and 4-5 are the vertical ones when requested.
    /// </summary>
    public cord[] GetAdjacentCords(cord pos, bool includeVertical = false) {
        if (!includeVertical) {
            cord[] cords = new cord[4];

            cords[0] = new cord(pos, -1, 0, 0);//left
            cords[1] = new cord(pos, 0, 1, 0);//up
            cords[2] = new cord(pos, 1, 0, 0);//right
            cords[3] = new cord(pos, 0, -1, 0);//down

            return cords;
        }
        else {
            cord[] cordss = new cord[6];

            cordss[0] = new cord(pos, -1, 0, 0);//left
            cordss[1] = new cord(pos, 0, 1, 0);//up
            cordss[2] = new cord(pos, 1, 0, 0);//right
            cordss[3] = new cord(pos, 0, -1, 0);//down
            cordss[4] = new cord(pos, 0, 0, 1);//up
            cordss[5] = new cord(pos, 0, 0, -1);//down

            return cordss;
        }
    }
    /// <summary>
    /// Returns the eight horizontal neighbours of pos, using the offsets of slots 0-7 of
    /// GetAdjacentCells in the same order.
    /// </summary>
    public cord[] GetAllAdjacentCords(cord pos) {
        cord[] cordss = new cord[8];

        cordss[0] = new cord(pos, 1, -1, 0);
        cordss[1] = new cord(pos, 1, 0, 0);
        cordss[2] = new cord(pos, 1, 1, 0);
        cordss[3] = new cord(pos, 0, -1, 0);
        cordss[4] = new cord(pos, 0, 1, 0);
        cordss[5] = new cord(pos, -1, -1, 0);
        cordss[6] = new cord(pos, -1, 0, 0);
        cordss[7] = new cord(pos, -1, 1, 0);


        return cordss;
    }

    /// <summary>
    /// Returns ten flags about the cells around (num1, num2, num3). Slots 0-7 are horizontal (0
    /// x+1,y-1; 1 x+1; 2 x+1,y+1; 3 y-1; 4 y+1; 5 x-1,y-1; 6 x-1; 7 x-1,y+1), 8 is z+1 and 9 is
    /// z-1. A flag is true only when that cell passes the bound checks and its cellID is in the
    /// tile group. For a cell outside the array, every flag is false.
    /// </summary>
    bool[] GetAdjacentCells(int num1, int num2, int num3, bool ofSameType = true) {
        bool[] canContinues = new bool[10];

        if (!(num1 < 0 || num1 >= cellID.GetLength(1) || num2 < 0 || num2 >= cellID.GetLength(2) || num3 < 0 || num3 >= cellID.GetLength(0))) {
            for (int k = 0; k < canContinues.Length; k++) {
                canContinues[k] = true;
            }

            List<int> tileTypes = new List<int>();

            // Grouping rules: an interior tile matches every interior tile, an exterior tile every
            // exterior tile, and any other ID matches only itself. With ofSameType false, interior
            // tiles, exterior tiles and the cell's own ID all match.
            if (ofSameType) {
                if (builderUI.interiorTiles.Contains(cellID[num3, num1, num2])) {
                    tileTypes = new List<int>(builderUI.interiorTiles);
                }
                else if (builderUI.exteriorTiles.Contains(cellID[num3, num1, num2])) {
                    tileTypes = new List<int>(builderUI.exteriorTiles);
                }
                else{
                    tileTypes.Add(cellID[num3, num1, num2]);
                }
            }
            else {
                tileTypes.AddRange(builderUI.exteriorTiles);
                tileTypes.AddRange(builderUI.interiorTiles);
                tileTypes.Add(cellID[num3, num1, num2]);
            }

            // Bound checks clear slots before any array read. num1 at 0 drops 5, 6 and 7. num2 at
            // 0 drops 0, 3 and 5. num1 + 1 at the bound drops 0, 1 and 2. num2 + 1 at the bound
            // drops 2, 4 and 7. The top and bottom z levels drop 8 and 9.
            if (num1 <= 0) {
                canContinues[5] = false;
                canContinues[6] = false;
                canContinues[7] = false;
            }

            if (num2 <= 0) {
                canContinues[0] = false;
                canContinues[3] = false;
                canContinues[5] = false;
            }

            if (num1 + 1 >= cellID.GetLength(1)) {
                canContinues[0] = false;
                canContinues[1] = false;
                canContinues[2] = false;
            }

            if (num2 + 1 >= cellID.GetLength(1)) {
                canContinues[2] = false;
                canContinues[4] = false;
                canContinues[7] = false;
            }

            if (num3 + 1 >= cellID.GetLength(0)) {
                canContinues[8] = false;
            }

            if (num3 <= 0) {
                canContinues[9] = false;
            }


            // Each remaining slot is tested against the group. The canContinues check comes first,
            // so cleared slots are never read.
            if (canContinues[0] && !tileTypes.Contains(cellID[num3, num1 + 1, num2 - 1])) {
                canContinues[0] = false;
            }
            if (canContinues[1] && !tileTypes.Contains(cellID[num3, num1 + 1, num2])) {
                canContinues[1] = false;
            }
            if (canContinues[2] && !tileTypes.Contains(cellID[num3, num1 + 1, num2 + 1])) {
                canContinues[2] = false;
            }
            if (canContinues[3] && !tileTypes.Contains(cellID[num3, num1, num2 - 1])) {
                canContinues[3] = false;
            }
            if (canContinues[4] && !tileTypes.Contains(cellID[num3, num1, num2 + 1])) {
                canContinues[4] = false;
            }
            if (canContinues[5] && !tileTypes.Contains(cellID[num3, num1 - 1, num2 - 1])) {
                canContinues[5] = false;
            }
            if (canContinues[6] && !tileTypes.Contains(cellID[num3, num1 - 1, num2])) {
                canContinues[6] = false;
            }
            if (canContinues[7] && !tileTypes.Contains(cellID[num3, num1 - 1, num2 + 1])) {
                canContinues[7] = false;
            }
            if (canContinues[8] && !tileTypes.Contains(cellID[num3 + 1, num1, num2])) {
                canContinues[8] = false;
            }
            if (canContinues[9] && !tileTypes.Contains(cellID[num3 - 1, num1, num2])) {
                canContinues[9] = false;
            }
        }

        return canContinues;
    }
}
