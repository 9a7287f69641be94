/*
 * Sets up each meeple, runs its need-driven routines and keeps the job registry that every meeple
 * shares. Awake enters the meeple in the static meeps list, takes its position there as meepID and
 * builds empty skill, trait and injury tables; Start adds sound, sets indoors from the cell under
 * p, secures a unique ID and starts the clocks. The food, sleep and medical-bed coroutines hold
 * the inAction flag while they run and clear it before handing back to idle. Jobs sit in static
 * jobs[role][cell] lists and are addressed by a jobID index, so removing one renumbers the ids
 * meeples hold.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// The meeple's needs, carried things and clocks, its start, and the job registry (meeple.jobs) that the other pieces share.
public partial class meeple : MonoBehaviour
{
    /// <summary>
    /// Backing store for hunger: the setter clamps at 0 (assigning -5 stores 0) but sets no upper
    /// bound, so values above 100 are kept.
    /// </summary>
    int _hunger = 100;
    public int hunger { get { return _hunger; } set { _hunger = Mathf.Max(value, 0); } }
    public int tiredness = 100;
    public int oxygen = 10;
    public int hygiene;
    public int strengthTrait;
    public int skin;
    public int meepID;
    public int[] jobLevels;
    public int[] jobExp;
    public List<string> meepLog;
    public int carriedFood;
    public int carriedFoodItem = -1;
    public int carriedWaste;
    public int medicalSupplies;
    /// <summary>
    /// (-1,-1,-1) means none for these cells; the code tests .x != -1 or cellInRange, because
    /// default(cord) is (0,0,0), a real cell.
    /// </summary>
    public cord ownedBed = new cord(-1, -1, -1);
    public cord currentBed = new cord(-1, -1, -1);
    public cord currentSeat = new cord(-1, -1, -1);
    public cord currentBathroom = new cord(-1, -1, -1);
    public cord pillbox = new cord(-1, -1, -1);
    public cord assignedDock = new cord(-1, -1, -1);
    public bool leaving;
    public bool boarding;
    public mob target;
    public int range = 4;
    public AudioSource aud;
    public SpriteRenderer ren;
    public string currentAction = "IDLE";
    /// <summary>
    /// Holds the running path walk so that a new walk can stop it first.
    /// </summary>
    IEnumerator pathingCoroutine;
    float xdiff = 1f;
    float ydiff = 0.5f;
    float zdiff = 1.3125f;
    /// <summary>
    /// foodDelay grows by 3 whenever a food source beside the meeple has nothing edible in stock.
    /// </summary>
    int foodDelay, sleepDelay, cleanDelay, medicalDelay;
    int starving, choking, breather, currentWounds, breakCount, idleCount, doublePathingCount;
    int _tick, _tenthtick, _staminatick;
    bool startedTask, filthWait, odourWait, beautyWait;

    void Awake()
    {
        // Registers only once, then takes the list position as meepID; that stays correct only
        // while meeps keeps its order, and reIndexMeeps resets it.
        if (!meeps.Contains(this))
        {
            meeps.Add(this);
        }
        meepID = meeps.IndexOf(this);
        indoors = true;
        happiness = 50;
        miscTraits = new List<int>();
        knownMeeple = new List<int>();
        relations = new List<int>();
        moodQueue = new List<int>();
        meepLog = new List<string>();
        jobLevels = new int[roles.Length];
        jobExp = new int[roles.Length];
        // injuries[group][part] is a list of injuries: one group per bodyPartNames entry, and each
        // group gets one empty list per part name.
        injuries = new List<List<injury>>[bodyPartNames.Length];
        for (int i = 0; i < injuries.Length; i++)
        {
            injuries[i] = new List<List<injury>>();
            for (int j = 0; j < bodyPartNames[i].Count; j++)
            {
                injuries[i].Add(new List<injury>());
            }
        }
    }

    void Start()
    {
        aud = gameObject.AddComponent<AudioSource>();
        aud.volume = options.soundVolume * options.masterVolume;
        // A cell ID of 0 under the meeple counts as outside and overrides the indoors = true set
        // in Awake.
        if (playerBuilder.cellID[p.z, p.x, p.y] == 0)
        {
            indoors = false;
        }
        validateUniqueID();
        idle();
        StartCoroutine(needClock());
        StartCoroutine(checkForTask());
        StartCoroutine(idleChatter());
        StartCoroutine(poopClock());
        StartCoroutine(healingClock());
    }

    public void validateUniqueID()
    {
        // Repeats until uniqueID is nonzero and no other meeple in meeps holds it; every clash
        // draws a new value from 1 to int.MaxValue - 1, since the upper bound of Random.Range for
        // ints is exclusive.
        bool taken = true;
        while (taken)
        {
            // 0 counts as unset, so a meeple whose uniqueID is 0 always gets a draw; the loop
            // below stops at the first clash.
            taken = uniqueID == 0;
            for (int i = 0; i < meeps.Count && !taken; i++)
            {
                taken = meeps[i] != this && meeps[i].uniqueID == uniqueID;
            }
            if (taken)
            {
                uniqueID = Random.Range(1, int.MaxValue);
            }
        }
    }

    public void addStats(generatedStats stats)
    {
        // Copies skills only as far as both arrays reach, so a shorter or longer stats.skills
        // leaves the remaining levels untouched.
        for (int i = 0; i < stats.skills.Length && i < jobLevels.Length; i++)
        {
            jobLevels[i] = stats.skills[i];
        }
        // stats.attributes needs at least four entries, read in the order roleAttribute indexes
        // them: strength, confidence, workEthic, social.
        strengthTrait = stats.attributes[0];
        confidenceTrait = stats.attributes[1];
        workEthic = stats.attributes[2];
        socialTrait = stats.attributes[3];
        for (int i = 0; i < stats.traits.Length; i++)
        {
            // Traits of -1 and ones the meeple already has are skipped; an empty name keeps the
            // current one.
            if (stats.traits[i] != -1 && !miscTraits.Contains(stats.traits[i]))
            {
                miscTraits.Add(stats.traits[i]);
            }
        }
        if (stats.meepName != string.Empty)
        {
            meepName = stats.meepName;
        }
    }

    // The attribute that role r's skill is based on (roleAffinityNum: physical, willpower, intelligence, social)
    int roleAttribute(int r)
    {
        // roleAffinityNum[r] indexes the four attributes in addStats order, so a value of 2
        // returns workEthic; -1 means the role uses none and gives 0.
        int a = roleAffinityNum[r];
        return a == -1 ? 0 : new int[] { strengthTrait, confidenceTrait, workEthic, socialTrait }[a];
    }

    // How well suited the meeple is to role r (-1: its own role): the role's attribute plus half its level in it
    int roleAffinity(int r)
    {
        // Example: attribute 6 and level 9 give 6 + 9 / 2 = 6 + 4 = 10, since the halving is
        // integer division.
        if (r == -1)
        {
            r = role;
        }
        return roleAttribute(r) + jobLevels[r] / 2;
    }

    // A higher role attribute and the Virtuoso trait multiply the experience; each level needs 100 more than the last
    public void addExp(int r, int amount)
    {
        // Example: amount 10, attribute 3 and trait 17 give 10 * (5 + 3 + 2) / 5 = 20; with
        // attribute 0 and no trait the amount is unchanged, and integer division drops any
        // remainder.
        jobExp[r] += amount * (5 + roleAttribute(r) + (miscTraits.Contains(17) ? 2 : 0)) / 5;
        // Several levels can be gained at once: at level 0 with 350 exp, 100 buys level 1 and 200
        // buys level 2, which leaves 50, short of the 300 that level 3 needs.
        while (jobExp[r] >= (jobLevels[r] + 1) * 100)
        {
            jobExp[r] -= (jobLevels[r] + 1) * 100;
            jobLevels[r]++;
        }
    }

    void Track(string action)
    {
        // Only sets the label; the coroutines below call it as they begin.
        currentAction = action;
    }

    IEnumerator filthCooldown()
    {
        // Blocks for 45 seconds; if started twice, the first run to finish clears the flag.
        filthWait = true;
        yield return new WaitForSeconds(45);
        filthWait = false;
    }

    IEnumerator environmentalAwareness()
    {
        // The same 45-second gate as filthCooldown, but on beautyWait.
        beautyWait = true;
        yield return new WaitForSeconds(45);
        beautyWait = false;
    }

    #region moving
    public void goToCell(cord pos, bool isTask, bool standOn, bool run = false)
    {
        // Every route request goes through GetPath; panicMove is the caller here that sets run.
        GetPath(pos, isTask, standOn, run);
    }

    // Work is done from beside the job's cell; anything else is walked onto
    public void goToCell(cord pos, bool isTask)
    {
        GetPath(pos, isTask, !isTask);
    }

    public void goToCells(cord[] pos, bool isTask)
    {
        // Gives GetPath several target cells at once, with the same standOn rule as the
        // single-cell form.
        GetPath(pos, isTask, !isTask);
    }

    // Walk a path that the caller has found already
    public void goToCell(cord[] path, bool isTask, bool standOn)
    {
        // Stops any earlier walk so that only one runs; the path must hold at least one cell,
        // because its last cell is taken as the destination.
        StopPathing();
        pathingCoroutine = pathToLocation(path, path[path.Length - 1], isTask, standOn);
        StartCoroutine(pathingCoroutine);
    }

    void pathFail()
    {
        // With no job held, a failed path changes nothing here.
        if (currentJob != null)
        {
            dropTask("Can't find a path");
        }
    }

    public void panicMove()
    {
        // Does nothing for a dead, unconscious or pillbox-bound meeple; otherwise it drops its
        // task and runs to a random free tile, standing on it.
        if (dead || unconscious || inPillbox)
        {
            return;
        }
        dropTask("Panicking");
        goToCell(playerBuilder.getRandomFreeTile(), false, true, true);
    }

    void tryToLeave()
    {
        // Leaving takes two stages: first get outside, then fade away once outdoors. inAction is
        // set before the fade starts, so a repeat call cannot start a second one.
        if (indoors)
        {
            tryToMoveOutdoors();
        }
        else if (!inAction)
        {
            inAction = true;
            StartCoroutine(fadeAway());
        }
    }

    void tryToBoard()
    {
        // Within one step of the dock (distance below 2) it boards; otherwise, unless it is busy
        // or already moving, it walks there without standing on the dock.
        if (cord.distance(p, assignedDock) < 2)
        {
            boardShip(assignedDock);
        }
        else if (!inAction && !pathing)
        {
            goToCell(assignedDock, false, false);
        }
    }

    /// <summary>
    /// Neighbour lookup and direction finding are shared with mob through these forwards.
    /// </summary>
    cord[] getImmediateAdjacents(cord pos) => mob.getImmediateAdjacents(pos);

    int getDirectionOfNextCell(cord here, cord there) => mob.getDirectionOfNextCell(here, there);

    int getOppositeDirection(int d)
    {
        // Pairs direction 0 with 3, 1 with 2 and 4 with 5.
        return d < 4 ? 3 - d : 9 - d;
    }

    public void setTransparency()
    {
        // Uses the layer's material; with no tile renderer at its cell the meeple is drawn opaque
        // white, otherwise it keeps its own RGB and copies only the tile's alpha.
        ren.material = playerBuilder.layerMaterials[p.z];
        if (playerBuilder.tileRens[p.z, p.x, p.y] == null)
        {
            ren.color = Color.white;
            return;
        }
        Color c = ren.color;
        c.a = playerBuilder.tileRens[p.z, p.x, p.y].color.a;
        ren.color = c;
    }

    int currentRoomID()
    {
        // Linear search of rooms for p; it returns 0 both when room 0 holds p and when no room
        // does.
        int id = 0;
        for (int i = 0; i < playerBuilder.rooms.Count; i++)
        {
            if (playerBuilder.rooms[i].Contains(p))
            {
                id = i;
                break;
            }
        }
        return id;
    }

    public int roomID()
    {
        // Reads the precomputed grid, indexed [z, x, y] like the other playerBuilder grids, so no
        // search is made.
        return playerBuilder.roomID[p.z, p.x, p.y];
    }

    int areaID()
    {
        return playerBuilder.getAreaID(p);
    }

    int areaID(cord pos)
    {
        return playerBuilder.getAreaID(pos);
    }

    // The area of the meeple's own bed; 0 when it has none
    public int quartersID()
    {
        return playerBuilder.cellInRange(ownedBed) ? playerBuilder.getAreaID(ownedBed) : 0;
    }
    #endregion

    #region cells
    bool checkCellWalkable(int z, int x, int y)
    {
        // The arguments come in grid order (z, x, y) and are rebuilt as cord (x, y, z).
        return pathfinding.checkCellWalkable(new cord(x, y, z));
    }

    bool checkCellSuitable(cord pos)
    {
        return builderUI.suitableFurniture.Contains(playerBuilder.getItemID(pos));
    }

    // Indoors the airlock is used from its inner piece, outdoors from its entrance
    bool checkCellAirlock(cord pos)
    {
        return (indoors ? builderUI.airlockExitfurniture : builderUI.airlockEntrancefurniture).Contains(playerBuilder.getItemID(pos));
    }

    bool canSitAndEat(cord pos)
    {
        // True only for a seat with a table on one of the first four neighbours from
        // getImmediateAdjacents; out-of-range neighbours are skipped.
        if (!builderUI.seatFurniture.Contains(playerBuilder.getItemID(pos)))
        {
            return false;
        }
        cord[] adj = getImmediateAdjacents(pos);
        for (int i = 0; i < 4; i++)
        {
            if (playerBuilder.cellInRange(adj[i]) && builderUI.tableFurniture.Contains(playerBuilder.getItemID(adj[i])))
            {
                return true;
            }
        }
        return false;
    }

    // A bed (or medical bed) beside pos that nobody else lies in or owns
    cord getFreeAdjacentBed(cord pos, List<int> furnitureIDs)
    {
        // Returns the first matching neighbour that no other meeple holds as currentBed or
        // ownedBed, so the meeple's own bed counts as free for it; (-1,-1,-1) when there is none.
        cord[] adj = getImmediateAdjacents(pos);
        for (int i = 0; i < 4; i++)
        {
            if (playerBuilder.cellInMainRange(adj[i]) && furnitureIDs.Contains(playerBuilder.getItemID(adj[i])))
            {
                bool free = true;
                for (int m = 0; m < meeps.Count; m++)
                {
                    if (meeps[m] != this && (cord.same(meeps[m].currentBed, adj[i]) || cord.same(meeps[m].ownedBed, adj[i])))
                    {
                        free = false;
                        break;
                    }
                }
                if (free)
                {
                    return adj[i];
                }
            }
        }
        return new cord(-1, -1, -1);
    }

    bool checkBedAdjacent(cord pos)
    {
        return getFreeAdjacentBed(pos, builderUI.sleepableFurniture).x != -1;
    }

    bool checkMedicalAdjacent(cord pos)
    {
        return getFreeAdjacentBed(pos, builderUI.medicalBed).x != -1;
    }

    bool checkBathroomAdjacent(cord pos)
    {
        cord[] adj = getImmediateAdjacents(pos);
        for (int i = 0; i < 4; i++)
        {
            // Unlike beds, a bathroom is taken by any meeple's currentBathroom, this meeple's
            // included, and itemID is read directly; Exists runs at once, so the lambda sees this
            // iteration's i.
            if (playerBuilder.cellInMainRange(adj[i]) && builderUI.bathrooms.Contains(playerBuilder.itemID[adj[i].z, adj[i].x, adj[i].y]) && !meeps.Exists(m => cord.same(m.currentBathroom, adj[i])))
            {
                return true;
            }
        }
        return false;
    }
    #endregion

    #region food
    bool canGetFoodHere(cord pos) => mob.canGetFoodHere(pos);

    bool stationHasFood() => mob.stationHasFood();

    IEnumerator getFoodFromAdjacent()
    {
        // At the first neighbouring food source it takes one unit of the best stocked food and
        // plays the fetch animation; with no food source beside it, it looks for other work.
        Track("GETTING FOOD");
        inAction = true;
        cord[] adj = getImmediateAdjacents(p);
        // Facing for the fetch animation, indexed by the neighbour's position in adj.
        int[] directions = { 0, 3, 1, 2 };
        for (int i = 0; i < 4; i++)
        {
            if (playerBuilder.cellInMainRange(adj[i]) && playerBuilder.foodSources.Contains(adj[i]))
            {
                for (int j = 0; j < inventory.edibleResources.Count; j++)
                {
                    if (inventory.inv[inventory.edibleResources[j]] > 0)
                    {
                        // Any food already carried competes too: a stocked item replaces it only
                        // with a strictly higher edibleValue, which is indexed by position in
                        // edibleResources. Example: carrying food worth 3, a stock worth 5
                        // replaces it and one worth 3 does not.
                        if (carriedFoodItem == -1 || inventory.edibleValue[j] > inventory.edibleValue[inventory.edibleResources.IndexOf(carriedFoodItem)])
                        {
                            carriedFoodItem = inventory.edibleResources[j];
                        }
                    }
                }
                // Nothing edible in stock: stop and push the next food attempt back by 3.
                if (carriedFoodItem == -1)
                {
                    inAction = false;
                    foodDelay += 3;
                    yield break;
                }
                // A change of -1 takes one unit out of the station inventory.
                inventory.editItem(carriedFoodItem, -1, true);
                if (dead)
                {
                    yield break;
                }
                lastDirection = directions[i];
                PlayAnim("get", directions[i]);
                yield return new WaitForSeconds(0.5f);
                inAction = false;
                yield break;
            }
        }
        inAction = false;
        findSomethingToDo();
    }
    #endregion

    #region rest
    IEnumerator goToSleep()
    {
        // Won't start while busy or dead. Indoors and without a suit it takes a free bed beside
        // it, claims it as ownedBed if it has none in range, and moves p onto it.
        if (inAction || dead)
        {
            yield break;
        }
        Track("SLEEPING");
        inAction = true;
        cord standing = p;
        cord bed = indoors && !suited ? getFreeAdjacentBed(p, builderUI.sleepableFurniture) : new cord(-1, -1, -1);
        if (bed.x != -1)
        {
            currentBed = bed;
            if (!playerBuilder.cellInRange(ownedBed))
            {
                ownedBed = bed;
            }
            p = bed;
            reAlignPosition();
            PlayAnim("sleep", convertRotationToDirection(playerBuilder.itemRotation[p.z, p.x, p.y]));
        }
        else
        {
            // With no bed it sleeps where it is, with a floating, suited or floor animation
            // depending on place and suit.
            PlayAnim(!indoors ? "sleepfly" : suited ? "sleepsuit" : "sleepfloor", lastDirection);
        }
        // 14 ticks with trait 0, 30 with trait 2, else 20; trait 0 wins if both apply. Each
        // 1.2-second tick adds 6 tiredness in a bed and 4 elsewhere, so a 20-tick sleep restores
        // 120 or 80.
        sleepLength = miscTraits.Contains(0) ? 14 : miscTraits.Contains(2) ? 30 : 20;
        while (sleepLength > 0 && !dead && !unconscious)
        {
            yield return new WaitForSeconds(1.2f);
            sleepLength--;
            tiredness += bed.x != -1 ? 6 : 4;
        }
        // Zeroed even when sleep is cut short by death or unconsciousness, so no leftover count
        // remains.
        sleepLength = 0;
        if (dead)
        {
            yield break;
        }
        // Only a bed sleeper was moved, so only then is p put back and currentBed cleared;
        // ownedBed is kept.
        if (bed.x != -1)
        {
            p = standing;
            reAlignPosition();
            currentBed = new cord(-1, -1, -1);
        }
        PlayAnim("wake", lastDirection);
        yield return new WaitForSeconds(0.5f);
        inAction = false;
        idle();
    }

    IEnumerator layInMedicalBed()
    {
        // The free-bed check comes before inAction is claimed; unlike sleeping, the medical bed is
        // never made the ownedBed.
        cord bed = getFreeAdjacentBed(p, builderUI.medicalBed);
        if (inAction || bed.x == -1)
        {
            yield break;
        }
        Track("IN MEDICAL BED");
        inAction = true;
        cord standing = p;
        currentBed = bed;
        p = bed;
        reAlignPosition();
        PlayAnim("sleep", convertRotationToDirection(playerBuilder.itemRotation[p.z, p.x, p.y]));
        // Checks every 5 seconds and leaves once wounds are 3 or fewer and tiredness is at least
        // 20; the loop changes neither value itself.
        while (!dead && (currentWounds > 3 || tiredness < 20))
        {
            yield return new WaitForSeconds(5);
        }
        if (dead)
        {
            yield break;
        }
        p = standing;
        reAlignPosition();
        currentBed = new cord(-1, -1, -1);
        inAction = false;
        idle();
    }

    public void knockUnconscious(bool knockedOut, int seconds)
    {
        if (dead)
        {
            return;
        }
        // false wakes the meeple at once through idle; true drops the task, stops any walk and
        // starts a timed wake-up.
        unconscious = knockedOut;
        if (!knockedOut)
        {
            idle();
            return;
        }
        dropTask("Knocked unconscious");
        StopPathing();
        PlayAnim("unconscious", lastDirection);
        StartCoroutine(regainConsciousness(seconds));
    }

    IEnumerator regainConsciousness(int seconds)
    {
        yield return new WaitForSeconds(seconds);
        // Acts only if still unconscious, so an earlier wake or death makes this a no-op; with
        // overlapping knockouts the first timer to end wakes the meeple.
        if (!dead && unconscious)
        {
            unconscious = false;
            PlayAnim("wake", lastDirection);
            yield return new WaitForSeconds(0.5f);
            idle();
        }
    }
    #endregion

    #region jobs
    bool canAssignJob(job j)
    {
        // Free for this meeple when nobody is assigned, it isn't suspended and this meeple hasn't
        // failed to find a path there; noPathID holds meepIDs, so it relies on them staying
        // stable.
        return j.assigned == 0 && !j.suspended && !j.noPathID.Contains(meepID);
    }

    // Regular work leaves out a janitor's waste-bin dumps and the meeple's own treatment
    bool canAssignRegularJob(job j)
    {
        return canAssignJob(j) && !(role == 5 && j.newCell == 52) && j.patient != this;
    }

    void assignJob(jobID id)
    {
        // Invalid ids are ignored; raising assigned makes canAssignJob turn others away, and then
        // the cell is refreshed and performTask starts.
        if (!isValidID(id))
        {
            return;
        }
        currentJob = id;
        jobs[id.role][id.pos][id.index].assigned++;
        playerBuilder.self.updateJobCell(id.pos.x, id.pos.y, id.pos.z);
        StartCoroutine(performTask());
    }

    public static void addJob(job j)
    {
        // Each cell maps to a list, and a jobID index is a position in it; appending leaves
        // existing indices valid.
        if (!jobs[j.role].ContainsKey(j.pos))
        {
            jobs[j.role].Add(j.pos, new List<job>());
        }
        jobs[j.role][j.pos].Add(j);
    }

    public static List<job> getJobs(int role)
    {
        // A new list of one role's jobs in dictionary order; editing it leaves the registry
        // unchanged, but the job objects are shared.
        List<job> all = new List<job>();
        foreach (List<job> here in jobs[role].Values)
        {
            all.AddRange(here);
        }
        return all;
    }

    public static List<job> getJobs(cord pos, int role)
    {
        // A copy, or an empty list when the cell has none; never null.
        return jobs[role].ContainsKey(pos) ? new List<job>(jobs[role][pos]) : new List<job>();
    }

    public static List<job> getJobs(cord pos)
    {
        List<job> all = new List<job>();
        for (int r = 0; r < jobs.Length; r++)
        {
            all.AddRange(getJobs(pos, r));
        }
        return all;
    }

    public static job getJob(jobID id)
    {
        // No checks: an unknown cell or index throws, so call isValidID first.
        return jobs[id.role][id.pos][id.index];
    }

    public static job getFirstJob(cord pos, int role)
    {
        // null when the cell has no job of that role.
        return jobs[role].ContainsKey(pos) && jobs[role][pos].Count > 0 ? jobs[role][pos][0] : null;
    }

    // role -1: a job of any role
    public static bool isJobHere(cord pos, int role = -1)
    {
        for (int r = 0; r < jobs.Length; r++)
        {
            if ((role == -1 || role == r) && getFirstJob(pos, r) != null)
            {
                return true;
            }
        }
        return false;
    }

    public static bool isValidID(jobID id)
    {
        // The && chain stops at the first failed check, so the dictionary and list lookups never
        // throw.
        return id != null && id.role >= 0 && id.role < jobs.Length && jobs[id.role].ContainsKey(id.pos) && id.index >= 0 && id.index < jobs[id.role][id.pos].Count;
    }

    // Removes the job; the meeple doing it is freed and the others at the same cell keep pointing at their own job
    public static void cancelTask(jobID id)
    {
        if (!isValidID(id))
        {
            return;
        }
        cord pos = id.pos;
        int role = id.role;
        int index = id.index;
        // RemoveAt moves every later index at the cell down by one. Meeples holding those ids are
        // shifted to match, and one holding the same index is cleared. Example: removing index 1
        // of three turns a holder of index 2 into 1.
        jobs[role][pos].RemoveAt(index);
        // An emptied cell is deleted, so ContainsKey means at least one job is there.
        if (jobs[role][pos].Count == 0)
        {
            jobs[role].Remove(pos);
        }
        for (int i = 0; i < meeps.Count; i++)
        {
            jobID mj = meeps[i].currentJob;
            if (mj != null && mj != id && mj.role == role && cord.same(mj.pos, pos))
            {
                if (mj.index == index)
                {
                    meeps[i].currentJob = null;
                }
                else if (mj.index > index)
                {
                    mj.index--;
                }
            }
        }
    }

    public static void cancelTask(cord pos, int role, int index)
    {
        cancelTask(new jobID(pos, role, index));
    }

    // role -1: every role's jobs at the cell
    public static void cancelTasks(cord pos, int role = -1)
    {
        for (int r = 0; r < jobs.Length; r++)
        {
            while ((role == -1 || role == r) && getFirstJob(pos, r) != null)
            {
                // Always removes the last entry, so no other index at the cell shifts while it
                // empties.
                cancelTask(new jobID(pos, r, jobs[r][pos].Count - 1));
            }
        }
    }

    // delay 0 stays suspended until the job's cell is updated with unsuspend
    public static void suspendTask(jobID id, float delay)
    {
        if (!isValidID(id))
        {
            return;
        }
        job j = getJob(id);
        j.suspended = true;
        playerBuilder.self.updateJobCell(id.pos.x, id.pos.y, id.pos.z);
        if (delay > 0)
        {
            // The timer runs on playerBuilder.self, not on a meeple.
            playerBuilder.self.StartCoroutine(unsuspendTask(j, delay));
        }
    }

    static IEnumerator unsuspendTask(job j, float delay)
    {
        // Keeps the job object rather than its jobID, so shifted indices don't matter; if the job
        // was cancelled meanwhile, only that detached object's flag changes and its cell is
        // refreshed.
        yield return new WaitForSeconds(delay);
        j.suspended = false;
        playerBuilder.self.updateJobCell(j.pos.x, j.pos.y, j.pos.z);
    }
    #endregion

    #region crew
    public static void reIndexMeeps()
    {
        for (int i = 0; i < meeps.Count; i++)
        {
            // Sets each meepID back to its position in meeps.
            meeps[i].meepID = i;
        }
    }

    // Within range and no wall on the straight line between the two cells
    public static bool inFiringRange(cord from, cord to, int range)
    {
        if (cord.distance(from, to) > range)
        {
            return false;
        }
        cord here = new cord(from);
        // Steps along x while the x gap is at least the y gap, else along y, and fails at the
        // first wall between two cells; z only counts toward distance. Example: (0,0) to (2,1)
        // passes (1,0), (2,0), (2,1).
        while (here.x != to.x || here.y != to.y)
        {
            cord next = Mathf.Abs(to.x - here.x) >= Mathf.Abs(to.y - here.y) ? new cord(here, to.x > here.x ? 1 : -1, 0, 0) : new cord(here, 0, to.y > here.y ? 1 : -1, 0);
            if (pathfinding.checkCellWalled(here, next))
            {
                return false;
            }
            here = next;
        }
        return true;
    }

    public static bool NeedOfficer()
    {
        for (int i = 0; i < meeps.Count; i++)
        {
            if (meeps[i].role == 7)
            {
                return false;
            }
        }
        // True when there is a crew but no role-7 meeple; an empty crew needs none.
        return meeps.Count > 0;
    }

    // Opens the crew list so that an Officer can be chosen
    public static void OfficerReq()
    {
        builderUI.self.meepMenuList.SetActive(true);
        builderUI.self.refreshListOfMeeple();
    }

    // The best Officer's leadership lends the whole crew a bonus level per 5 levels
    public static int GetEducationBonus()
    {
        int best = 0;
        for (int i = 0; i < meeps.Count; i++)
        {
            // Only role-7 meeples count; integer division makes level 14 give 2 and any level
            // below 5 give 0.
            if (meeps[i].role == 7 && meeps[i].jobLevels[7] > best)
            {
                best = meeps[i].jobLevels[7];
            }
        }
        return best / 5;
    }
    #endregion
}
