using System.Collections.Generic;
using UnityEngine;

// A cell of the station grid: x and y on a layer, z the layer. A value type: copies are
// edited freely (cords[i].x++), default(cord) is (0,0,0), and equality is by value
// (dictionary key of meeple.jobs, List.Contains).
[System.Serializable]
public struct cord : System.IEquatable<cord>
{
    public int x, y, z;

    public cord(int x, int y, int z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }
    public cord(cord c) : this(c.x, c.y, c.z) { }
    public cord(cord c, int x, int y, int z) : this(c.x + x, c.y + y, c.z + z) { } // c moved by an offset
    public cord(Vector3Int v) : this(v.x, v.y, v.z) { }

    public bool Equals(cord c) { return x == c.x && y == c.y && z == c.z; }
    public override bool Equals(object obj) { return obj is cord c && Equals(c); }
    public override int GetHashCode() { return (z * 64 + x) * 64 + y; }

    public static bool same(cord a, cord b) { return a.Equals(b); }

    // steps between two cells along the grid
    public static int distance(cord a, cord b)
    {
        return Mathf.Abs(a.x - b.x) + Mathf.Abs(a.y - b.y) + Mathf.Abs(a.z - b.z);
    }

    // heading from here to there, in the rotation numbering: 0 -x, 1 +y, 2 +x, 3 -y, 4 up, 5 down (-1: same cell)
    public static int direction(cord here, cord there)
    {
        int dx = there.x - here.x, dy = there.y - here.y, dz = there.z - here.z;
        if (dx != 0 && Mathf.Abs(dx) >= Mathf.Abs(dy)) return dx < 0 ? 0 : 2;
        if (dy != 0) return dy > 0 ? 1 : 3;
        if (dz != 0) return dz > 0 ? 4 : 5;
        return -1;
    }

    public static cord getDifference(cord from, cord to) { return new cord(to.x - from.x, to.y - from.y, to.z - from.z); }
    public static cord add(cord a, cord b) { return new cord(a, b.x, b.y, b.z); }

    public static cord[] adjacentsInArray(cord c, bool vertical)
    {
        List<cord> adj = new List<cord>() { new cord(c, 1, 0, 0), new cord(c, -1, 0, 0), new cord(c, 0, 1, 0), new cord(c, 0, -1, 0) };
        if (vertical)
        {
            adj.Add(new cord(c, 0, 0, 1));
            adj.Add(new cord(c, 0, 0, -1));
        }
        return adj.ToArray();
    }

    // the cells of the box range x range x zRange around c, nearest first
    public static List<cord> getSurroundingCords(cord c, int range, int zRange)
    {
        List<cord> cords = new List<cord>();
        for (int z = -zRange; z <= zRange; z++)
            for (int x = -range; x <= range; x++)
                for (int y = -range; y <= range; y++)
                    cords.Add(new cord(c, x, y, z));
        cords.Sort((a, b) => distance(c, a).CompareTo(distance(c, b)));
        return cords;
    }

    // the cells within a distance of c, nearest first
    public static List<cord> getSurroundingCordsByDistance(cord c, int range)
    {
        List<cord> cords = getSurroundingCords(c, range, range);
        cords.RemoveAll(a => distance(c, a) > range);
        return cords;
    }

    // same layer, and the same cell or one of the eight around it
    public static bool sameOrAdjacentOrDiagonal(cord a, cord b)
    {
        return a.z == b.z && Mathf.Abs(a.x - b.x) <= 1 && Mathf.Abs(a.y - b.y) <= 1;
    }

    // inside the box spanned by two corners, edges included
    public static bool IsBetween(cord c, cord a, cord b)
    {
        return c.x >= Mathf.Min(a.x, b.x) && c.x <= Mathf.Max(a.x, b.x)
            && c.y >= Mathf.Min(a.y, b.y) && c.y <= Mathf.Max(a.y, b.y)
            && c.z >= Mathf.Min(a.z, b.z) && c.z <= Mathf.Max(a.z, b.z);
    }

    public static string msg(cord c) { return "(" + c.x + "," + c.y + "," + c.z + ")"; }

    // reads what msg writes ("(x,y,z)", brackets optional)
    public static bool GetCordFromString(string s, out cord c)
    {
        string[] parts = s.Replace("(", string.Empty).Replace(")", string.Empty).Replace(" ", string.Empty).Split(',');
        int x = 0, y = 0, z = 0;
        if (parts.Length == 3 && int.TryParse(parts[0], out x) && int.TryParse(parts[1], out y) && int.TryParse(parts[2], out z))
        {
            c = new cord(x, y, z);
            return true;
        }
        c = new cord(-1, -1, -1);
        return false;
    }

    public static Vector3Int v3(cord c) { return new Vector3Int(c.x, c.y, c.z); }
}
