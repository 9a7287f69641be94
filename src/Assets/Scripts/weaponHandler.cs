using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

// Picks what an armed meeple shoots at. Guards carry rifles and go after the nearest hostile
// they can reach; officers carry side arms and only take on a hostile within their range.
public class weaponHandler : MonoBehaviour
{
    public static weaponHandler self;
    public int sideArmRange = 4;

    void Awake()
    {
        self = this;
    }

    public async Task<mob> getTargetAsync(bool guard, bool indoors, cord pos)
    {
        List<mob> hostiles = new List<mob>();
        for (int i = 0; i < mob.mobs.Count; i++)
        {
            mob m = mob.mobs[i];
            if (m != null && !m.dead && m.indoors == indoors && !mob.alliances[0, m.alliance] && (guard || meeple.inFiringRange(pos, m.p, sideArmRange)))
            {
                hostiles.Add(m);
            }
        }
        if (hostiles.Count == 0)
        {
            return null;
        }
        if (!guard)
        {
            hostiles.Sort((a, b) => cord.distance(pos, a.p).CompareTo(cord.distance(pos, b.p)));
            return hostiles[0];
        }
        // the first hostile that a path reaches is the nearest reachable one
        cord[] ends = hostiles.ConvertAll(m => new cord(m.p)).ToArray();
        cord[] path = indoors ? await pathfinding.getPath(pos, ends, true, false, 9) : await pathfinding.getLightPath(pos, ends, false, 9);
        if (path == null || path.Length == 0)
        {
            return null;
        }
        return hostiles.Find(m => cord.same(m.p, path[path.Length - 1]));
    }
}
