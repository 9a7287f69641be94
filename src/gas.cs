/*
 * Spreads hazardous clouds over the cell grid: type 0 is deadly gas and type 1 is stench. spawn
 * registers each instance in the static gasses list, clean removes it, and occupancy checks scan
 * that list. Start picks a spread interval and starts effectClock. effectClock posts a job for the
 * cell and ticks once per second. When the count reaches the interval it spreads to free
 * neighbours through mitosis, and on every tick it applies the cloud's effect to anyone unsuited
 * on the same cell.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class gas : MonoBehaviour
{
    public cord p;

    public Animator anim;

    /// <summary>
    /// Registry of live clouds: spawn adds to it and clean removes from it, and gasHere and mitosis
    /// read it to find occupied cells.
    /// </summary>
    public static List<gas> gasses = new List<gas>();

    /// <summary>
    /// Seconds counted since the last spread, compared with mitosisRate in effectClock.
    /// </summary>
    int mitosisCount;

    public int type;

    /// <summary>
    /// Ticks between spreads; Start overwrites it for types 0 and 1, so this default only holds for
    /// other types.
    /// </summary>
    public int mitosisRate = 45;

    bool madeJob;

    void Start()
    {
        if(type == 0)
        {
            // Random.Range with ints excludes the upper bound, so gas spreads every 45 to 59 ticks
            // and stench every 60 to 89.
            mitosisRate = Random.Range(45, 60);
        }
        if(type == 1)
        {
            mitosisRate = Random.Range(60, 90);
        }

        StartCoroutine(effectClock());        
    }

    void mitosis()
    {
        List<cord> positions = new List<cord>();

        // The four horizontal neighbours are always candidates; the cells above and below count
        // only if pathfinding.checkCellClimable allows the move from p.
        positions.Add(new cord(p, 1, 0, 0));
        positions.Add(new cord(p, -1, 0, 0));
        positions.Add(new cord(p, 0, 1, 0));
        positions.Add(new cord(p, 0, -1, 0));

        if (pathfinding.checkCellClimable(p, new cord(p, 0, 0, 1)))
        {
            positions.Add(new cord(p, 0, 0, 1));
        }

        if (pathfinding.checkCellClimable(p, new cord(p, 0, 0, -1)))
        {
            positions.Add(new cord(p, 0, 0, -1));
        }

        int spawnCount = 0;
        for (int i = 0; i < positions.Count; i++)
        {
            // This check runs before each candidate, so at most three new clouds are made per
            // spread, taken in list order.
            if(spawnCount > 2)
            {
                break;
            }
            if(pathfinding.checkCellWalled(p, positions[i]))
            {
                continue;
            }
            // An existing cloud of either type blocks the cell.
            bool gh = false;
            for (int j = 0; j < gasses.Count; j++)
            {
                if (cord.same(positions[i], gasses[j].p))
                {
                    gh = true;
                    break;
                }
            }
            if (!gh)
            {
                // Grid arrays are indexed [z, x, y]. A cell takes a cloud only if its cellID is 1
                // or 2 and its item is not in builderUI.bulkheadFurniture.
                int cellID = playerBuilder.cellID[positions[i].z, positions[i].x, positions[i].y];
                if (!builderUI.bulkheadFurniture.Contains(playerBuilder.itemID[positions[i].z, positions[i].x, positions[i].y]))
                {
                    if (cellID == 1 || cellID == 2)
                    {
                        if (type == 0)
                        {
                            // New clouds keep the parent's type.
                            spawn(positions[i], "gas");
                        }
                        if (type == 1)
                        {
                            spawn(positions[i], "stench");
                        }
                        spawnCount++;
                    }
                }
            }
        }

        // Random.Range(0, 2) yields 0 or 1, so after spreading the parent disappears half the
        // time.
        if (Random.Range(0, 2) == 0)
        {
            clean();
        }
    }

    /// <summary>
    /// Linear scan of the registry that returns true if a cloud of either type sits at pos.
    /// </summary>
    public static bool gasHere(cord pos)
    {
        bool f = false;

        for (int i = 0; i < gasses.Count; i++)
        {
            if (cord.same(pos, gasses[i].p))
            {
                f = true;
                break;
            }
        }

        return f;
    }

    public static void spawn(cord pos, string type)
    {
        Vector3 cp = playerBuilder.getCellPosition(pos.x, pos.y, pos.z);
        cp.z -= 0.0061f;
        // p is assigned only after Instantiate, but Start runs later, so effectClock sees the
        // assigned position when it creates its job.
        GameObject go = (Instantiate(Resources.Load("Prefabs/" + type), cp, Quaternion.identity, playerBuilder.self.mainObjectParent) as GameObject);
        gas g = go.GetComponent<gas>();
        gasses.Add(g);
        g.p = pos;
    }

    /// <summary>
    /// Works like the string overload; type 1 maps to stench and any other value maps to gas.
    /// </summary>
    public static void spawn(cord pos, int type)
    {
        Vector3 cp = playerBuilder.getCellPosition(pos.x, pos.y, pos.z);
        cp.z -= 0.0061f;
        string t = "gas";
        if(type == 1)
        {
            t = "stench";
        }
        GameObject go = (Instantiate(Resources.Load("Prefabs/" + t), cp, Quaternion.identity, playerBuilder.self.mainObjectParent) as GameObject);
        gas g = go.GetComponent<gas>();
        gasses.Add(g);
        g.p = pos;
    }

    /// <summary>
    /// Unless ignore is true, the list stored under this cell in meeple.jobs[8] is replaced with an
    /// empty one, dropping pending type-8 jobs there. The cloud is then unregistered and destroyed.
    /// </summary>
    public void clean(bool ignore = false)
    {
        if (!ignore)
        {
            meeple.jobs[8][p] = new List<job>();
        }
        gasses.Remove(this);
        Destroy(gameObject);
    }

    IEnumerator effectClock()
    {
        // madeJob limits the job to the first run, because the coroutine restarts itself on every
        // tick.
        if (!madeJob)
        {
            madeJob = true;
            job j = new job(p, 8, 5, 0, 1);
            meeple.addJob(j);
        }

        yield return new WaitForSeconds(1);

        mitosisCount++;

        if(mitosisCount >= mitosisRate)
        {
            mitosisCount = 0;
            // mitosis may call clean, but Destroy takes effect at the end of the frame, so the
            // effects below still apply on this tick.
            mitosis();
        }

        if (type == 0)
        {
            for (int i = 0; i < meeple.meeps.Count; i++)
            {
                // Meeps in a suit and meeps with role 8 are exempt; the mobs below have no role
                // exemption.
                if (cord.same(meeple.meeps[i].p, p) && !meeple.meeps[i].suited && meeple.meeps[i].role != 8)
                {


                    tipHandler.addAlert("Deadly Gas", meeple.meeps[i].meepName + " breathed deadly gas and died. You might want to look into that.");

                    runTimeLog.self.log(meeple.meeps[i].meepName + " breathed deadly gas", meeple.meeps[i].p);

                    meeple.meeps[i].suffocate();
                }
            }

            for (int i = 0; i < mob.mobs.Count; i++)
            {
                if (cord.same(mob.mobs[i].p, p) && !mob.mobs[i].suited)
                {
                    runTimeLog.self.log(mob.mobs[i].mobName + " breathed deadly gas", mob.mobs[i].p);
                    mob.mobs[i].suffocate();
                }
            }
        }

        if (type == 1)
        {
            for (int i = 0; i < meeple.meeps.Count; i++)
            {
                if (cord.same(meeple.meeps[i].p, p) && !meeple.meeps[i].suited && meeple.meeps[i].role != 8)
                {
                    // Stench applies -10 through odour on every tick that the meep stays on the
                    // cell.
                    meeple.meeps[i].odour(-10, "Repulsed by foul odour");
                }
            }
        }
        // Starts the next tick; coroutines stop once the object is destroyed.
        StartCoroutine(effectClock());
    }
}
