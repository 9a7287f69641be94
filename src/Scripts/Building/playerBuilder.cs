/*
 * Sets one cell of a 3D tile grid, whose arrays are indexed [z, x, y], to a new tile ID, then
 * brings dependent state into line: wall arrays, blueprint tallies, channel membership, refunds,
 * the checklist, room and area partitions, breach flags and the lastLayer list. Deconstructing a
 * cell that belongs to a room takes it out and splits its old room and area among the same-ID
 * neighbours. Placing an interior tile outside loading instead joins it to the rooms and areas it
 * shares airflow with, creating or merging them as needed. The cell is refreshed through
 * updateCell at the end.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public partial class playerBuilder : MonoBehaviour {
    /// <summary>
    /// num1 and num2 are the x and y of the cell and num3 is its z, matching cord(num1, num2, num3)
    /// and the [num3, num1, num2] array order used throughout.
    /// </summary>
    public void CommissionCellChange(int num1, int num2, int num3, int newCell) {//main tile(cell) changing method(run to change tile)
        bool ignoreSpace = false;//whether or not to run various slow actions
        // A newCell of -1 is treated as 0 with ignoreSpace set, so -1 clears the cell like 0 but
        // skips resource refunds and breach clearing and calls updateCell with false.
        if (newCell == -1) {//-1 is how to code in not adding to blueprints
            ignoreSpace = true;
            newCell = 0;
        }
        if (!loading) {
            // The sound plays only for job tasks or when the changed cell is the cord p.
            if (jobTasking || cord.same(p, new cord(num1, num2, num3)))
                AudioHandler.PlaySound("Misc/constructed" + UnityEngine.Random.Range(1, 4), getVolume(num3));
        }
        // oldCell is read before the overwrite because blueprint removal, channel pruning, refunds
        // and the checklist all need it.
        int oldCell = cellID[num3, num1, num2];
        cellID[num3, num1, num2] = newCell;
        // Only entries 2 and 0 of this result are used below, to clear the R and L walls of those
        // cells.
        cord[] surroundingCords = getBelowThree(new cord(num1, num2, num3));
        if (newCell == 0) {//deconstructing
            LwallID[num3, num1, num2] = 0;
            RwallID[num3, num1, num2] = 0;
            CwallID[num3, num1, num2] = 0;
            if (builderUI.simpleTile.Contains(newCell)) {
                if (cellInRange(surroundingCords[2])) {
                    RwallID[surroundingCords[2].z, surroundingCords[2].x, surroundingCords[2].y] = 0;
                    // The C wall is cleared only once the opposite wall is also 0, so a cell keeps
                    // its C wall while either side wall remains.
                    if (LwallID[surroundingCords[2].z, surroundingCords[2].x, surroundingCords[2].y] == 0)
                        CwallID[surroundingCords[2].z, surroundingCords[2].x, surroundingCords[2].y] = 0;
                }
                if (cellInRange(surroundingCords[0])) {
                    LwallID[surroundingCords[0].z, surroundingCords[0].x, surroundingCords[0].y] = 0;
                    if (RwallID[surroundingCords[0].z, surroundingCords[0].x, surroundingCords[0].y] == 0)
                        CwallID[surroundingCords[0].z, surroundingCords[0].x, surroundingCords[0].y] = 0;
                }
            }
        } else {
            addTileToBlueprints(newCell);
        }
        // Any old non-empty tile leaves the blueprint tallies, so a replacement swaps one count
        // for another.
        if (oldCell > 0)
            removeTileFromBlueprints(oldCell);
        // For each channel type i, the cell leaves that channel when the old tile supported it and
        // the new tile does not.
        for (int i = 0; i < builderUI.channelTile.Count; i++) {
            if (!builderUI.channelTile[i].Contains(newCell) && builderUI.channelTile[i].Contains(oldCell))//new tile doesnt allow for this type of channel but once had
                removeCellFromChannel(new cord(num1, num2, num3), i);
        }
        if (newCell == 0 && oldCell != 0) {//if deconstructed then refund and remove channels(also remove from blueprints)
            for (int i = 0; i < channels.Length; i++) {
                // On deconstruction, channels are kept where the cell's item is in utilityItems.
                if (channelID[num3, num1, num2, i] != 0 && !builderUI.utilityItems.Contains(itemID[num3, num1, num2]))//has this type of channel and its not holding an item(or a wire connected to one)
                    removeCellFromChannel(new cord(num1, num2, num3), i);
            }
            if (!isBlueprinting())//do not give credits refunds while still changing layout. 
            {
                // The else pairs with the inner if: outside blueprinting, credits are refunded
                // unless devTools or jobTasking is set, in which case resources are returned
                // instead, except when ignoreSpace is set.
                if (!devTools && !jobTasking) {
                    int money = inventory.getCost(builderUI.tileRecipes[oldCell]);
                    builderUI.credits += money;
                } else if (!ignoreSpace)
                    inventory.addResources(builderUI.tileRecipes[oldCell]);
            }
        }
        // The checklist drops the old tile on removal but counts only new IDs above 2.
        if (checklist.self != null && startingBlueprint) {
            if (newCell == 0)
                checklist.removeTile(oldCell);
            else if (newCell > 2)
                checklist.addTile(newCell);
        }
        // Same-ID neighbours on the four sides are gathered, plus the cells above and below only
        // when pathfinding reports them climbable, and handed to splitRoom with the cleared cell.
        if (newCell == 0 && roomID[num3, num1, num2] != 0) {//split room if wall removed
            int _roomID = roomID[num3, num1, num2];
            removeCellFromRooms(new cord(num1, num2, num3));
            List<cord> inputCords = new List<cord>();
            cord toAdd = new cord(num1, num2, num3);
            inputCords.Add(toAdd);
            if (roomID[num3, num1 + 1, num2] == _roomID)
                inputCords.Add(new cord(toAdd, 1, 0, 0));
            if (roomID[num3, num1 - 1, num2] == _roomID)
                inputCords.Add(new cord(toAdd, -1, 0, 0));
            if (roomID[num3, num1, num2 + 1] == _roomID)
                inputCords.Add(new cord(toAdd, 0, 1, 0));
            if (roomID[num3, num1, num2 - 1] == _roomID)
                inputCords.Add(new cord(toAdd, 0, -1, 0));
            if (roomID[num3 + 1, num1, num2] == _roomID && pathfinding.checkCellClimable(toAdd, new cord(toAdd, 0, 0, 1)))
                inputCords.Add(new cord(toAdd, 0, 0, 1));
            if (roomID[num3 - 1, num1, num2] == _roomID && pathfinding.checkCellClimable(toAdd, new cord(toAdd, 0, 0, -1)))
                inputCords.Add(new cord(toAdd, 0, 0, -1));
            splitRoom(inputCords.ToArray());
            inputCords.Clear();
            // _roomID is reused here to hold the area ID, and the same neighbour gathering is
            // repeated for areas.
            _roomID = areaID[num3, num1, num2];
            removeCellFromAreas(new cord(num1, num2, num3));
            inputCords.Add(toAdd);
            if (areaID[num3, num1 + 1, num2] == _roomID)
                inputCords.Add(new cord(toAdd, 1, 0, 0));
            if (areaID[num3, num1 - 1, num2] == _roomID)
                inputCords.Add(new cord(toAdd, -1, 0, 0));
            if (areaID[num3, num1, num2 + 1] == _roomID)
                inputCords.Add(new cord(toAdd, 0, 1, 0));
            if (areaID[num3, num1, num2 - 1] == _roomID)
                inputCords.Add(new cord(toAdd, 0, -1, 0));
            if (areaID[num3 + 1, num1, num2] == _roomID && pathfinding.checkCellClimable(toAdd, new cord(toAdd, 0, 0, 1)))
                inputCords.Add(new cord(toAdd, 0, 0, 1));
            if (areaID[num3 - 1, num1, num2] == _roomID && pathfinding.checkCellClimable(toAdd, new cord(toAdd, 0, 0, -1)))
                inputCords.Add(new cord(toAdd, 0, 0, -1));
            splitArea(inputCords.ToArray());
            // Work tasks at the cleared cell are cancelled after rooms and areas are rebuilt.
            meeple.cancelTasks(toAdd, (int)meepleAction.work);
        } else if (!loading && builderUI.interiorTiles.Contains(cellID[num3, num1, num2])) {//add to room/s
            cord searchCord = new cord(num1, num2, num3);
            List<cord> checkThese = new List<cord>();
            List<int> roomIDs = new List<int>();
            List<int> areaIDs = new List<int>();
            checkThese.Add(new cord(searchCord, 1, 0, 0));
            checkThese.Add(new cord(searchCord, -1, 0, 0));
            checkThese.Add(new cord(searchCord, 0, 1, 0));
            checkThese.Add(new cord(searchCord, 0, -1, 0));
            // Vertical neighbours are considered only when both the new tile and that neighbour
            // are climbable.
            if (builderUI.climableTiles.Contains(newCell)) {
                if (cellInRange(new cord(searchCord, 0, 0, 1)) && builderUI.climableTiles.Contains(cellID[searchCord.z + 1, searchCord.x, searchCord.y]))
                    checkThese.Add(new cord(searchCord, 0, 0, 1));
                if (cellInRange(new cord(searchCord, 0, 0, -1)) && builderUI.climableTiles.Contains(cellID[searchCord.z - 1, searchCord.x, searchCord.y]))
                    checkThese.Add(new cord(searchCord, 0, 0, -1));
            }
            for (int i = 0; i < checkThese.Count; i++) {
                // A neighbour counts only when in range and open to airflow; roomIDs and areaIDs
                // gather its distinct non-zero IDs, and its breach flag is cleared unless
                // ignoreSpace is set.
                if (cellInRange(checkThese[i]) && pathfinding.checkCellAirFlow(searchCord, checkThese[i])) {
                    if (!roomIDs.Contains(roomID[checkThese[i].z, checkThese[i].x, checkThese[i].y])) {
                        if (roomID[checkThese[i].z, checkThese[i].x, checkThese[i].y] != 0)
                            roomIDs.Add(roomID[checkThese[i].z, checkThese[i].x, checkThese[i].y]);
                    }
                    if (!ignoreSpace)
                        breachedTile[checkThese[i].z, checkThese[i].x, checkThese[i].y] = false;
                    if (!areaIDs.Contains(areaID[checkThese[i].z, checkThese[i].x, checkThese[i].y])) {
                        if (areaID[checkThese[i].z, checkThese[i].x, checkThese[i].y] != 0)
                            areaIDs.Add(areaID[checkThese[i].z, checkThese[i].x, checkThese[i].y]);
                    }
                }
            }
            // removeRoomPass is the room whose breach state is rechecked below; it stays 0 when a
            // new room is created.
            int removeRoomPass = 0;
            if (roomIDs.Count == 0) {
                // ID 0 stands for no room, so an empty list first gets a placeholder entry, and
                // the parallel oxygen, recreational and breach lists grow alongside to keep
                // indexes aligned. Example: with no rooms, two entries are added and the cell gets
                // ID 1.
                if (rooms.Count == 0) {
                    rooms.Add(new List<cord>());
                    roomOxygen.Add(0);
                    roomIsRecreational.Add(false);
                    roomIsBreached.Add(false);
                }
                rooms.Add(new List<cord>());
                roomOxygen.Add(0);
                roomIsRecreational.Add(false);
                roomIsBreached.Add(false);
                rooms[rooms.Count - 1].Add(searchCord);
                roomID[searchCord.z, searchCord.x, searchCord.y] = rooms.Count - 1;
            } else {
                // The cell joins the first room found and the others merge into it. Example:
                // roomIDs [3, 5] adds the cell to room 3, then calls mergeRooms(3, 5).
                addCellToRoom(searchCord, roomIDs[0]);
                removeRoomPass = roomIDs[0];
                if (roomIDs.Count > 1) {
                    for (int i = 1; i < roomIDs.Count; i++)
                        mergeRooms(roomIDs[0], roomIDs[i]);
                }
            }
            // Areas follow the same scheme as rooms, including the placeholder at index 0.
            if (areaIDs.Count == 0) {
                if (areas.Count == 0)
                    areas.Add(new List<cord>());
                areas.Add(new List<cord>());
                areas[areas.Count - 1].Add(searchCord);
                areaID[searchCord.z, searchCord.x, searchCord.y] = areas.Count - 1;
            } else {
                addCellToArea(searchCord, areaIDs[0]);
                if (areaIDs.Count > 1) {
                    for (int i = 1; i < areaIDs.Count; i++)
                        mergeAreas(areaIDs[0], areaIDs[i]);
                }
            }
            if (!ignoreSpace) {//creating this blueprint not a premade
                breachedTile[num3, num1, num2] = false;
                bool un = true;
                // The room's breach flag is cleared only if none of its tiles is still marked
                // breached.
                if (removeRoomPass < rooms.Count) {
                    for (int i = 0; i < rooms[removeRoomPass].Count; i++) {//check room for breaches
                        if (breachedTile[rooms[removeRoomPass][i].z, rooms[removeRoomPass][i].x, rooms[removeRoomPass][i].y]) {
                            un = false;
                            break;
                        }
                    }
                    if (un)
                        roomIsBreached[removeRoomPass] = false;
                }
            }
        }
        // A placed tile on layer p.z is added to lastLayer, along with any empty in-range
        // getBelowThree cells not already listed.
        if (newCell > 0 && num3 == p.z) {
            cord toAdd = new cord(num1, num2, num3);
            lastLayer.Add(toAdd);//add row above this
            cord[] surrounding = getBelowThree(toAdd);
            for (int i = 0; i < surrounding.Length; i++) {
                if (cellInRange(surrounding[i]) && getCellID(surrounding[i]) == 0 && !lastLayer.Contains(surrounding[i]))
                    lastLayer.Add(surrounding[i]);
            }
        }
        // updateCell gets false for ignoreSpace placements, set from a newCell of -1.
        if (!ignoreSpace) {//creating this blueprint not a premade
            updateCell(num1, num2, num3);
        } else
            updateCell(num1, num2, num3, false);
    }
}
