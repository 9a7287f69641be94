using System.Collections.Generic;
using UnityEngine;

//Which cells around a piece of furniture it also takes up, and which tiles it may not / must have around it.
//The 8 neighbours are indexed as playerBuilder.GetAllAdjacentCords gives them: (x+1,y-1), (x+1,y), (x+1,y+1), (x,y-1), (x,y+1), (x-1,y-1), (x-1,y), (x-1,y+1).
public class furniture{
    public static bool[][] blocked;             //[item][neighbour] the neighbour is taken up by a part of the item
    public static int[][] blockedID;            //[item][neighbour] the item id placed there (-1 none)
    public static List<int>[][] banned;         //[item][neighbour] tiles that may not be there
    public static List<int>[][] required;       //[item][neighbour] tiles of which one must be there (none listed: any)

    static readonly int[] dx = { 1, 1, 1, 0, 0, -1, -1, -1 };
    static readonly int[] dy = { -1, 0, 1, -1, 1, -1, 0, 1 };

    //every item id (0-255, as the mod loader allows) starts as a single cell with no neighbour rules; mods' CONNECTED/BANNED/REQUIRED fill them in
    public static void createFurniture(){
        int count = 256;
        blocked = new bool[count][];
        blockedID = new int[count][];
        banned = new List<int>[count][];
        required = new List<int>[count][];
        for (int i = 0; i < count; i++) {
            blocked[i] = new bool[8];
            blockedID[i] = new int[8];
            banned[i] = new List<int>[8];
            required[i] = new List<int>[8];
            for (int b = 0; b < 8; b++) {
                blockedID[i][b] = -1;
                banned[i][b] = new List<int>();
                required[i][b] = new List<int>();
            }
        }
    }

    //where neighbour b of an item ends up once the item is turned (each turn as the airlocks turn: (x-1) -> (y+1) -> (x+1) -> (y-1))
    static int rotated(int b, int rotation){
        int x = dx[b], y = dy[b];
        for (int r = 0; r < ((rotation % 4) + 4) % 4; r++) {
            int t = x;
            x = y;
            y = -t;
        }
        for (int i = 0; i < 8; i++) {
            if (dx[i] == x && dy[i] == y) {
                return i;
            }
        }
        return b;
    }

    //the ids the item puts into its neighbours when placed with this rotation, -1 where it puts none
    public static int[] getBlockedIDs(int id, int rotation){
        int[] ids = new int[8];
        for (int b = 0; b < 8; b++) {
            ids[b] = -1;
        }
        for (int b = 0; b < 8; b++) {
            if (blocked[id][b]) {
                ids[rotated(b, rotation)] = blockedID[id][b];
            }
        }
        return ids;
    }

    //adjacents, itemIDs and cellIDs are the neighbours in the order above
    public static bool canBuild(cord[] adjacents, int[] itemIDs, int[] cellIDs, int id, int rotation){
        for (int b = 0; b < 8; b++) {
            int n = rotated(b, rotation);
            if (blocked[id][b]) {
                if (!playerBuilder.cellInMainRange(adjacents[n]) || itemIDs[n] != 0) {
                    return false;
                }
                if (cellIDs[n] == 0 ? !builderUI.outdoorFurniture.Contains(id) : (builderUI.outdoorFurniture.Contains(id) || !builderUI.itemHoldableTiles.Contains(cellIDs[n]))) {
                    return false;
                }
            }
            if (banned[id][b].Contains(cellIDs[n])) {
                return false;
            }
            if (required[id][b].Count > 0 && !required[id][b].Contains(cellIDs[n])) {
                return false;
            }
        }
        return true;
    }
}
