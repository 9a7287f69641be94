/*
 * Stores a list of cord positions as Vector3Int values in a serializable class, and rebuilds the
 * cord list from them on request, keeping the same order.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class CordGroup {
    public List<Vector3Int> group = new List<Vector3Int>();

    public CordGroup(List<cord> cords) {
        for (int i = 0; i < cords.Count; i++) {
            this.group.Add(cord.v3(cords[i]));
        }
    }

    public List<cord> Cords() {
        List<cord> ret = new List<cord>();
        for (int i = 0; i < group.Count; i++) {
            ret.Add(new cord(group[i]));
        }
        return ret;
    }
}
