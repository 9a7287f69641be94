/*
 * Identifies a job by position, role and slot index.
 */
using UnityEngine;

public class jobID {
    public cord pos;
    public int role;
    public int index;

    public jobID(cord pos, int role, int index) {
        this.pos = pos;
        this.role = role;
        this.index = index;
    }
    
    /// <summary>
    /// Returns true only when both ids pass meeple.isValidID and their position, role and index are
    /// all equal.
    /// </summary>
    public static bool match(jobID id1, jobID id2) {
        if (!meeple.isValidID(id1) || !meeple.isValidID(id2)){
            return false;
        }
        if (cord.same(id1.pos,id2.pos) && id1.role == id2.role && id1.index == id2.index) {
            return true;
        }
        return false;
    }
}
