/*
 * Turns a click or drag on a grid cell into a build action chosen by an integer type: 0 opens a
 * furniture menu (when num is 0) or lays a floor tile, 1 places or erases an item, 2 demolishes, 3
 * salvages, 4 and 5 add or cut walls, and 6 and 7 add or remove utility channels. Most actions
 * take one of three routes. With jobTasking set and dev tools off, they queue work through addJob.
 * While blueprinting, they update the blueprint resource tally. Otherwise they charge
 * builderUI.credits and apply the change at once through the Commission methods. The rest of the
 * file moves the view between layers: setLayer and changeLayer recompute layer tints, tween the
 * camera and grid in coroutines, and rebuild the lists of cells hidden because they block the view
 * of the current layer. All per-cell arrays (cellID, itemID, channelID and the renderer arrays)
 * are indexed [z, x, y], with z as the layer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.U2D;
using System;
using System.Linq;

/// <summary>
/// Manages building, demolishing, placing tiles and objects
/// </summary>
public partial class playerBuilder : MonoBehaviour
{
    /// <summary>
    /// Single entry point for every build click. type selects the action and num the tile, item or
    /// channel id. drag is true for cells reached while dragging. The shared placing flag, set by
    /// the first cell of a drag, decides whether the rest of that drag adds or erases.
    /// </summary>
    public void tryMouseDown(cord pos, int type, int num, int rot = -1, bool drag = false)
    {
        // A rot of -1 means no rotation was passed, so the builder's current rotation is used; the
        // wall branches below overwrite rot from the drag direction anyway.
        if (rot == -1) rot = rotation;
        //Try placing tile
        if (type == 0 && num==0) //Click on tile
        {
            // Furniture menus open only for cells in the main range, unless dev tools are on.
            if (cellInMainRange(pos) || devTools)
            {
                // The whole menu block is skipped while the clearance menu object is missing,
                // because the closing checks further down read its activeSelf.
                if (builderUI.self.clearanceMenu != null)
                {
                    // The item id at the clicked cell picks the menu. The checks form an else-if
                    // chain, so only the first set that contains the id acts.
                    int id = itemID[(int)pos.z, (int)pos.x, (int)pos.y];
                    // The bulkhead menu also needs research entry 8 to be complete. Without it, a
                    // bulkhead click falls through and opens nothing.
                    if (builderUI.clearanceFurniture.Contains(id) && builderUI.isResearchComplete(8))
                    {
                        if (bulkheads.Contains(pos))
                        {
                            // clearanceID is the bulkhead's index in bulkheads and is used as an
                            // index into the clearance list as well. A count mismatch is only
                            // logged, and the menu still opens.
                            clearanceID = bulkheads.IndexOf(pos);
                            if (bulkheads.Count != clearance.Count)
                            {
                                Debug.Log("Clearance and bulkhead count mismatched");
                            }
                            builderUI.self.toggleClearanceMenu();
                        }
                    }
                    else if (builderUI.refineryFurniture.Contains(id))
                    {
                        inventory.self.toggleInventoryMenu();
                    }
                    else if (builderUI.researchFurniture.Contains(id))
                    {
                        builderUI.self.toggleResearchMenu();
                    }
                    else if (builderUI.sleepableFurniture.Contains(id))
                    {
                        builderUI.self.hideTooltip();
                        // The quarters menu is shown for the area containing the bed, and the
                        // bed's position is kept in selectedBed.
                        builderUI.self.showQuartersMenu(areaID[(int)pos.z, (int)pos.x, (int)pos.y]);
                        selectedBed = new cord(pos);
                    }
                    else if (builderUI.dockingDestination.Contains(id) && docks.Contains(pos))
                    {                        
                        // The dock index is recorded even when docking turns out to be blocked.
                        builderUI.self.lastSelectedDock = docks.IndexOf(pos);
                        if (trader.isDockable(pos))
                        {                            
                            tutorial.triggerNode(67, 68);
                            tutorial.triggerNode(615, 616);
                            // Tutorial nodes are triggered only on this path, where the dock is
                            // usable.
                            builderUI.self.toggleDockingMenu(); //Open it                    
                        }
                        else
                        {
                            // When docking is blocked, no menu opens; the cursor shows a warning
                            // and each blocking cell flashes red.
                            builderUI.self.showCursorInfo("DOCKING BLOCKED", Color.red);
                            //Show red x's of where these cells are
                            List<cord> blockers = trader.getCellsBlockingDock(pos);
                            for (int i = 0; i < blockers.Count; i++)
                            {
                                builderUI.self.cellFlash(blockers[i], Color.red, 6);
                            }
                        }
                    }
                    // These closing checks run after the chain for any clicked id. Clicking empty
                    // floor or different furniture therefore closes an open quarters or clearance
                    // menu.
                    if (!builderUI.sleepableFurniture.Contains(id) && builderUI.self.quarterMenu.activeSelf) //If not clicked on a bed and quarters menu is open
                    {
                        builderUI.self.hideQuarterMenu(); //Close quarter menu
                    }

                    if (!builderUI.clearanceFurniture.Contains(id) && builderUI.self.clearanceMenu.activeSelf) //If not clicked on a bulkhead and clearance menu is open
                    {
                        builderUI.self.toggleClearanceMenu(); //Close clearance menu
                    }                    
                }                
            }
        }
        else if (type == 0 && num != 0) //Place tile
        {
            // Tiles may be laid in the main range outside trade laneways. Because && binds tighter
            // than ||, devTools alone also allows placement anywhere.
            if (cellInMainRange(p) && !trader.isCellInALaneway(pos) || devTools)
            {
                // cellTypeID starts as the requested tile and is set to 0 in the erase branch when
                // erasing directly.
                int cellTypeID = num;
                // Placement needs three things. The cell must not already hold this tile, no
                // outdoor furniture may stand on it, and during a drag the drag must be in placing
                // mode. Otherwise control goes to the erase branch, so clicking tile 3 onto a cell
                // that already holds tile 3 removes it instead.
                if (cellID[(int)pos.z, (int)pos.x, (int)pos.y] != num
                    && !(itemID[(int)pos.z, (int)pos.x, (int)pos.y] > 0 && builderUI.outdoorFurniture.Contains(itemID[(int)pos.z, (int)pos.x, (int)pos.y]))
                    && (!drag || placing) && (buildable || devTools))
                {
                    if (!jobTasking || devTools)
                    {
                        // Blueprints only adjust the tally and the cell. Replacing tile 2 with
                        // tile 5 first removes 2 from the tally and then adds 5.
                        if (isBlueprinting())
                        {
                            if (cellID[(int)pos.z, (int)pos.x, (int)pos.y] != 0)
                            { //Account for replacing old tile
                                blueprints.editResourceTally(cellID[(int)pos.z, (int)pos.x, (int)pos.y], type, false);
                            }
                            blueprints.editResourceTally(num, type, true);
                            CommissionCellChange((int)pos.x, (int)pos.y, (int)pos.z, num);
                        }
                        else if (!devTools)
                        {
                            // The charge is the net cost. Replacing a tile costing 10 with one
                            // costing 25 charges 15. If the new tile is cheaper, cost goes
                            // negative, passes the credit check, and the subtraction adds credits
                            // back.
                            bool affordable = inventory.canAfford(builderUI.tileRecipes[cellTypeID], true);
                            int cost = inventory.getCost(builderUI.tileRecipes[cellTypeID]);
                            if (cellID[(int)pos.z, (int)pos.x, (int)pos.y] > 0) //If something is there
                            {
                                int oldCellTypeID = cellID[(int)pos.z, (int)pos.x, (int)pos.y];
                                cost -= inventory.getCost(builderUI.tileRecipes[oldCellTypeID]); //Subtract refunded amount of old thing
                            }

                            // Both the inventory check and the credit check must pass for the tile
                            // to be placed.
                            if (cost > builderUI.credits)
                            {
                                affordable = false;
                            }

                            if (affordable)
                            {
                                builderUI.credits -= cost;
                                CommissionCellChange((int)pos.x, (int)pos.y, (int)pos.z, cellTypeID);
                            }
                            else
                            {
                                builderUI.self.showCursorInfo("NOT ENOUGH CREDITS", Color.red);
                            }
                            // The credits display is refreshed whether or not the tile was placed.
                            builderUI.self.updateBuildingCredits();
                        }
                        else
                        {
                            CommissionCellChange((int)pos.x, (int)pos.y, (int)pos.z, cellTypeID);
                        }
                    }
                    else
                    {
                        // In job mode the tile is queued for workers and no credits are charged
                        // here.
                        addJob(new cord(pos), num, type);
                    }
                    // Setting placing makes the rest of this drag keep placing. Cells that later
                    // fail the placement test are then skipped rather than erased, because the
                    // erase branch needs !drag || !placing.
                    placing = true;
                }
                else
                {
                    // Erasing happens only on a fresh click or during a drag that began by
                    // erasing. A drag that started by placing therefore passes over existing tiles
                    // without touching them.
                    if (!drag || !placing)
                    {
                        // Outside job mode the cell is cleared to id 0. In job mode nothing is
                        // erased, and an empty cell gets a job for the requested tile instead.
                        if (!jobTasking)
                        {
                            cellTypeID = 0;
                        }
                        else if (cellID[(int)pos.z, (int)pos.x, (int)pos.y] == 0)
                        {
                            addJob(new cord(pos), num, type);
                        }
                        placing = false;
                        if (!jobTasking)
                        {
                            // Any item on the cell is removed before its floor tile, with
                            // cellTypeID (0 here) as the new item id.
                            if (itemID[(int)pos.z, (int)pos.x, (int)pos.y] != 0)
                            {
                                CommissionItemChange((int)pos.x, (int)pos.y, (int)pos.z, cellTypeID, rot); //Erase item if something is already there
                            }
                            CommissionCellChange((int)pos.x, (int)pos.y, (int)pos.z, cellTypeID);
                        }
                    }
                }
                // Records the last cell handled by a tile action.
                lastx = (int)pos.x;
                lasty = (int)pos.y;
                lastz = (int)pos.z;
            }
        }
        
        
        else if (type == 1) //Place Item
        {
            // Items may go inside a trade laneway only when their id is in tradeDockExempt.
            if (cellInMainRange(p) && (builderUI.tradeDockExempt.Contains(num) || !trader.isCellInALaneway(pos)) || devTools)
            {
                // itemTypeID stays 0, so the erase branch below clears the item slot.
                int itemTypeID = 0;
                // New items go only into an empty item slot; clicking an occupied slot leads to
                // the erase branch.
                if (itemID[(int)pos.z, (int)pos.x, (int)pos.y] == 0 && (!drag || placing) && (buildable || devTools))
                {
                    if (!jobTasking || devTools)
                    {
                        if (isBlueprinting() && itemID[(int)pos.z, (int)pos.x, (int)pos.y] == 0)
                        {
                            if (itemID[(int)pos.z, (int)pos.x, (int)pos.y] != 0)
                            {
                                blueprints.editResourceTally(num, type, false);
                            }
                            blueprints.editResourceTally(num, type, true);
                            CommissionItemChange((int)pos.x, (int)pos.y, (int)pos.z, num, rot);
                        }
                        else if (!devTools)
                        {
                            // Here affordable first means the item's floor rule is met. Outdoor
                            // furniture needs a cell with no tile, and every other item needs a
                            // tile beneath it. If the rule fails, the item is quietly not placed,
                            // with no message.
                            bool affordable = true;
                            //Check for walkable floor below
                            if (builderUI.outdoorFurniture.Contains(num))
                            { //Check for requirement not to be on tile
                                if (cellID[(int)pos.z, (int)pos.x, (int)pos.y] != 0)
                                {
                                    affordable = false;
                                }
                            }
                            else
                            {
                                if (cellID[(int)pos.z, (int)pos.x, (int)pos.y] == 0)
                                {
                                    affordable = false;
                                }
                            }
                            if (affordable)
                            {
                                bool creditsNotLimiting = true;
                                // The full item cost is compared to credits; no refund applies
                                // because the slot was empty.
                                int cost = inventory.getCost(builderUI.itemRecipes[num]);
                                if (cost > builderUI.credits)
                                {
                                    creditsNotLimiting = false;
                                }

                                if (creditsNotLimiting)
                                {
                                    builderUI.credits -= cost;
                                    CommissionItemChange((int)pos.x, (int)pos.y, (int)pos.z, num, rot);
                                }
                                else
                                {
                                    builderUI.self.showCursorInfo("NOT ENOUGH CREDITS", Color.red);
                                }
                            }
                            // The credits display is refreshed whether or not the item was placed.
                            builderUI.self.updateBuildingCredits();
                        }
                        else
                        {
                            CommissionItemChange((int)pos.x, (int)pos.y, (int)pos.z, num, rot);
                        }
                    }
                    else
                    {
                        // In job mode the item is queued with addJob, and placing is still set so
                        // the drag continues in placing mode.
                        addJob(new cord(pos), num, type);
                    }
                    placing = true;
                }
                else
                {
                    // A fresh click on an occupied slot, or an erasing drag, removes the item
                    // directly, or through dev tools while in job mode.
                    if (!drag || !placing)
                    {
                        if (!jobTasking || devTools)
                        {
                            CommissionItemChange((int)pos.x, (int)pos.y, (int)pos.z, itemTypeID, rot);
                        }
                        placing = false;
                    }
                }
                // Records the last cell handled by an item action.
                lastx = (int)p.x;
                lasty = (int)p.y;
                lastz = (int)p.z;
            }
        }
        else if (type == 2) //Demolish
        {
            // Demolish acts only on a cell that holds something. Items go before tiles, so the
            // first click removes the item and a second click removes the floor.
            if (cellID[(int)pos.z, (int)pos.x, (int)pos.y] != 0 || itemID[(int)pos.z, (int)pos.x, (int)pos.y] != 0)
            {
                if (jobTasking && !devTools)
                {
                    // A demolition job is queued with id 0.
                    addJob(new cord(pos), 0, type);
                }
                else if (isBlueprinting())
                {
                    // In blueprint mode the removed item's id is taken off the tally before the
                    // item is cleared.
                    if (itemID[(int)pos.z, (int)pos.x, (int)pos.y] != 0)
                    {
                        blueprints.editResourceTally(itemID[(int)pos.z, (int)pos.x, (int)pos.y], type, false);
                        CommissionItemChange((int)pos.x, (int)pos.y, (int)pos.z, 0, 0);
                    }
                    else if (cellID[(int)pos.z, (int)pos.x, (int)pos.y] != 0)
                    {
                        CommissionCellChange((int)pos.x, (int)pos.y, (int)pos.z, 0);
                        blueprints.editResourceTally(cellID[(int)pos.z, (int)pos.x, (int)pos.y], type, false);
                    }
                }
                else if (!jobTasking || devTools)
                {
                    // Direct demolition removes the item if there is one, otherwise the tile, with
                    // no credit refund in this branch.
                    if (itemID[(int)pos.z, (int)pos.x, (int)pos.y] != 0)
                    {
                        CommissionItemChange((int)pos.x, (int)pos.y, (int)pos.z, 0, 0);
                    }
                    else if (cellID[(int)pos.z, (int)pos.x, (int)pos.y] != 0)
                    {
                        CommissionCellChange((int)pos.x, (int)pos.y, (int)pos.z, 0);
                    }
                }
            }
            // Records the last cell handled by a demolish action.
            lastx = (int)p.x;
            lasty = (int)p.y;
            lastz = (int)p.z;
        }
        else if (type == 3) //Salvage
        {
            // Salvage always becomes a job, whatever the mode and whatever the cell holds.
            addJob(new cord(pos), 0, type);
        }
        else if (type == 4) //Place wall
        {
            // The drag direction decides the wall side. Directions 0 and 2 give rot 1 and any
            // other value gives rot 2, replacing whatever rot was passed in.
            if (wallDragDirection == 0 || wallDragDirection == 2) //Up or down
            {
                rot = 1;
            }
            else
            {
                rot = 2;
            }
            // In job mode the wall is queued; otherwise it is committed directly with id num.
            if (jobTasking && !devTools)
            {
                addJob(new cord(pos), num, type, rot);
            }
            else
            {
                CommissionWallChange((int)pos.x, (int)pos.y, (int)pos.z, num, rot);
            }
        }
        else if (type == 5) //Cut off wall
        {
            if (wallDragDirection == 0 || wallDragDirection == 2) //Up or down
            {
                rot = 1;
            }
            else
            {
                rot = 2;
            }
            if (jobTasking && !devTools)
            {
                // A cut-off job is queued only if the wall it targets exists. rot 2 needs a left
                // wall on the cell, and rot 1 needs a right wall.
                bool hasValidHost = false;
                if (rot == 2)
                {
                    if (LwallID[(int)pos.z, (int)pos.x, (int)pos.y] != 0) hasValidHost = true;
                } else
                {
                    if (RwallID[(int)pos.z, (int)pos.x, (int)pos.y] != 0) hasValidHost = true;
                }
                if (hasValidHost)
                {
                    addJob(new cord(pos), 0, type, rot);
                }
            }
            else
            {
                // Direct removal commits id 0 on the chosen wall side.
                CommissionWallChange((int)pos.x, (int)pos.y, (int)pos.z, 0, rot);
            }
        }
        else if (type == 6 && num > 0) //Place channel
        {
            // Blueprint mode skips every cost check, so affordable stays true.
            bool affordable = true;
            if (!isBlueprinting())
            {
                // In direct mode credits are deducted here, before the channel is added below. The
                // deduction happens only when the cell hosts a utility item or tile and channel
                // num is still empty, the same conditions the lay step checks.
                if (!jobTasking)
                {
                    //Check cost
                    int cost = inventory.getCost(builderUI.channelRecipes[num]);
                    if (cost > builderUI.credits)
                    {
                        affordable = false;
                    }
                    if (affordable && (builderUI.utilityItems.Contains((int)getItemID(pos)) || builderUI.utilityTiles.Contains((int)getCellID(pos)))
                        && channelID[(int)pos.z, (int)pos.x, (int)pos.y, num] == 0)
                    {
                        builderUI.credits -= cost;
                        builderUI.self.updateBuildingCredits();
                    }
                }
                else
                {
                    // In job mode affordability depends on the channel recipe's inventory
                    // resources rather than credits.
                    affordable = inventory.canAfford(builderUI.channelRecipes[num], false);
                }
            }
            if (affordable || devTools)
            {
                // A channel can be laid only where the cell's item or tile is in the utility sets,
                // and each channel index only once per cell.
                if (builderUI.utilityItems.Contains((int)getItemID(pos)) || builderUI.utilityTiles.Contains((int)getCellID(pos)))
                {
                    if (channelID[(int)pos.z, (int)pos.x, (int)pos.y, num] == 0)
                    {
                        if (jobTasking && !devTools)
                        {
                            addJob(new cord(pos), num, type, rot);
                        }
                        else
                        {
                            if (!isBlueprinting())
                            {
                                // Outside blueprints, direct placement also removes the recipe's
                                // resources from the inventory, on top of the credit charge above.
                                inventory.minusResources(builderUI.channelRecipes[num]);
                            }                            
                            addToChannel(pos, num);
                        }
                    }
                }
            }
            else
            {
                // The warning names resources in job mode and credits in direct mode, matching the
                // check that failed.
                if (jobTasking)
                {
                    builderUI.self.showCursorInfo("NOT ENOUGH RESOURCES", Color.red);
                }
                if (!jobTasking)
                {
                    builderUI.self.showCursorInfo("NOT ENOUGH CREDITS", Color.red);
                }
            }
        }
        else if (type == 7) //Remove Channel
        {
            // A num of 0 means remove every channel on the cell; any other num targets that one
            // channel.
            bool needsChanges = false;
            if (num == 0)
            {
                //Check if needsChanges
                for (int i = 0; i < channels.Length; i++)
                {
                    if (channelID[(int)pos.z, (int)pos.x, (int)pos.y, i] != 0)
                    {
                        needsChanges = true;
                        break;
                    }
                }
            }
            else
            {
                needsChanges = channelID[(int)pos.z, (int)pos.x, (int)pos.y, num] != 0;
            }
            if (needsChanges)
            {
                // The refund uses the recipe at index num, so removing all channels with num 0
                // refunds that single recipe's cost once.
                if (!isBlueprinting() && !jobTasking)
                {
                    //Refund pipe cost
                    int cost = inventory.getCost(builderUI.channelRecipes[num]);
                    builderUI.credits += cost;
                    builderUI.self.updateBuildingCredits();
                }
                if (jobTasking && !devTools)
                {
                    if (num == 0)
                    {
                        // In job mode, removing everything queues one job per channel index from 1
                        // upward.
                        for (int i = 1; i < channels.Length; i++)
                        { //shouldn't chase the null channel
                            addJob(new cord(pos), i, type, rot);
                        }
                    }
                    else
                    {
                        addJob(new cord(pos), num, type, rot);
                    }
                }
                else if (num == 0)
                {
                    for (int i = 1; i < channels.Length; i++)
                    { //shouldn't chase the null channel
                        removeCellFromChannel(pos, i);
                    }
                }
                else
                {
                    removeCellFromChannel(pos, num);
                }
            }
        }
        // The credits label is refreshed at the end of every call, whatever branch ran.
        builderUI.self.updateBuildingCredits();
    }
    /// <summary>
    /// Pools laneway ghost sprites. The method returns the index of the first inactive ghost. If
    /// all ghosts are active, it creates a new one as a child of this object and returns its index;
    /// with three active ghosts, a fourth is added and 3 is returned. The caller must activate the
    /// ghost it receives.
    /// </summary>
    int getLanewayGhostID()
    {
        int index = 0;
        for (int i = 0; i < lanewayGhosts.Count; i++)
        {
            if (!lanewayGhosts[i].gameObject.activeSelf)
            {
                index = i;
                return index;
            }
        }
        index = -1;
        GameObject newGhost = Instantiate(lanewayGhostPrefab, transform);
        lanewayGhosts.Add(newGhost.GetComponent<SpriteRenderer>());
        index = lanewayGhosts.Count - 1;
        return index;
    }
    /// <summary>
    /// Deactivating every ghost returns all of them to the pool for getLanewayGhostID to reuse.
    /// </summary>
    void hideLanewayGhosts()
    {
        for (int i = 0; i < lanewayGhosts.Count; i++)
        {
            lanewayGhosts[i].gameObject.SetActive(false);
        }
    }

    public void cmdTryMouseHold()
    {

    }

    /// <summary>
    /// Channel 0 is ignored. After the cell joins the channel, the utility lines are redrawn if
    /// utilities are being shown, or wiped otherwise.
    /// </summary>
    public void addToChannel(cord pos, int newChannel) //Adds things like pipes, wires, and power channels as those always end up adjacent to something already on the channel
    {
        if (newChannel == 0)
            return;

        addCellToChannel(pos, newChannel);
        if (showingUtilities)
        {
            drawUtilityLines();
        }
        else
        {
            wipeUtilityLines();
        }        
    }    

    /// <summary>
    /// Stops following any target and centres the camera's x and y on the cell, keeping the
    /// camera's depth. It can flash the cell red, then switches to the cell's layer.
    /// </summary>
    public void goToCord(cord pos, bool flash = true)
    {
        if (camFollowID!=null)
        {
            camFollowID = null;
        }
        Vector3 loc = getCellPosition((int)pos.x, (int)pos.y, (int)pos.z);
        Vector3 newLoc = CameraController.self.mainCamera.transform.position;

        newLoc.x = loc.x;
        newLoc.y = loc.y;
        CameraController.self.mainCamera.transform.position = newLoc;

        if (flash)
        {
            builderUI.self.cellFlash(pos, Color.red, 6);
        }


        // setLayer runs after the camera move and in turn calls changeLayer(0), which refreshes
        // tints, hidden cells and the camera tween for that layer.
        setLayer((int)pos.z);
    }

    /// <summary>
    /// This stops the player from being in build mode
    /// </summary>
    public void stopPlacing()
    {
        // A cord of -1, -1, -1 marks that no drag is in progress.
        dragStart = new cord(-1, -1, -1);
        hideGhostCells();
        hideLanewayGhosts();
        // Resetting the placing number and type to 0 clears the current build selection.
        changePlacingNumber(0);
        changePlacingType(0);
        builderUI.self.hideTooltip();
        blueprintGhoster.self.stopRender();
    }

    /// <summary>
    /// Flips the static wall cut-off flag, then refreshes the dynamic sprite of every cell that has
    /// any wall renderer and holds no tile or a simple tile. Last, it resets the cut-off item
    /// animators through the shared self instance.
    /// </summary>
    public static void toggleCutoffVisibility()
    {
        alwaysCutoffWalls = !alwaysCutoffWalls;

        // The loops take their bounds from itemID's dimensions; the wall renderer arrays use the
        // same [z, x, y] layout.
        for (int z = 0; z < itemID.GetLength(0); z++)
        {
            for (int x = 0; x < itemID.GetLength(1); x++)
            {
                for (int y = 0; y < itemID.GetLength(2); y++)
                {
                    if (RwallRens[z, x, y] != null || LwallRens[z, x, y] != null || CwallRens[z, x, y] != null)
                    {
                        if (cellID[z, x, y] == 0 || builderUI.simpleTile.Contains(cellID[z, x, y]))
                        {
                            self.setDynamicTileSprite(x, y, z, false);
                        }
                    }                    
                }
            }
        }
        self.resetCuttoffItemSprites();
    } 
    
    /// <summary>
    /// It flips the devTools flag, which makes the placement code above skip range, cost and job
    /// checks.
    /// </summary>
    public void toggleJobTasking()
    {
        devTools = !devTools;
    }

    /// <summary>
    /// Moves the view to the given layer
    /// </summary>
    public void scrollToLayer(int num)
    {
        // Converts an absolute layer into a relative step: at layer 5, scrolling to 9 calls
        // changeLayer(4).
        int change = num - p.z;
        changeLayer(change);
    }

    public void hoverOnDepthMeter()
    {
        // While the pointer is over the depth meter, layerScrollerTransition stops moving the
        // scroller.
        hoveringOnDepthMeter = true;
    }
    public void hoverOffDepthMeter()
    {
        hoveringOnDepthMeter = false;
    }
    /// <summary>
    /// The scroller offset is measured from layer 16: layer 20 gives an offset of 4, and layer 10
    /// gives -6. Any running scroll animation is stopped first so that only one moves the scroller.
    /// </summary>
    public void moveLayerScrollerToLayer(int layer)
    {
        int distance = layer - 16;
        if (layerScrollCoroutine != null)
        {
            StopCoroutine(layerScrollCoroutine);
        }
        layerScrollCoroutine = layerScrollerTransition(distance);
        StartCoroutine(layerScrollCoroutine);
    }

    /// <summary>
    /// After a 0.1 second delay, the method moves the scroller's parent toward its starting
    /// position plus amount on y. It moves at 150 units per second for at most 0.3 seconds, so it
    /// travels at most about 45 units, and it stops early if the depth meter is hovered. From y 100
    /// with amount 4, the target is 104.
    /// </summary>
    IEnumerator layerScrollerTransition(int amount)
    {
        yield return new WaitForSeconds(0.1f);
        float timeLimit = 0.3f;
        float timer = 0;
        RectTransform tran = builderUI.self.layerScroller.transform.parent.GetComponent<RectTransform>();
        Vector3 startPos = tran.anchoredPosition;

        while (timer < timeLimit && !hoveringOnDepthMeter)
        {
            timer += Time.deltaTime;
            tran.anchoredPosition = Vector3.MoveTowards(tran.anchoredPosition, new Vector3(startPos.x, startPos.y + amount, startPos.z), 150f * Time.deltaTime);
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Layers outside the bounds of cellID's first dimension are ignored. changeLayer(0) performs
    /// the full refresh for the new layer, and then the grid is placed at once rather than tweened.
    /// </summary>
    public void setLayer(int num)
    {
        if (num < cellID.GetLength(0) && num >= 0)
        {
            p.z = num; //Adjust current layer
            changeLayer(0);
            Vector3 gridPosition = grid.transform.position;
            gridPosition.y = 24 + zdiff * p.z;
            gridPosition.z = 1.2f + -1f * p.z;
            grid.transform.position = gridPosition; //Move Grid Down, so the bottom of the grid stays where it started.

            for (int i = 0; i < layerMaterials.Length; i++)
            {
                int factor = Mathf.Abs(i - p.z);
                // Example: the current layer gets 1.0, a layer two away gets 0.6 - 0.2 = 0.4, and
                // layers five or more away are held at the floor of 0.1.
                float shade = 0.6f - factor * 0.1f; //Layers further from the current one are darker
                if (factor == 0)
                {
                    shade = 1f;
                }
                if (shade < 0.1f)
                {
                    shade = 0.1f;
                }
                
                layerMaterials[i].color = new Color(shade, shade, shade, 1); //Tint material by shade
            }
        }
    }

    /// <summary>
    /// Moves the camera and the grid 5% of the remaining distance toward their destinations each
    /// frame, and ends once both are within 0.01 of their targets.
    /// </summary>
    IEnumerator layerTween()
    {
        while (true)
        {
            bool isComplete = true;
            if (Vector3.Distance(CameraController.self.mainCamera.transform.position, tweenDestination) > 0.01f)
            {
                isComplete = false;
                CameraController.self.mainCamera.transform.position = Vector3.Lerp(CameraController.self.mainCamera.transform.position, tweenDestination, 0.05f);
            }
            if (Vector3.Distance(grid.transform.position, gridDestination) > 0.01f)
            {
                isComplete = false;
                grid.transform.position = Vector3.Lerp(grid.transform.position, gridDestination, 0.05f);
            }


            if (isComplete)
            {
                break;
            }
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// num is a relative step. Results outside layers 0 to 31 are rejected with no change, which
    /// matches the 32 entries of depthDestination.
    /// </summary>
    public void changeLayer(int num)
    {
        

        if (p.z + num > 31 || p.z + num < 0)
        {
            return;
        }

        p.z += num; //Adjust current layer

        
        moveLayerScrollerToLayer((int)p.z);

        depthDestination = new Color[32];
        for (int i = 0; i < depthDestination.Length; i++)
        {
            int factor = Mathf.Abs(i - p.z);
            // With utilities shown, every shade is darker: the current layer gets 0.3, a layer one
            // away gets 0.2, and all others get the floor of 0.1.
            float shade = 0.6f - factor * 0.1f;
            if (showingUtilities)
            {
                shade = 0.3f - factor * 0.1f; //Gray out more
            }


            if (factor == 0)
            {
                shade = 1f;
                if (showingUtilities)
                {
                    shade = 0.3f;
                }
            }
            if (shade < 0.1f)
            {
                shade = 0.1f;
            }
            depthDestination[i] = new Color(shade, shade, shade, 1);
        }

        Vector3 loc = CameraController.self.mainCamera.transform.position;
        // Camera and grid destinations are recomputed only when the camera is not following a
        // target; the cursor and tints below are updated either way.
        if (camFollowID == null) //Only move the camera if it's not locked on a moving target
        {
            //Handle camera movement
            if (tweenCoroutine != null)
            {
                //Continue from the last tween's destination to avoid stuttering
                loc = tweenDestination;
            }
            // Each layer step shifts the camera by zdiff on y. Its z becomes -11 minus the layer,
            // and the grid's target is y = 24 + zdiff × layer and z = 1.2 − layer.
            loc.y += zdiff * ((float)num);
            loc.z = -11 + -1 * ((float)p.z);
            tweenDestination = loc;




            loc = grid.transform.position;
            loc.y = 24 + zdiff * ((float)p.z);
            loc.z = 1.2f + -1f * ((float)p.z);
            gridDestination = loc;



            // Stopping the old tween before starting a new one keeps two coroutines from fighting
            // over the camera, and tweenStep restarts at 0.
            if (tweenCoroutine != null) //Restart tween coroutine
            {
                StopCoroutine(tweenCoroutine);
                tweenStep = 0;
            }
            tweenCoroutine = tweenCameraAndGrid();
            StartCoroutine(tweenCoroutine);
        }
        //Handle cursor movement
        loc = highlighter.transform.position;
        loc.z = 0.99f + -1f * ((float)p.z); //Can't use 1.0 because there may be items there
        highlighter.transform.position = loc;

        // Collects the current layer's visible cells, plus empty cells returned by getBelowThree
        // under its tiles. Each of these is later checked for cells that block its view.
        List<cord> potentialUnoccludedTiles = new List<cord>();

        //Edit tints
        for (int x = 0; x < tileRens.GetLength(1); x++)
        {
            for (int y = 0; y < tileRens.GetLength(2); y++)
            {
                // notResetTile records that the cell was already added through its floor tile, so
                // its item, job or scaffold does not add it a second time.
                bool notResetTile = false;

                // Only the current layer's renderers are moved and reset to white here; other
                // layers keep their colours.
                if (tiles[p.z, x, y] != null)
                { //Move floors to correct layer
                    //I can't move meeple because then the sprite order gets jumbled.
                    cord tilePos = new cord(x, y, p.z);
                    if (cellInMainRange(tilePos))
                    {
                        tiles[p.z, x, y].transform.position = getCellPosition(x, y, p.z);
                    }

                    if (cellID[p.z, x, y] != 0)
                    {
                        if (cellInMainRange(tilePos))
                        {
                            notResetTile = true;
                            potentialUnoccludedTiles.Add(tilePos);
                            cord[] cells = getBelowThree(tilePos);
                            for (int i = 0; i < cells.Length; i++)
                            {
                                if (cellInRange(cells[i]) && getCellID(cells[i]) == 0
                                    && !potentialUnoccludedTiles.Contains(cells[i]))
                                {
                                    potentialUnoccludedTiles.Add(cells[i]);
                                }
                            }
                        }


                        // A tiled cell's floor and its three wall renderers are reset to white,
                        // whether or not the cell is in the main range.
                        tileRens[p.z, x, y].color = Color.white;
                        LwallRens[p.z, x, y].color = Color.white;
                        RwallRens[p.z, x, y].color = Color.white;
                        CwallRens[p.z, x, y].color = Color.white;
                    }
                }
                if (items[p.z, x, y] != null)
                { //Move items to correct layer
                    cord itemPos = new cord(x, y, p.z);
                    if (cellInMainRange(itemPos))
                    {
                        // Items are moved with getCellPositionForItem, which takes the item id,
                        // rather than getCellPosition.
                        items[p.z, x, y].transform.position = getCellPositionForItem(x, y, p.z, itemID[p.z, x, y]); //Account different offsets of some items whose art isn't centered
                    }
                    if (itemRens[p.z, x, y] != null)
                    {
                        if (!notResetTile)
                        {
                            itemPos = new cord(x, y, p.z);
                            if (cellInMainRange(itemPos))
                            {
                                potentialUnoccludedTiles.Add(itemPos);
                            }
                        }
                        itemRens[p.z, x, y].color = Color.white;
                    }
                }
                if (jobTiles[p.z, x, y] != null)
                {
                    if (jobRens[p.z, x, y].enabled) //Custom colors on ghost job tiles keeps turning off
                    {
                        Color newColor = jobRens[p.z, x, y].color;
                        // Job ghosts are forced to full alpha, so each enabled job renderer on
                        // this layer counts as visible below.
                        newColor.a = 1;
                        jobRens[p.z, x, y].color = newColor;
                        cord jobPos = new cord(x, y, p.z);
                        if (!notResetTile && cellInMainRange(jobPos))
                        {
                            if (jobRens[p.z, x, y].color.a > 0)
                            {
                                potentialUnoccludedTiles.Add(jobPos);
                            }
                        }
                    }
                }
                if (scaffoldRens[p.z, x, y] != null)
                {
                    if (scaffoldRens[p.z, x, y].enabled && scaffoldRens[p.z, x, y].sprite != null)
                    {
                        // Renderers showing one of the scaffolding sprites become opaque white;
                        // any other sprite on a scaffold renderer is drawn at 0.7 alpha.
                        bool isAnyScaffold = false;
                        for (int i = 0; i < sprites.scaffolding.Length; i++)
                        {
                            if (scaffoldRens[p.z, x, y].sprite == sprites.scaffolding[i])
                            {
                                isAnyScaffold = true;
                                break;
                            }
                        }
                        if (isAnyScaffold)
                        {
                            scaffoldRens[p.z, x, y].color = Color.white;
                        }
                        else
                        {
                            scaffoldRens[p.z, x, y].color = new Color(1, 1, 1, 0.7f);
                        }
                        cord scaffoldPos = new cord(x, y, p.z);
                        if (!notResetTile && cellInMainRange(scaffoldPos))
                        {
                            if (scaffoldRens[p.z, x, y].color.a > 0)
                            {
                                potentialUnoccludedTiles.Add(scaffoldPos);
                            }
                        }
                    }
                }
            }
        }



        //reset cursor omitted
        for (int i = 0; i < cursorOmitted.Count; i++)
        {
            // Restores each cell in cursorOmitted to the colour saved at the same index in
            // cursorOmittedColors; the two lists stay parallel.
            if (tileRens[(int)cursorOmitted[i].z, (int)cursorOmitted[i].x, (int)cursorOmitted[i].y] != null)
            {
                tileRens[(int)cursorOmitted[i].z, (int)cursorOmitted[i].x, (int)cursorOmitted[i].y].color = cursorOmittedColors[i];
                LwallRens[(int)cursorOmitted[i].z, (int)cursorOmitted[i].x, (int)cursorOmitted[i].y].color = cursorOmittedColors[i];
                RwallRens[(int)cursorOmitted[i].z, (int)cursorOmitted[i].x, (int)cursorOmitted[i].y].color = cursorOmittedColors[i];
                CwallRens[(int)cursorOmitted[i].z, (int)cursorOmitted[i].x, (int)cursorOmitted[i].y].color = cursorOmittedColors[i];
            }
            if (itemRens[(int)cursorOmitted[i].z, (int)cursorOmitted[i].x, (int)cursorOmitted[i].y] != null)
            {
                itemRens[(int)cursorOmitted[i].z, (int)cursorOmitted[i].x, (int)cursorOmitted[i].y].color = cursorOmittedColors[i];
            }
            if (jobRens[(int)cursorOmitted[i].z, (int)cursorOmitted[i].x, (int)cursorOmitted[i].y] != null)
            {
                // Job renderers showing the salvage selector go back to idleColor instead of the
                // saved colour.
                if (jobRens[(int)cursorOmitted[i].z, (int)cursorOmitted[i].x, (int)cursorOmitted[i].y].sprite == salvageSelector)
                {
                    jobRens[(int)cursorOmitted[i].z, (int)cursorOmitted[i].x, (int)cursorOmitted[i].y].color = idleColor;
                }
                else
                {
                    jobRens[(int)cursorOmitted[i].z, (int)cursorOmitted[i].x, (int)cursorOmitted[i].y].color = cursorOmittedColors[i];
                }
            }
            if (scaffoldRens[(int)cursorOmitted[i].z, (int)cursorOmitted[i].x, (int)cursorOmitted[i].y] != null)
            {
                scaffoldRens[(int)cursorOmitted[i].z, (int)cursorOmitted[i].x, (int)cursorOmitted[i].y].color = cursorOmittedColors[i];
            }
        }
        // Both lists are cleared together so the saved colours are not restored again and the two
        // lists stay aligned.
        cursorOmitted.Clear();
        cursorOmittedColors.Clear();




        //update audio
        AudioHandler.UpdateMeepleVolume();


        //reset omitted
        for (int i = 0; i < omit.Count; i++)
        {
            // Cells hidden in the previous call are restored here before the hidden set is
            // rebuilt. Tiles regain white and their neighbours are unfaded.
            if (cellInRange(omit[i]))
            {
                if (tileRens[(int)omit[i].z, (int)omit[i].x, (int)omit[i].y] != null)
                {
                    tileRens[(int)omit[i].z, (int)omit[i].x, (int)omit[i].y].color = Color.white;
                    LwallRens[(int)omit[i].z, (int)omit[i].x, (int)omit[i].y].color = Color.white;
                    RwallRens[(int)omit[i].z, (int)omit[i].x, (int)omit[i].y].color = Color.white;
                    CwallRens[(int)omit[i].z, (int)omit[i].x, (int)omit[i].y].color = Color.white;
                    unfadeAdjacents(omit[i]);
                }
                if (scaffoldRens[(int)omit[i].z, (int)omit[i].x, (int)omit[i].y] != null) //Scaffolding color
                {
                    if (scaffoldRens[(int)omit[i].z, (int)omit[i].x, (int)omit[i].y].sprite != null)
                    {
                        bool isAnyScaffold = false;
                        for (int k = 0; k < sprites.scaffolding.Length; k++)
                        {
                            if (scaffoldRens[(int)omit[i].z, (int)omit[i].x, (int)omit[i].y].sprite == sprites.scaffolding[k])
                            {
                                isAnyScaffold = true;
                                break;
                            }
                        }
                        if (isAnyScaffold)
                        {
                            scaffoldRens[(int)omit[i].z, (int)omit[i].x, (int)omit[i].y].color = Color.white;
                        }
                        else
                        {
                            scaffoldRens[(int)omit[i].z, (int)omit[i].x, (int)omit[i].y].color = new Color(1, 1, 1, 0.7f);
                        }
                    }
                }
                if (jobRens[(int)omit[i].z, (int)omit[i].x, (int)omit[i].y] != null)
                {
                    if (jobRens[(int)omit[i].z, (int)omit[i].x, (int)omit[i].y].sprite == salvageSelector)
                    {
                        jobRens[(int)omit[i].z, (int)omit[i].x, (int)omit[i].y].color = idleColor;
                    }
                    else
                    {
                        jobRens[(int)omit[i].z, (int)omit[i].x, (int)omit[i].y].color = Color.white;
                    }
                }
                if (itemRens[(int)omit[i].z, (int)omit[i].x, (int)omit[i].y] != null)
                {
                    itemRens[(int)omit[i].z, (int)omit[i].x, (int)omit[i].y].color = Color.white;
                }
            }
        }
        // omit is emptied, then rebuilt below from this call's visible cells.
        omit.Clear();

        //Update occluded matters
        for (int i = 0; i < potentialUnoccludedTiles.Count; i++)
        {
            // Each visible cell contributes the cells that block its view; a cell may be added
            // more than once, which only hides it again.
            omit.AddRange(getViewBlockingCells(potentialUnoccludedTiles[i], false));

            // Only empty cells or simple tiles get a dynamic sprite refresh, with true.
            if (getCellID(potentialUnoccludedTiles[i]) == 0 || builderUI.simpleTile.Contains(getCellID(potentialUnoccludedTiles[i])))
            {
                setDynamicTileSprite((int)potentialUnoccludedTiles[i].x, (int)potentialUnoccludedTiles[i].y, (int)potentialUnoccludedTiles[i].z, true);
            }
        }
        // Cells recorded by the previous call get their dynamic sprite set with false, and then
        // this call's list is stored for the next call.
        for (int i = 0; i < lastLayer.Count; i++)
        {
            setDynamicTileSprite((int)lastLayer[i].x, (int)lastLayer[i].y, (int)lastLayer[i].z, false);
        }
        lastLayer.Clear();
        lastLayer.AddRange(potentialUnoccludedTiles);

        // Each blocking cell becomes fully transparent. Tiles and items in the OmissionExempt sets
        // keep their colour, while scaffolds and job ghosts are cleared without exception.
        for (int i = 0; i < omit.Count; i++)
        {
            if (cellInRange(omit[i]))
            {
                if (tileRens[(int)omit[i].z, (int)omit[i].x, (int)omit[i].y] != null)
                {
                    if (!builderUI.OmissionExemptTiles.Contains(cellID[(int)omit[i].z, (int)omit[i].x, (int)omit[i].y]))
                    {
                        tileRens[(int)omit[i].z, (int)omit[i].x, (int)omit[i].y].color = Color.clear;
                        LwallRens[(int)omit[i].z, (int)omit[i].x, (int)omit[i].y].color = Color.clear;
                        RwallRens[(int)omit[i].z, (int)omit[i].x, (int)omit[i].y].color = Color.clear;
                        CwallRens[(int)omit[i].z, (int)omit[i].x, (int)omit[i].y].color = Color.clear;
                        // Neighbours of a hidden tile are faded, matching the unfadeAdjacents call
                        // used when restoring.
                        fadeAdjacents(omit[i]);
                    }
                }
                if (scaffoldRens[(int)omit[i].z, (int)omit[i].x, (int)omit[i].y] != null) //Scaffolding color
                {
                    scaffoldRens[(int)omit[i].z, (int)omit[i].x, (int)omit[i].y].color = Color.clear;
                }
                if (jobRens[(int)omit[i].z, (int)omit[i].x, (int)omit[i].y] != null)
                {
                    jobRens[(int)omit[i].z, (int)omit[i].x, (int)omit[i].y].color = Color.clear;
                }
                if (itemRens[(int)omit[i].z, (int)omit[i].x, (int)omit[i].y] != null)
                {
                    if (!builderUI.OmissionExemptItems.Contains(itemID[(int)omit[i].z, (int)omit[i].x, (int)omit[i].y]))
                    {
                        itemRens[(int)omit[i].z, (int)omit[i].x, (int)omit[i].y].color = Color.clear;
                    }
                }                
            }
        }

        //Spaceships omitting
        for (int i = 0; i < trader.ships.Count; i++)
        {
            // Trader ships, player ships, meeples and mobs recompute their transparency against
            // the new hidden set.
            checkTraderOmitting(trader.ships[i]);
        }
        for (int i = 0; i < shipHandler.shipObjects.Count; i++)
        {
            checkPlayerShipOmitting(shipHandler.shipObjects[i]);
        }
        for (int i = 0; i < meeple.meeps.Count; i++)
        {
            meeple.meeps[i].setTransparency();
        }
        for (int i = 0; i < mob.mobs.Count; i++)
        {
            mob.mobs[i].setTransparency();
        }
        // Cut-off item animators are reset after the tint and hiding changes.
        resetCuttoffItemSprites();


        if (showingUtilities)
        {
            // Utility lines are updated in place when power paths exist; otherwise they are drawn
            // from scratch.
            if (channelUtilityPaths[1].Count > 0)
            { //Power is always channel 1, don't look if power has not been laid in the new layer
                updateUtilityLines();
            }
            else
            {                
                drawUtilityLines();
            }
        }
        else
        {
            // With utilities hidden, both the channel display and the lines are turned off.
            hideChannels();
            hideUtilityLines();
        }
    }

    /// <summary>
    /// Calls setItemAnimator with false for each item recorded in cutoffItems.
    /// </summary>
    public void resetCuttoffItemSprites()
    {
        for (int i = 0; i < cutoffItems.Count; i++)
        {
            setItemAnimator(cutoffItems[i].x, cutoffItems[i].y, cutoffItems[i].z, false);
        }
    }
}
