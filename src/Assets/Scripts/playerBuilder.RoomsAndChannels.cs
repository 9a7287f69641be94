/*
 * Divides the ship grid into rooms, areas and per-type utility channels, keeps those divisions
 * current as things are built, and also queues build jobs and updates furniture objects. Each
 * division pairs a [z,x,y] ID grid with parallel lists indexed by ID, and index 0 is a placeholder
 * meaning no membership. The collate methods flood-fill from a start cell and write IDs into both
 * the grid and the lists. Merge and split methods patch IDs locally, and the assemble methods
 * rebuild everything from scratch. The calibrate methods rebuild while keeping stored oxygen or
 * channel amounts, by sampling one cell per old ID before the rebuild.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UniversalConstants;
using UnityEngine.EventSystems;

public partial class playerBuilder : MonoBehaviour {

    #region utilityFunctions
    /// <summary>
    /// Recomputes a channel's capacity as the sum of the storage amounts of the items on its cells
    /// that count as storage for this channel type. For example, two cells holding an item listed
    /// with storage 50 give a max of 100, and an amount of 130 is then cut to 100.
    /// </summary>
    private void updateChannelCapacity(int id, int num) {
        channelMax[id][num] = 0;
        for (int a = 0; a < channels[id][num].Count; a++) {
            if (builderUI.channelStorage[id].Contains(itemID[channels[id][num][a].z,channels[id][num][a].x,channels[id][num][a].y])) {
                channelMax[id][num] += builderUI.channelStorageAmount[id][builderUI.channelStorage[id].IndexOf(itemID[channels[id][num][a].z,channels[id][num][a].x,channels[id][num][a].y])];
            }
        }
        // Channel type 4 is refilled to capacity whenever jobTasking is false, rather than keeping
        // its tracked amount.
        if (id == 4 && !jobTasking) {
            channelAmount[id][num] = channelMax[id][num];
        }
        if (channelAmount[id][num]>channelMax[id][num]) {
            channelAmount[id][num] = channelMax[id][num];
        }
    }
    /// <summary>
    /// Gives the channel that now owns cell c as much of the stored amount as its free room allows,
    /// and returns what is left over. For example, with max 100, amount 30 and 90 stored, it gives
    /// 70 and returns 20. Its capacity must already be updated, which collateChannel does at its
    /// end.
    /// </summary>
    private int restoreChannelAmount(cord c, int num, int stored) {
        int nid = channelID[c.z, c.x, c.y, num];
        int give = Mathf.Clamp(channelMax[num][nid] - channelAmount[num][nid], 0, stored);
        channelAmount[num][nid] += give;
        return stored - give;
    }
    #endregion

    #region spatialPartitioning
    //This is called on bulkheads and doors, their adjacents, and their opposite-adjacents in makeJobs. Fundemental to directing all pathfinding after the world gets more complex than just a few flat planes.
    public void splitChannel(List<cord> pos, int num) {
        // The channel being split is the one that owns the first listed cell. Every later piece is
        // compared against this old ID.
        int id=channelID[pos[0].z, pos[0].x, pos[0].y, num];
        int stored = channelAmount[num][id];
        // The old amount is held aside, and the old list is emptied. The grid still holds the old
        // ID on those cells, and collateChannel only needs a nonzero grid value to spread.
        channelAmount[num][id] = 0;
        channels[num][id].Clear();
        // With a reuse ID of 0, the flood appends a fresh channel ID and takes over every cell
        // connected to pos[0]. The held amount then goes to that piece first.
        collateChannel(pos[0], num, 0);
        stored = restoreChannelAmount(pos[0], num, stored);
        // Any listed cell that still carries the old ID was not reached by an earlier flood, so it
        // starts a new piece. Pieces are filled in list order until the held amount runs out, and
        // any remainder is dropped.
        for (int a = 0; a < pos.Count; a++) {
            if (channelID[pos[a].z, pos[a].x, pos[a].y, num] != 0) {
                if (channelID[pos[a].z, pos[a].x, pos[a].y, num] == id) {
                    channels[num][channelID[pos[a].z, pos[a].x, pos[a].y, num]].Clear();
                    collateChannel(pos[a], num, 0);
                    stored = restoreChannelAmount(pos[a], num, stored);
                }
            }
        }
    }
    /// <summary>
    /// Moves every cell of room num2 into num1 and relabels the grid, leaving num2 as an empty list
    /// so that the other room IDs keep their positions. It does nothing if either ID is out of
    /// range, is the placeholder 0, or if both IDs are the same.
    /// </summary>
    public void mergeRooms(int num1, int num2) {
        hoveringOnRoom = -1;
        if (num1 >= roomOxygen.Count || num2 >= roomOxygen.Count) {
            return;
        }
        if (num1 == 0 || num2 == 0) {
            return;
        }
        if (num1 == num2) {
            return;
        }
        // Oxygen is pooled first and then held between 0 and 100 per cell. For example, 3 cells
        // with 250 plus 2 cells with 330 gives 580, which is capped to 500.
        roomOxygen[num1] += roomOxygen[num2];
        for (int a = 0; a < rooms[num2].Count; a++) {
            if (!rooms[num1].Contains(rooms[num2][a])) {
                rooms[num1].Add(rooms[num2][a]);
            }
        }
        for (int a = 0; a < rooms[num2].Count; a++) {
            roomID[rooms[num2][a].z, rooms[num2][a].x, rooms[num2][a].y] = num1;
        }
        rooms[num2].Clear();
        if (roomOxygen [num1] >rooms [num1].Count * 100) {
            roomOxygen [num1] = rooms [num1].Count * 100;
        }
        if (roomOxygen[num1] < 0) {
            roomOxygen[num1] = 0;
        }
        // Emptied lists pile up with each merge. Once more than 32 are found,
        // calibrateRoomAssignment renumbers the rooms compactly, and the method returns at that
        // point.
        int blanks=0;
        for (int a=0; a<rooms.Count; a++) {
            if (rooms[a].Count == 0) {
                blanks++;
            }
            if (blanks>32) {
                calibrateRoomAssignment();
                return;
            }
        }
    }
    /// <summary>
    /// Works like mergeRooms for areas, without any oxygen. The quarters panels are hidden first,
    /// even when the merge is then rejected, because the area IDs they show may change.
    /// </summary>
    public void mergeAreas(int num1, int num2) {
        builderUI.self.hideQuartersInfo();
        builderUI.self.hideQuarterMenu();
        if (num1 == num2) {
            return;
        }
        if (num1 == 0 || num2 == 0) {
            return;
        }
        for (int a = 0; a < areas[num2].Count; a++) {
            if (!areas[num1].Contains(areas[num2][a])) {
                areas[num1].Add(areas[num2][a]);
            }
        }
        for (int a = 0; a < areas[num2].Count; a++) {
            areaID[areas[num2][a].z, areas[num2][a].x, areas[num2][a].y] = num1;
        }
        areas[num2].Clear();
        int blanks=0;
        for (int a=0; a<areas.Count; a++) {
            if (areas[a].Count == 0) {
                blanks++;
            }
            if (blanks>32) {
                calibrateAreaAssignment();
                return;
            }
        }
    }
    /// <summary>
    /// Pools the amount of num2 into num1, relabels num2's cells in the grid for channel type id,
    /// then recomputes num1's capacity. This clips the pooled amount to the new max.
    /// </summary>
    public void mergeChannels(int num1, int num2, int id) {
        if (num1 != num2 && num1 != 0 && num2 != 0) {
            channelAmount[id][num1] += channelAmount[id][num2];
            channelAmount[id][num2] = 0;
            for (int a = 0; a < channels[id][num2].Count; a++) {
                channelID[channels[id][num2][a].z, channels[id][num2][a].x, channels[id][num2][a].y, id] = num1;
            }
            for (int a = 0; a < channels[id][num2].Count; a++) {
                channels[id][num1].Add(channels[id][num2][a]);
            }
            channels[id][num2].Clear();
            updateChannelCapacity(id, num1);
            if (channelAmount[id][num1] > channelMax[id][num1]) {
                channelAmount[id][num1] = channelMax[id][num1];
            }
        }
        // The empty-list count runs even when no merge happened. More than 32 empty lists triggers
        // a compact rebuild of this channel type.
        int blanks=0;
        for (int a=0; a<channels[id].Count; a++) {
            if (channels[id][a].Count == 0) {
                blanks++;
            }
        }
        if (blanks>32) {
            calibrateChannelAssignment(id);
        }
    }
    /// <summary>
    /// Rebuilds room IDs while keeping each room's oxygen. Before the rebuild it records one sample
    /// cell per old ID, the first one met in z, x, y scan order. After the rebuild it gives the old
    /// oxygen to whichever new ID that cell received. The recreational and breached flags are not
    /// carried over, because assembleRooms resets them.
    /// </summary>
    public void calibrateRoomAssignment() {
        if (rooms.Count < 2) {
            return;
        }
        hoveringOnRoom = -1;
        // These arrays are sized by the old room count, so every value in roomID must be below
        // rooms.Count or the indexing fails.
        int[] oxygens = new int[rooms.Count];
        cord[] samples = new cord[rooms.Count];
        bool[] touched = new bool[rooms.Count];
        for (int a = 0; a < rooms.Count; a++) {
            oxygens[a] = roomOxygen[a];
        }
        Debug.Log("Calibrating Room Assignments");
        // The scan covers the whole grid, so ID 0 is sampled too, and its oxygen is written back
        // through whatever ID its sample cell ends up with.
        for (int z = 0; z < cellID.GetLength(0); z++) {
            for (int x = 0; x < cellID.GetLength(1); x++) {
                for (int y = 0; y < cellID.GetLength(2); y++) {
                    if (!touched[roomID[z, x, y]]) {
                        touched[roomID[z, x, y]] = true;
                        samples[roomID[z, x, y]] = new cord(x, y, z);
                    }
                }
            }
        }
        assembleRooms();
        for (int a = 0; a < samples.Length; a++) {
            if (touched[a]) {
                roomOxygen[roomID[samples[a].z, samples[a].x, samples[a].y]] = oxygens[a];
            }
        }
    }
    public void calibrateAreaAssignment() {
        if (rooms.Count < 2) {
            return;
        }
        Debug.Log("Calibrating Area Assignments");
        assembleAreas();
    }
    /// <summary>
    /// Calibrates every channel type in turn.
    /// </summary>
    public void calibrateChannelAssignments() {
        for (int a = 0; a < channels.Length; a++) {
            calibrateChannelAssignment(a);
        }
    }
    /// <summary>
    /// Does the same as calibrateRoomAssignment for one channel type, keeping the channel amounts.
    /// Here the loop variable x walks the first (layer) index and z the second. The call cord(z, y,
    /// x) therefore still names the cell at [x, z, y].
    /// </summary>
    public void calibrateChannelAssignment(int id) {
        if (channels[id].Count < 2) {
            return;
        }
        int[] amounts = new int[channels[id].Count];
        cord[] samples = new cord[channels[id].Count];
        bool[] touched = new bool[channels[id].Count];
        for (int a = 0; a < channels[id].Count; a++) {
            amounts[a] = channelAmount[id][a];
        }
        for (int x = 0; x < cellID.GetLength(0); x++) {
            for (int z = 0; z < cellID.GetLength(1); z++) {
                for (int y = 0; y < cellID.GetLength(2); y++) {
                    if (!touched[channelID[x, z, y, id]]) {
                        touched[channelID[x, z, y, id]] = true;
                        samples[channelID[x, z, y, id]] = new cord(z, y, x);
                    }
                }
            }
        }
        assembleChannel(id);
        for (int a = 0; a < samples.Length; a++) {
            if (touched[a]) {
                // After assembleChannel, the capacities have been recomputed. A restored amount is
                // written back as it was and is not clipped to the new max here.
                channelAmount[id][channelID[samples[a].z, samples[a].x, samples[a].y, id]] = amounts[a];
            }
        }
    }
    /// <summary>
    /// Discards all rooms and reflood-fills every unassigned interior cell. Each fill creates the
    /// next room ID, so IDs come out compact and start at 1.
    /// </summary>
    public void assembleRooms() {
        hoveringOnRoom = -1;
        rooms.Clear();
        roomOxygen.Clear();
        roomIsRecreational.Clear();
        roomIsBreached.Clear();

        // Slot 0 is the placeholder for cells that are in no room, and the parallel lists must
        // stay the same length.
        rooms.Add(new List<cord>());
        roomOxygen.Add(0);
        roomIsRecreational.Add(false);
        roomIsBreached.Add(false);

        // A fresh grid starts every cell at 0, meaning unassigned, which is what collateRoom's
        // neighbour test relies on.
        roomID = new int[32, 64, 64];
        for (int z = 0; z < cellID.GetLength(0); z++) {
            // Only x and y from 16 to 47, the central 32 by 32 block, are used as flood starts on
            // each layer.
            for (int x = 16; x < 48; x++) {
                for (int y = 16; y < 48; y++) {
                    if (roomID[z, x, y] == 0) {
                        if (builderUI.interiorTiles.Contains(cellID[z, x, y])) {
                            collateRoom(new cord(x, y, z));
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Rebuilds the area IDs the same way assembleRooms rebuilds rooms. There is no per-area state
    /// to reset besides the lists.
    /// </summary>
    public void assembleAreas() {
        areas.Clear();

        areas.Add(new List<cord>());

        areaID = new int[32, 64, 64];
        for (int z = 0; z < cellID.GetLength(0); z++) {
            for (int x = 16; x < 48; x++) {
                for (int y = 16; y < 48; y++) {
                    if (areaID[z, x, y] == 0) {
                        if (builderUI.interiorTiles.Contains(cellID[z, x, y])) {
                            collateArea(new cord(x, y, z));
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Rebuilds every channel type that builderUI.channelTile lists.
    /// </summary>
    public void assembleChannels() {
        for (int a = 0; a < builderUI.channelTile.Count; a++) {
            assembleChannel(a);
        }
    }
    /// <summary>
    /// Rebuilds channel type c from the cells that currently carry any nonzero ID in the grid. It
    /// keeps the placeholder at slot 0 and gives out fresh compact IDs.
    /// </summary>
    public void assembleChannel(int c) {
        channels[c].Clear();
        channelAmount[c].Clear();
        channelMax[c].Clear();

        channels[c].Add(new List<cord>());
        channelAmount[c].Add(0);
        channelMax[c].Add(0);

        // The first pass marks every member cell as -1, meaning pending. Old IDs are wiped, but
        // the value stays nonzero, so collateChannel still treats these cells as part of a
        // channel.
        for (int z = 0; z < channelID.GetLength(0); z++) {
            for (int x = 16; x < 48; x++) {
                for (int y = 16; y < 48; y++) {
                    if (channelID[z, x, y, c] != 0) {
                        channelID[z, x, y, c] = -1;
                    }
                }
            }
        }
        // The second pass starts a flood at each cell still pending. A flood relabels its whole
        // connected group, so each group is started only once.
        for (int z = 0; z < channelID.GetLength(0); z++) {
            for (int x = 16; x < 48; x++) {
                for (int y = 16; y < 48; y++) {
                    if (channelID[z, x, y, c] == -1) {
                        collateChannel(new cord(x, y, z), c);
                    }
                }
            }
        }
    }
    #endregion

    #region renderers
    /// <summary>
    /// Tints each tile of the hovered area green while keeping the tile's current alpha. It then
    /// opens the quarters info panel for this area.
    /// </summary>
    private void showArea(int num) {
        tutorial.triggerNode(525, 526);
        hoveringOnArea = num;
        for (int a = 0; a < areas[num].Count; a++) {
            cord c = new cord(areas[num][a]);
            Color col = new Color(.30f, .90f, .00f, 1);
            col.a = tileRens[c.z, c.x, c.y].color.a;
            tileRens[c.z, c.x, c.y].color = col;
        }
        builderUI.self.showQuartersInfo(num);
    }

    /// <summary>
    /// Resets the area's tile and wall renderers to white, keeping the tile's alpha, and clears the
    /// hover and current-area state. IDs below 1 are ignored because slot 0 holds no real area.
    /// </summary>
    private void hideArea(int num) {
        if (num < 1) {
            return;
        }
        hoveringOnArea = -1;
        currentArea = 0;
        for (int a = 0; a < areas[num].Count; a++) {
            cord c = new cord(areas[num][a]);
            Color col = Color.white;
            int drawZ = c.z;
            float shadowPerLayer = .1f;
            if (drawZ == p.z) {
                shadowPerLayer = 0;
            }
            float val = 1 - (p.z - drawZ) * shadowPerLayer;
            if (drawZ > p.z) {
                val = .25f - (drawZ - p.z) * shadowPerLayer;
            }
            col.a = tileRens[c.z, c.x, c.y].color.a;
            tileRens[c.z, c.x, c.y].color = col;
            LwallRens[c.z, c.x, c.y].color = col;
            RwallRens[c.z, c.x, c.y].color = col;
            CwallRens[c.z, c.x, c.y].color = col;
        }
    }
    /// <summary>
    /// Tints the hovered room according to percent, adding to the red channel through p2 and to the
    /// blue channel through p1. Breached tiles flash instead.
    /// </summary>
    private void showRoom(int num, float percent) {
        tutorial.editStuff(1, 208, 209, 5);
        hoveringOnRoom = num;
        // The counter cycles from 0 to 40 over repeated calls. Breached tiles are bright red for
        // counts above 20 and dark red otherwise, which makes them blink while the room is
        // hovered.
        repairFlashCount++;
        if (repairFlashCount > 40) {
            repairFlashCount = 0;
        }
        // Both values map percent from the 0 to 100 range into the 0 to 0.6 range, and they differ
        // only in fitValue's final flag.
        float p1 = fitValue(percent, 0f, 100f, 0f, .6f, false);
        float p2 = fitValue(percent, 0f, 100f, 0f, .6f, true);
        for (int a = 0; a < rooms[num].Count; a++) {
            cord c = new cord(rooms[num][a]);
            Color col = new Color(.30f + p2, .30f, .30f + p1, 1);
            if (breachedTile[c.z, c.x, c.y]) {
                if (repairFlashCount > 20) {
                    col = new Color(.9f, .1f, .0f, 1);
                } else {
                    col = new Color(.6f, .1f, .0f, 1);
                }
            }
            col.a = tileRens[c.z, c.x, c.y].color.a;
            tileRens[c.z, c.x, c.y].color = col;
        }
    }

    /// <summary>
    /// Works like hideArea for rooms: it restores white on the tile and wall renderers, keeps the
    /// tile alpha, and clears the hover and current-room state.
    /// </summary>
    private void hideRoom(int num) {
        if (num < 1) {
            return;
        }
        hoveringOnRoom = -1;
        currentRoom = 0;
        for (int a = 0; a < rooms[num].Count; a++) {
            cord c = new cord(rooms[num][a]);
            Color col = Color.white;
            int drawZ = c.z;
            float shadowPerLayer = .1f;
            if (drawZ == p.z) {
                shadowPerLayer = 0;
            }
            float val = 1 - (p.z - drawZ) * shadowPerLayer;
            if (drawZ > p.z) {
                val = .25f - (drawZ - p.z) * shadowPerLayer;
            }
            col.a = tileRens[c.z, c.x, c.y].color.a;
            tileRens[c.z, c.x, c.y].color = col;
            LwallRens[c.z, c.x, c.y].color = col;
            RwallRens[c.z, c.x, c.y].color = col;
            CwallRens[c.z, c.x, c.y].color = col;
        }
    }
    #endregion

    #region algorithm
    //These three functiosn are very similar. They're Breadth-First-Searches for determining what spaces are part of one room/channel/area and assigning their IDs in both the grid and the room/channel/area lists.
    private void collateRoom(cord start, int reuseRoomID = 0) {
        // Floods out from start and gives every reachable cell the same room ID. Only interior
        // starts are used. A reuse ID of 0 appends a new room, while a nonzero reuse ID adds cells
        // to that existing room instead.
        if (builderUI.interiorTiles.Contains(cellID[start.z, start.x, start.y])) {
            if (rooms.Count == 0) {
                rooms.Add(new List<cord>());
                roomOxygen.Add(0);
                roomIsRecreational.Add(false);
                roomIsBreached.Add(false);
            }
            // When a new room is made, its ID equals the count before the Add, which is the index
            // of the list appended next.
            int use = rooms.Count;
            if (reuseRoomID != 0) {
                use = reuseRoomID;
            } else {
                rooms.Add(new List<cord>());
                roomOxygen.Add(0);
                roomIsRecreational.Add(false);
                roomIsBreached.Add(false);
            }
            bool done = true;
            List<cord> removals = new List<cord>();
            removals.Add(start);
            roomID[removals[0].z, removals[0].x, removals[0].y] = use;
            rooms[use].Add(start);
            // The outer loop makes a single pass, because of the break below. The for loop
            // re-reads removals.Count on every step, so cells appended during the pass are
            // expanded as well, and this walks the whole connected region breadth-first.
            while (done) {
                bool endred = false;
                for (int a = 0; a < removals.Count; a++) {
                    bool[] omits = new bool[6] { false, false, false, false, false, false };
                    // A bulkhead on the current cell closes the one side that its rotation points
                    // to. Rotation is used as an index into the six neighbour slots.
                    if (builderUI.bulkheadFurniture.Contains(itemID[removals[a].z, removals[a].x, removals[a].y])) {
                        omits[itemRotation[removals[a].z, removals[a].x, removals[a].y]] = true;
                    }
                    // Slots 0 to 3 are same-layer neighbours and slots 4 and 5 change the layer.
                    // The branches below rely on this order.
                    cord[] adjacents = new cord[6];
                    adjacents[0] = new cord(removals[a], -1, 0, 0);
                    adjacents[1] = new cord(removals[a], 0, 1, 0);
                    adjacents[2] = new cord(removals[a], 1, 0, 0);
                    adjacents[3] = new cord(removals[a], 0, -1, 0);
                    adjacents[4] = new cord(removals[a], 0, 0, 1);
                    adjacents[5] = new cord(removals[a], 0, 0, -1);
                    for (int b = 0; b < adjacents.Length; b++) {
                        // A neighbour joins the room only if the current cell's bulkhead does not
                        // close that side, it is in range, it has no room yet, and it is both
                        // walkable and interior.
                        if (!omits[b] && cellInRange(adjacents[b]) && roomID[adjacents[b].z, adjacents[b].x, adjacents[b].y] == 0 && builderUI.walkableTiles.Contains(cellID[adjacents[b].z, adjacents[b].x, adjacents[b].y]) && builderUI.interiorTiles.Contains(cellID[adjacents[b].z, adjacents[b].x, adjacents[b].y])) {
                            // On the same layer, a wall between the two cells blocks the step. So
                            // does a bulkhead on the neighbour whose rotation points back at the
                            // current cell.
                            if (b < 4) {
                                if (pathfinding.checkCellWalled(removals[a], adjacents[b])) {
                                    continue;
                                }
                                if (builderUI.bulkheadFurniture.Contains(itemID[adjacents[b].z, adjacents[b].x, adjacents[b].y]) && cord.direction(adjacents[b], removals[a]) == itemRotation[adjacents[b].z, adjacents[b].x, adjacents[b].y]) {
                                    continue;
                                }
                            }
                            bool goodToGo = true;
                            for (int d = 0; d < removals.Count; d++) {
                                if (cord.same(adjacents[b], removals[d])) {
                                    goodToGo = false;
                                    break;
                                }
                            }
                            // Moving between layers needs pathfinding.checkCellClimable to allow
                            // the climb.
                            if (b >= 4) {
                                if (!pathfinding.checkCellClimable(adjacents[b], removals[a])) {
                                    goodToGo = false;
                                }
                            }
                            if (goodToGo) {
                                roomID[adjacents[b].z, adjacents[b].x, adjacents[b].y] = use;
                                endred = true;
                                rooms[use].Add(adjacents[b]);
                                removals.Add(adjacents[b]);
                            }
                        }
                    }
                }
                if (!endred) {
                    done = false;
                }
                break;
            }
        }
    }
    /// <summary>
    /// This is the same flood as collateRoom, writing into areas and areaID. Here doors block the
    /// spread as well as bulkheads, so one room can hold several areas.
    /// </summary>
    private void collateArea(cord start, int reuseRoomID = 0) {
        if (builderUI.interiorTiles.Contains(cellID[start.z, start.x, start.y])) {
            if (areas.Count == 0) {
                areas.Add(new List<cord>());
            }
            int use = areas.Count;
            if (reuseRoomID != 0) {
                use = reuseRoomID;
            } else {
                areas.Add(new List<cord>());
            }
            bool done = true;
            List<cord> removals = new List<cord>();
            removals.Add(start);
            areaID[removals[0].z, removals[0].x, removals[0].y] = use;
            areas[use].Add(start);
            while (done) {
                bool endred = false;
                for (int a = 0; a < removals.Count; a++) {
                    bool[] omits = new bool[6] { false, false, false, false, false, false };
                    if (builderUI.bulkheadFurniture.Contains(itemID[removals[a].z, removals[a].x, removals[a].y]) || builderUI.doorFurniture.Contains(itemID[removals[a].z, removals[a].x, removals[a].y])) {
                        omits[itemRotation[removals[a].z, removals[a].x, removals[a].y]] = true;
                    }
                    cord[] adjacents = new cord[6];
                    adjacents[0] = new cord(removals[a], -1, 0, 0);
                    adjacents[1] = new cord(removals[a], 0, 1, 0);
                    adjacents[2] = new cord(removals[a], 1, 0, 0);
                    adjacents[3] = new cord(removals[a], 0, -1, 0);
                    adjacents[4] = new cord(removals[a], 0, 0, 1);
                    adjacents[5] = new cord(removals[a], 0, 0, -1);
                    for (int b = 0; b < adjacents.Length; b++) {
                        if (!omits[b] && cellInRange(adjacents[b]) && areaID[adjacents[b].z,adjacents[b].x,adjacents[b].y] == 0 && builderUI.walkableTiles.Contains(cellID[adjacents[b].z,adjacents[b].x,adjacents[b].y]) && builderUI.interiorTiles.Contains(cellID[adjacents[b].z,adjacents[b].x,adjacents[b].y])) {
                            if (b < 4) {
                                if (pathfinding.checkCellWalled(removals[a], adjacents[b])) {
                                    continue;
                                }
                                if ((builderUI.bulkheadFurniture.Contains(itemID[adjacents[b].z,adjacents[b].x,adjacents[b].y]) || builderUI.doorFurniture.Contains(itemID[adjacents[b].z,adjacents[b].x,adjacents[b].y])) && cord.direction(adjacents[b], removals[a]) == itemRotation[adjacents[b].z,adjacents[b].x,adjacents[b].y]) {
                                    continue;
                                }
                            }
                            bool goodToGo = true;
                            for (int d = 0; d < removals.Count; d++) {
                                if (cord.same(adjacents[b], removals[d])) {
                                    goodToGo = false;
                                    break;
                                }
                            }
                            if (b >= 4) {
                                if (!pathfinding.checkCellClimable(adjacents[b], removals[a])) {
                                    goodToGo = false;
                                }
                            }
                            if (goodToGo) {
                                areaID[adjacents[b].z, adjacents[b].x, adjacents[b].y] = use;
                                endred = true;
                                areas[use].Add(adjacents[b]);
                                removals.Add(adjacents[b]);
                            }
                        }
                    }
                }
                if (!endred) {
                    done = false;
                }
                break;
            }
        }
    }
    /// <summary>
    /// Floods channel type id over 6-connected cells that carry any nonzero ID in the grid. No
    /// walls, bulkheads or tile types are checked. A start cell with grid value 0 does nothing.
    /// </summary>
    private void collateChannel(cord start, int id, int reuseThisID = 0) {
        if (channelID[start.z, start.x, start.y, id] != 0) {
            if (channels[id].Count == 0) {
                channels[id].Add(new List<cord>());
                channelAmount[id].Add(0);
                channelMax[id].Add(0);
            }
            int use = channels[id].Count;
            if (reuseThisID != 0) {
                use = reuseThisID;
            } else {
                channels[id].Add(new List<cord>());
                channelAmount[id].Add(0);
                channelMax[id].Add(0);
            }
            bool done = true;
            List<cord> removals = new List<cord>();
            removals.Add(start);
            channelID[removals[0].z, removals[0].x, removals[0].y, id] = use;
            channels[id][use].Add(start);
            while (done) {
                bool endred = false;
                for (int a = 0; a < removals.Count; a++) {
                    cord[] adjacents = new cord[6];
                    adjacents[0] = new cord(removals[a], -1, 0, 0);
                    adjacents[1] = new cord(removals[a], 0, 1, 0);
                    adjacents[2] = new cord(removals[a], 1, 0, 0);
                    adjacents[3] = new cord(removals[a], 0, -1, 0);
                    adjacents[4] = new cord(removals[a], 0, 0, 1);
                    adjacents[5] = new cord(removals[a], 0, 0, -1);
                    for (int b = 0; b < adjacents.Length; b++) {
                        // A neighbour already in removals is skipped. Others, including cells
                        // marked -1 or cells with any other nonzero ID, are relabelled to this
                        // channel.
                        if (cellInRange(adjacents[b]) && channelID[adjacents[b].z,adjacents[b].x,adjacents[b].y,id] != 0) {
                            bool goodToGo = true;
                            for (int d = 0; d < removals.Count; d++) {
                                if (cord.same(adjacents[b], removals[d])) {
                                    goodToGo = false;
                                    break;
                                }

                            }if (goodToGo) {
                                removals.Add(adjacents[b]);
                                channelID[adjacents[b].z,adjacents[b].x,adjacents[b].y,id] = use;
                                endred = true;
                                channels[id][use].Add(adjacents[b]);
                            }
                        }
                    }
                }
                if (!endred) {
                    done = false;
                }
                break;
            }
            // The capacity is computed once, after every member cell is known. It also clips the
            // amount, which starts at 0 for a new ID.
            updateChannelCapacity(id, use);
        }
    }
    #endregion

    #region jobhandling
    /// <summary>
    /// Handles one build or cancel request at pos. A cellType of 3 cancels a pending job there. Any
    /// other type queues a new job, but only when no job of role 1 or 2 is already pending. Costs
    /// are paid when the job is queued and refunded when it is cancelled. rot -1 means use the
    /// cursor rotation, which is forced to 0 for items in fixedRotation.
    /// </summary>
    private void addJob(cord pos, int cellChange, int cellType, int rot = -1) {
        List<job> testing = meeple.getJobs(pos);
        bool guessed = false;
        if (rot == -1) {
            rot = rotation;
            guessed = true;
            if (cellType == 1) {
                if (builderUI.fixedRotation.Contains(cellChange)) {
                    rot = 0;
                }
            }
        }
        // A pending job of role 1 or 2 at this cell turns a cancel request into an actual
        // cancellation. The same pending job blocks a second job from being queued at the cell.
        bool cancelling = (meeple.getJobs(pos, 1).Count > 0 || meeple.getJobs(pos, 2).Count > 0);
        if (cancelling && cellType == 3) {
            if (showingUtilities) {
                bool cancelMore = true;
                // In utility view, every role-2 job of type 6 or 7 at the cell is cancelled, and
                // type 6 jobs are refunded. The scan restarts after each cancel, because indices
                // shift when a job is removed.
                while (cancelMore) {
                    cancelMore = false;
                    List<job> utilitySearcher = meeple.getJobs(pos, 2);
                    for (int a = 0; a < utilitySearcher.Count; a++) {
                        if (utilitySearcher[a].newCellType == 6 || utilitySearcher[a].newCellType == 7) {
                            if (utilitySearcher[a].newCellType == 6) {
                                inventory.addResources(builderUI.channelRecipes[utilitySearcher[a].newCell]);
                            }
                            meeple.cancelTask(new jobID(pos, 2, a));
                            cancelMore = true;
                            break;
                        }
                    }
                }
            } else {
                // Outside utility view, only the first pending job is cancelled, trying role 2
                // before role 1. Its recipe is refunded according to its type.
                List<job> searchDist = meeple.getJobs(pos, 2);
                searchDist.AddRange(meeple.getJobs(pos, 1));
                if (searchDist.Count > 0) {
                    jobID target = new jobID(searchDist[0].pos, searchDist[0].role, 0);
                    if (searchDist[0].newCellType == 0) {
                        inventory.addResources(builderUI.tileRecipes[searchDist[0].newCell]);
                    } else if (searchDist[0].newCellType == 1) {
                        inventory.addResources(builderUI.itemRecipes[searchDist[0].newCell]);
                    } else if (searchDist[0].newCellType == 8) {
                        inventory.addResources(shipHandler.shipRecipe[searchDist[0].newCell]);
                    } else if (searchDist[0].newCellType == 6) {
                        inventory.addResources(builderUI.channelRecipes[searchDist[0].newCell]);
                    }
                    meeple.cancelTask(target);
                }
            }
        } else if (!cancelling && cellType != 3) {
            // Only types 0, 1 and 6 are checked against resources, so other types always pass this
            // check.
            bool buildOkay = true;
            if (cellType == 0) {
                buildOkay = inventory.canAfford(builderUI.tileRecipes[cellChange]);
            } else if (cellType == 1) {
                buildOkay = inventory.canAfford(builderUI.itemRecipes[cellChange]);
            } else if (cellType == 6) {
                buildOkay = inventory.canAfford(builderUI.channelRecipes[cellChange]);
            }
            if (buildOkay) {
                // The build time is set by overrides applied in order, and the last one to match
                // wins. For example, an item in quickBuildItem takes 3, and cellChange 0 sets 8.
                // An asteroid cell then takes 50, or 25 once officer 3 has been acquired.
                int timer = 14;
                if (builderUI.meepleOfficerAcquired[3]) {
                    timer = 8;
                }
                if (builderUI.quickBuildTile.Contains(cellChange)) {
                    timer = 5;
                }
                if (cellType == 1) {
                    timer = 9;
                    if (builderUI.meepleOfficerAcquired[3]) {
                        timer = 6;
                    }
                    if (builderUI.quickBuildItem.Contains(cellChange)) {
                        timer = 3;
                    }
                }
                if (cellType == 4) {
                    timer = 5;
                }
                if (cellType == 5) {
                    timer = 8;
                }
                if (cellType == 6 || cellType == 7) {
                    timer = 5;
                    if (cellChange == 6) {
                        tutorial.triggerNode(311, 312);
                    } else if (cellChange == 5) {
                        tutorial.triggerNode(317, 318);
                    }
                }
                // Role 2 is the default. Clearing an asteroid cell (cellChange 0) becomes role 1
                // and is neither charged nor checked by the tutorial.
                int role = 2;
                if (cellChange == 0) {
                    timer = 8;
                    int targCell = cellID[pos.z, pos.x, pos.y];
                    if (builderUI.asteroidTiles.Contains(targCell)) {
                        role = 1;
                        timer = 50;
                        if (builderUI.meepleOfficerAcquired[3]) {
                            timer = 25;
                        }
                    }
                } else {
                    // Tutorial checks come before the resource deduction. Their early returns move
                    // the camera and flash the expected cells, and they leave without charging,
                    // queueing or calling updateJobCell.
                    if (tutorial.doingTutorial) {
                        if (cellChange == (int)furnitureRefs.stand && cellType == 1) {
                            tutorial.triggerNode(44, 45);
                        } else if (cellChange == (int)furnitureRefs.factory && cellType == 1) {
                            tutorial.triggerNode(60, 61);
                        } else if (cellChange == (int)furnitureRefs.life_support && cellType == 6) {
                            if (!(cord.same(pos, new cord(34, 38, 16))) && tutorial.node == 25) {
                                tutorial.showDialog("Build it between the rigging to connect them together. What are you trying to do? Stop wasting time!", "...");
                                pos = new cord(35, 38, 16);
                                goToCord(pos);
                                builderUI.self.cellFlash(pos, Color.red, 28);
                                pos = new cord(33, 38, 16);
                                builderUI.self.cellFlash(pos, Color.red, 28);
                                return;
                            } else {
                                tutorial.triggerNode(25, 26);
                                if (!(cord.same(pos, new cord(40, 35, 16))) && tutorial.node == 13) {
                                    tutorial.showDialog("What are you doing? Not there! Connect the life support you twit!", "Ok ok...");
                                    pos = new cord(40, 35, 16);
                                    goToCord(pos);
                                    builderUI.self.cellFlash(pos, Color.red, 24);
                                    return;
                                } else {
                                    tutorial.triggerNode(13, 14);
                                }
                            }
                        }
                        if (cellChange == 26 && tutorial.node == 79) {
                            if (pos.z != 16) {
                                tutorial.showDialog("Don't build it down there, build it on the upper level.", "Ok fine");
                                goToCord(new cord(38, 36, 16));
                                builderUI.self.cellFlash(new cord(38, 36, 16), Color.red, 20);
                                builderUI.self.cellFlash(new cord(38, 37, 16), Color.red, 20);
                                return;
                            }
                        }
                        if (cellChange == 30 && tutorial.node == 100) {
                            if (!(cord.same(pos, new cord(38, 38, 15)))) {
                                tutorial.showDialog("Don't build it there dumby! Next to the transformer, on the bottom level.", "Oh...");
                                goToCord(new cord(38, 38, 15));
                                builderUI.self.cellFlash(new cord(38, 38, 15), Color.red, 20);
                                builderUI.self.cellFlash(new cord(39, 38, 15), Color.red, 20);
                                builderUI.self.cellFlash(new cord(38, 39, 15), Color.red, 20);
                                builderUI.self.cellFlash(new cord(39, 39, 15), Color.red, 20);
                                return;
                            }
                        }
                        if (cellChange == 7 && tutorial.node == 218) {
                            if (!(cord.same(pos, new cord(34, 31, 15)))) {
                                tutorial.showDialog("Pay attention! put it where I showed you.", "Fine");
                                pos = new cord(34, 31, 15);
                                goToCord(pos);
                                builderUI.self.cellFlash(pos, Color.red, 18);
                                return;
                            } else {
                                tutorial.triggerNode(218, 219);
                            }
                        }
                        tutorial.triggerNode(226, 227);
                    }
                    if (cellType == 0) {
                        inventory.minusResources(builderUI.tileRecipes[cellChange]);
                    } else if (cellType == 1) {
                        inventory.minusResources(builderUI.itemRecipes[cellChange]);
                    } else if (cellType == 6) {
                        inventory.minusResources(builderUI.channelRecipes[cellChange]);
                    }
                }
                // The job is built with the possibly reset pos and the resolved rotation.
                job nj = new job(pos, role, timer, cellChange, cellType, rot);
                if (cellType == 1) {
                    // Each of the eight entries gives a neighbour the placed item blocks, ordered
                    // from x+1 across three y values to x-1. For example, index 2 adds the cell at
                    // x+1, y+1 on the same layer.
                    int[] adjComp = furniture.getBlockedIDs(nj.newCell, nj.rotation);
                    for (int a = 0; a < adjComp.Length; a++) {
                        if (adjComp[a] > 0) {
                            int x = 0; int y = 0;
                            if (a == 0) {
                                x++; y--;
                            } else if (a == 1) {
                                x++;
                            } else if (a == 2) {
                                x++; y++;
                            } else if (a == 3) {
                                y--;
                            } else if (a == 4) {
                                y++;
                            } else if (a == 5) {
                                x--; y--;
                            } else if (a == 6) {
                                x--;
                            } else if (a == 7) {
                                x--; y++;
                            }
                            nj.adjacents.Add(new cord(nj.pos, x, y, 0));
                        }
                    }
                }
                meeple.addJob(nj);
                if (showingUtilities) {
                    if (cellType == 6 || cellType == 7) {
                        // While dragging, the utility lines are redrawn only once, when the last
                        // dragged tile is handled. A single placement redraws them right away.
                        if (allDraggedTiles.Count > 1) {
                            if (cord.same(allDraggedTiles[allDraggedTiles.Count - 1], pos)) {
                                updateUtilityLines();
                            }
                        } else {
                            updateUtilityLines();
                        }
                    }
                }
                // When the job lands under the cursor, the cursor's hidden-cell lists are cleared
                // before the cells that block the view of pos are hidden again.
                if (cord.same(pos, p)) {
                    cursorOmitted.Clear();
                    cursorOmittedColors.Clear();
                }
                List<cord> omits = getViewBlockingCells(pos);
                for (int a = 0; a < omits.Count; a++) {
                    omitCell(omits[a]);
                }
            } else {
                if (guessed) {
                    builderUI.self.showCursorInfo("NOT ENOUGH RESOURCES", Color.red);
                }
            }
        }
        // This runs on every path that reaches the end of the method, including cancels and
        // refused builds, so the job display for the cell stays current.
        updateJobCell(pos.x, pos.y, pos.z);
    }
    #endregion
    #region fancy
    /// <summary>
    /// The arguments are x, y and layer, while the arrays are indexed [layer, x, y]. An item ID of
    /// 0 hides any existing object. Otherwise the object is created once per cell, or reactivated,
    /// and then moved.
    /// </summary>
    public void updateItem(int num1, int num2, int num3) {
        if (itemID[num3, num1, num2] == 0) {
            if (items[num3, num1, num2] != null) {
                items[num3, num1, num2].SetActive(false);
            }
        } else {
            Vector3 itemPos = getCellPositionForItem(num1, num2, num3, itemID[num3, num1, num2]);
            if (items[num3, num1, num2] == null) {
                // Objects made while jobTasking or startingBlueprint is set go under the main
                // parent, and all others go under the blueprint parent.
                Transform parent = ((jobTasking || startingBlueprint) ? mainObjectParent : blueprintObjectParent);
                items[num3, num1, num2] = Instantiate<GameObject>(furniturePrefab, itemPos, Quaternion.identity, parent);
                itemRens[num3,num1,num2] = items[num3, num1, num2].GetComponent<SpriteRenderer>();
                itemRens[num3, num1, num2].material = layerMaterials[num3];
                items[num3, num1, num2].GetComponent<SoundLibrary>().z = num3;
            } else {
                items[num3, num1, num2].SetActive(true);
            }
            items[num3, num1, num2].transform.position = itemPos;
            cord c = new cord(num1, num2, num3);
            setItemAnimator(num1, num2, num3, true);
            if (builderUI.airlockExitfurniture.Contains(itemID[num3, num1, num2]) || builderUI.airlockEntrancefurniture.Contains(itemID[num3, num1, num2]) || builderUI.tradeDockExempt.Contains(itemID[num3, num1, num2])) {
                updateCell(num1, num2, num3);
            }
            // Channel membership is added live, and also while loading saves whose packed version
            // is 602 or lower. For example, 0, 6 and 2 pack to 0*1000 + 6*100 + 2 = 602. Newer
            // saves skip it during loading.
            if (!loading || (dataController.maindata.version * 1000 + dataController.maindata.major * 100 + dataController.maindata.minor) <= 602) {
                for (int a = 0; a < builderUI.channelFurniture.Count; a++) {
                    if (builderUI.channelFurniture[a].Contains(itemID[num3, num1, num2])) {
                        addToChannel(c, a);
                    }
                }
            }
            // Producers of output type 0 get one production coroutine per cell. The producingItems
            // list stops later updates from starting a second one.
            if (builderUI.productiveItem.Contains(itemID[num3, num1, num2])) {
                if (builderUI.outputType[builderUI.productiveItem.IndexOf(itemID[num3, num1, num2])] == 0) {
                    if (!producingItems.Contains(c)) {
                        producingItems.Add(c);
                        StartCoroutine(productiveItem(c));
                    }
                }
            }
        }
    }
    /// <summary>
    /// Every 10 seconds it shows tip 0 if oxygenProduction dropped below -20 over that window, then
    /// resets the total. It repeats by starting a new copy of itself.
    /// </summary>
    IEnumerator productionMeasurer() {
        yield return new WaitForSeconds(10);
        if (oxygenProduction<-20) {
            tipHandler.addTip(0);
        }
        oxygenProduction = 0;
        StartCoroutine(productionMeasurer());
    }

    /// <summary>
    /// Returns the index of a power icon whose parent object is inactive, so it can be reused. If
    /// none is free, it makes a new icon under mainObjectParent and returns its index. The caller
    /// is expected to activate the parent.
    /// </summary>
    int getFreePowerIcon() {
        int useIndex = -1;
        for (int a = 0; a < noPowerIcon.Count; a++) {
            if (!noPowerIcon[a].transform.parent.gameObject.activeSelf) {
                return (a);
            }
        }
        // The loop returns as soon as it finds a free icon, so this point is reached only when no
        // icon was free.
        if (useIndex == -1) {
            GameObject p = Instantiate<GameObject>(powericonPrefab, transform.position, Quaternion.identity, mainObjectParent);
            noPowerIcon.Add(p.transform.GetChild(0).GetComponent<SpriteRenderer>());
            useIndex = noPowerIcon.Count - 1;
        }
        return (useIndex);
    }
    #endregion
}
