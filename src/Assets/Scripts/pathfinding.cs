/*
 * Finds routes between cells of a three-dimensional grid, reading cell contents from
 * playerBuilder's arrays indexed [z, x, y] and classifying them through builderUI's tile and
 * furniture sets. The two getPath overloads grow many candidate paths together, one cell per path
 * per pass, and all paths share one list of claimed cells; the search returns the first path that
 * touches a target. getDualLightPath and getLightPath instead walk greedy lines that try the step
 * pointing most toward the goal first and never backtrack. Every search decides whether a step is
 * legal through the check predicates at the end of the class. Indoors these are the walk, wall,
 * bulkhead-clearance and climb tests, and outdoors the fly test. Each search signals failure with
 * an empty array.
 */
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Every member is static and reads level state through static fields of playerBuilder and
/// builderUI at the moment of the call, so a search reflects the level as it stands then; no search
/// state is kept between calls.
/// </summary>
public class pathfinding : MonoBehaviour
{
    public static float walkSpeed = 24; // steps a walker takes to cross one cell (meeple.idleWalk, pathToLocation)

    /// <summary>
    /// Searches from start until a path reaches any cell in end. It returns that path from the
    /// first step after start through the reached target, or an empty array if every path dead-ends
    /// first. Each pass of the while loop extends every live path by one cell, so a target reached
    /// in an earlier pass is fewer steps away than one reached later. indoors selects the walk,
    /// wall, clearance and climb tests; otherwise only checkCellFlyable applies. The method is
    /// async but never awaits, so the whole search runs on the caller's thread before the task is
    /// returned.
    /// </summary>
    public static async System.Threading.Tasks.Task<cord[]> getPath(cord start, cord[] end, bool indoors, bool isJobPath = false, int clearance = 0)
    {
        // pathfinding is done in a depth first process. Each path checks to see if the targets have been reached. If not
        // each path branches in every direction that can be travelled on (preventing paths from backing up).
        // Each time a path branches it evaluates its current heading to evaluate last best choice. By doing It this way we
        // guarantee that the simplest possible path is found FIRST which mean the later paths with nore varibility can be 
        // terminated early when they reach the first length of the initial path.



        List<cord> allCords = new List<cord>();//tracks all cords holds in previously to stop paths looking over old ground
        List<bool> pathCompleted = new List<bool>();// tracks if a path has already made it as far as it can go.
        List<cord> foundPath = new List<cord>(); // found path containing all the tiles for the complete path
        List<List<cord>> paths = new List<List<cord>>(); // holder list for all the different paths to hold in
        bool reachedTarget = false;// this becomes true if one of the paths reaches the required target
        // Each of the six seed lists holds one neighbour of start: sf is x+1, sp is y+1, to is
        // y-1, xp is x-1, xo is z+1 and sq is z-1. A seed list becomes a whole path when its cell
        // passes the checks, so this order also fixes the order in which paths are stored, and
        // therefore which path is extended first in every pass.
        List<cord> sf = new List<cord>();
        List<cord> sp = new List<cord>();
        List<cord> to = new List<cord>();
        List<cord> xp = new List<cord>();
        List<cord> xo = new List<cord>();
        List<cord> sq = new List<cord>();

        // layers; depth and width

        sf.Add(new cord(start.x + 1, start.y, start.z));
        sp.Add(new cord(start.x, start.y + 1, start.z));
        to.Add(new cord(start.x, start.y - 1, start.z));
        xp.Add(new cord(start.x - 1, start.y, start.z));
        xo.Add(new cord(start.x, start.y, start.z + 1));
        sq.Add(new cord(start.x, start.y, start.z - 1));

        bool locationOne;
        bool locationTwo;
        bool locationThree;
        bool locationFour;

        // Outdoors a flat neighbour only has to be flyable. Indoors checkCellWalkable is given
        // start as the source cell, so the neighbour is also rejected when a wall or a bulkhead
        // that does not fit the clearance stands between start and the neighbour.
        if (!indoors)
        {
            locationOne = checkCellFlyable(sf[0]);
            locationTwo = checkCellFlyable(sp[0]);
            locationThree = checkCellFlyable(to[0]);
            locationFour = checkCellFlyable(xp[0]);
        }
        else
        {
            locationOne = checkCellWalkable(start, sf[0], clearance);
            locationTwo = checkCellWalkable(start, sp[0], clearance);
            locationThree = checkCellWalkable(start, to[0], clearance);
            locationFour = checkCellWalkable(start, xp[0], clearance);
        }

        // The vertical seeds are first tested for climbing, which across levels needs climbable
        // items on both cells. Outdoors these two results are replaced just below by fly tests, so
        // climbing plays no part outdoors.
        bool locationFive = checkCellClimable(start, xo[0]);
        bool locationSix = checkCellClimable(start, sq[0]);

        // override for job paths that have start and end in the same cell but different levels. Start = tile work happens on, end space infront of workstation (whats climable)
        bool locationSeven = false;
        // checkCellClimable(start, start) compares a cell with itself, so only the item on start
        // has to be climbable. When the test passes, either vertical neighbour can be accepted as
        // a target in the adjacent check below, even if that neighbour failed its own climb test;
        // the override adds no seed.
        if (isJobPath)
        {
            locationSeven = checkCellClimable(start, start);
        }

        if (!indoors)
        {
            locationFive = checkCellFlyable(xo[0]);
            locationSix = checkCellFlyable(sq[0]);
        }

        // Each accepted seed is added to paths and to pathCompleted at the same time, so index i
        // means the same path in both lists. The seed is also added to allCords, so no later
        // branch can claim that cell again.
        if (locationOne)
        {
            paths.Add(sf);
            pathCompleted.Add(false);
            allCords.Add(sf[0]);
        }
        if (locationTwo)
        {
            paths.Add(sp);
            pathCompleted.Add(false);
            allCords.Add(sp[0]);
        }
        if (locationThree)
        {
            paths.Add(to);
            pathCompleted.Add(false);
            allCords.Add(to[0]);
        }
        if (locationFour)
        {
            paths.Add(xp);
            pathCompleted.Add(false);
            allCords.Add(xp[0]);
        }
        if (locationFive)
        {
            paths.Add(xo);
            pathCompleted.Add(false);
            allCords.Add(xo[0]);
        }
        if (locationSix)
        {
            paths.Add(sq);
            pathCompleted.Add(false);
            allCords.Add(sq[0]);
        }
        // start is claimed before any branching, which stops every path from stepping back onto
        // its starting cell.
        allCords.Add(start);

        // deepCheck keeps the main loop running. It is cleared either when the adjacent check
        // below finds a target or when no path is left to extend.
        bool deepCheck = true;

        // first check single deep - this is to speed up single tile paths to help faster engagement with jobs and furn
        for (int l = 0; l < end.Length; l++)
        {
            // An adjacent target is taken directly. A flat neighbour only has to be free of a wall
            // between it and start, and the locationOne to locationFour walk results are not
            // consulted, so a target cell that is not walkable itself can still be reached. break
            // leaves the loop over end, and with deepCheck false the main loop is skipped.
            if (end[l].x == sf[0].x)
            {
                if (end[l].y == sf[0].y)
                {
                    if (end[l].z == sf[0].z)
                    {
                        if (checkCellWalled(start, sf[0]) == false)
                        {
                            foundPath = new List<cord>(sf);
                            reachedTarget = true;
                            deepCheck = false;
                            break;
                        }
                    }
                }
            }
            if (end[l].x == sp[0].x)
            {
                if (end[l].y == sp[0].y)
                {
                    if (end[l].z == sp[0].z)
                    {
                        if (checkCellWalled(start, sp[0]) == false)
                        {
                            foundPath = new List<cord>(sp);
                            reachedTarget = true;
                            deepCheck = false;
                            break;
                        }
                    }
                }
            }
            if (end[l].x == to[0].x)
            {
                if (end[l].y == to[0].y)
                {
                    if (end[l].z == to[0].z)
                    {
                        if (checkCellWalled(start, to[0]) == false)
                        {
                            foundPath = new List<cord>(to);
                            reachedTarget = true;
                            deepCheck = false;
                            break;
                        }
                    }
                }
            }
            if (end[l].x == xp[0].x)
            {
                if (end[l].y == xp[0].y)
                {
                    if (end[l].z == xp[0].z)
                    {
                        if (checkCellWalled(start, xp[0]) == false)
                        {
                            foundPath = new List<cord>(xp);
                            reachedTarget = true;
                            deepCheck = false;
                            break;
                        }
                    }
                }
            }
            // A vertical target needs the climb or fly result for that neighbour, or the job
            // override; checkCellWalled is not called for vertical targets.
            if (locationFive || locationSeven)
            {
                if (end[l].x == xo[0].x)
                {
                    if (end[l].y == xo[0].y)
                    {
                        if (end[l].z == xo[0].z)
                        {
                            foundPath = new List<cord>(xo);
                            reachedTarget = true;
                            deepCheck = false;
                            break;
                        }
                    }
                }
            }
            if (locationSix || locationSeven)
            {
                if (end[l].x == sq[0].x)
                {
                    if (end[l].y == sq[0].y)
                    {
                        if (end[l].z == sq[0].z)
                        {
                            foundPath = new List<cord>(sq);
                            reachedTarget = true;
                            deepCheck = false;
                            break;
                        }
                    }
                }
            }
        }

        // these are listed by position not direction where x is x etc..
        while (deepCheck)
        {
            // Worked example: with three paths at the start of a pass, i runs from 0 to 2 even
            // when path 1 appends branches at indexes 3 and 4. Those branches first move in the
            // next pass, which keeps all live paths the same length.
            int pathCount = paths.Count;
            for (int i = 0; i < pathCount; i++) // paths is looped, this allows new paths to be added on top. path is indexed at the point in time the layer is first looped, so that new layers are not processed the same round. 
            {
                // Dead-end paths stay in the list instead of being removed, because removing one
                // would shift the indexes that pathCompleted shares with paths.
                if (pathCompleted[i] == false)
                {
                    // The tip is the last cell of the path. Its six neighbours follow the same
                    // axis naming as the seeds.
                    cord cord = paths[i][paths[i].Count - 1];
                    cord sfcord = new cord(cord.x + 1, cord.y, cord.z);
                    cord spcord = new cord(cord.x, cord.y + 1, cord.z);
                    cord tocord = new cord(cord.x, cord.y - 1, cord.z);
                    cord xpcord = new cord(cord.x - 1, cord.y, cord.z);
                    cord xocord = new cord(cord.x, cord.y, cord.z + 1);
                    cord sqcord = new cord(cord.x, cord.y, cord.z - 1);

                    // Targets are tested before walkability and before the claimed-cell filter, so
                    // a flat target only has to be wall-free from the tip, even if another path
                    // already claimed it. On a match the path is extended and copied into
                    // foundPath. break only leaves the loop over end; because deepCheck is now
                    // false, the main loop stops after this pass.
                    for (int k = 0; k < end.Length; k++)
                    {
                        if (end[k].x == sfcord.x)
                        {
                            if (end[k].y == sfcord.y)
                            {
                                if (end[k].z == sfcord.z)
                                {
                                    if (checkCellWalled(cord, sfcord) == false)
                                    {
                                        paths[i].Add(sfcord);
                                        foundPath = new List<cord>(paths[i]);
                                        reachedTarget = true;
                                        deepCheck = false;
                                        break;
                                    }
                                }
                            }
                        }
                        if (end[k].x == spcord.x)
                        {
                            if (end[k].y == spcord.y)
                            {
                                if (end[k].z == spcord.z)
                                {
                                    if (checkCellWalled(cord, spcord) == false)
                                    {
                                        paths[i].Add(spcord);
                                        foundPath = new List<cord>(paths[i]);
                                        reachedTarget = true;
                                        deepCheck = false;
                                        break;
                                    }
                                }
                            }
                        }
                        if (end[k].x == tocord.x)
                        {
                            if (end[k].y == tocord.y)
                            {
                                if (end[k].z == tocord.z)
                                {
                                    if (checkCellWalled(cord, tocord) == false)
                                    {
                                        paths[i].Add(tocord);
                                        foundPath = new List<cord>(paths[i]);
                                        reachedTarget = true;
                                        deepCheck = false;
                                        break;
                                    }
                                }
                            }
                        }
                        if (end[k].x == xpcord.x)
                        {
                            if (end[k].y == xpcord.y)
                            {
                                if (end[k].z == xpcord.z)
                                {
                                    if (checkCellWalled(cord, xpcord) == false)
                                    {
                                        paths[i].Add(xpcord);
                                        foundPath = new List<cord>(paths[i]);
                                        reachedTarget = true;
                                        deepCheck = false;
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    // check all four neighbour tiles & two verticals - to see if viable new paths(inside if statement)
                    bool checkLayerOne;
                    bool checkLayerTwo;
                    bool checkLayerThree;
                    bool checkLayerFour;

                    bool checkLayerFive = false; // vertical above
                    bool checkLayerSix = false; // below
                    bool checkLayerSeven = false; // job path override

                    // Indoors the flat moves use checkCellWalkable with the tip as the source
                    // cell, which tests the cell, the bulkhead clearance and walls, and the
                    // vertical moves use checkCellClimable. Outdoors all six moves use
                    // checkCellFlyable, so expansion there ignores walls and bulkheads.
                    if (indoors)
                    {
                        checkLayerOne = checkCellWalkable(cord, sfcord, clearance); //right
                        checkLayerTwo = checkCellWalkable(cord, spcord, clearance);
                        checkLayerThree = checkCellWalkable(cord, tocord, clearance);
                        checkLayerFour = checkCellWalkable(cord, xpcord, clearance);
                        checkLayerFive = checkCellClimable(cord, xocord);
                        checkLayerSix = checkCellClimable(cord, sqcord);
                    }
                    else
                    {
                        checkLayerOne = checkCellFlyable(sfcord);
                        checkLayerTwo = checkCellFlyable(spcord);
                        checkLayerThree = checkCellFlyable(tocord);
                        checkLayerFour = checkCellFlyable(xpcord);
                        checkLayerFive = checkCellFlyable(xocord);
                        checkLayerSix = checkCellFlyable(sqcord);
                    }

                    // override for jobs vert path where start = end. tile work happens as tool is on what its climing/accessing
                    if (isJobPath)
                    {
                        // This is the same self-comparison as at the seeds. Only the tip's item
                        // has to be climbable, and a pass lets a vertical neighbour match a target
                        // even when that neighbour failed its own test. The override never adds a
                        // branch.
                        checkLayerSeven = checkCellClimable(cord, cord);
                    }

                    // last minute layer 5 and 6 crosscheck (does the tile connect with the level below)
                    if (checkLayerFive || checkLayerSeven)
                    {
                        // Unlike a flat match, a vertical target match has no wall check. A match
                        // appends the neighbour to paths[i] and copies the path into foundPath;
                        // break leaves only this loop over end.
                        for (int l = 0; l < end.Length; l++)
                        {
                            if (end[l].x == xocord.x)
                            {
                                if (end[l].y == xocord.y)
                                {
                                    if (end[l].z == xocord.z)
                                    {
                                        paths[i].Add(xocord);
                                        foundPath = new List<cord>(paths[i]);
                                        reachedTarget = true;
                                        deepCheck = false;
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    if (checkLayerSix || checkLayerSeven)
                    {
                        for (int l = 0; l < end.Length; l++)
                        {
                            if (end[l].x == sqcord.x)
                            {
                                if (end[l].y == sqcord.y)
                                {
                                    if (end[l].z == sqcord.z)
                                    {
                                        paths[i].Add(sqcord);
                                        foundPath = new List<cord>(paths[i]);
                                        reachedTarget = true;
                                        deepCheck = false;
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    // crosscheck that the new cords dont exist already

                    for (int l = 0; l < allCords.Count; l++)
                    {
                        // Drops every neighbour that any path has already claimed. Because
                        // allCords is shared by all paths, each cell belongs to the first path
                        // that reaches it, so paths neither cross nor double back. The scan is
                        // linear in the number of claimed cells and runs for each path tip in each
                        // pass.
                        if (allCords[l].x == sfcord.x)
                        {
                            if (allCords[l].y == sfcord.y)
                            {
                                if (allCords[l].z == sfcord.z)
                                {
                                    checkLayerOne = false;
                                }
                            }
                        }
                        if (allCords[l].x == spcord.x)
                        {
                            if (allCords[l].y == spcord.y)
                            {
                                if (allCords[l].z == spcord.z)
                                {
                                    checkLayerTwo = false;
                                }
                            }
                        }
                        if (allCords[l].x == tocord.x)
                        {
                            if (allCords[l].y == tocord.y)
                            {
                                if (allCords[l].z == tocord.z)
                                {
                                    checkLayerThree = false;
                                }
                            }
                        }
                        if (allCords[l].x == xpcord.x)
                        {
                            if (allCords[l].y == xpcord.y)
                            {
                                if (allCords[l].z == xpcord.z)
                                {
                                    checkLayerFour = false;
                                }
                            }
                        }
                        if (allCords[l].x == xocord.x)
                        {
                            if (allCords[l].y == xocord.y)
                            {
                                if (allCords[l].z == xocord.z)
                                {
                                    checkLayerFive = false;
                                }
                            }
                        }
                        if (allCords[l].x == sqcord.x)
                        {
                            if (allCords[l].y == sqcord.y)
                            {
                                if (allCords[l].z == sqcord.z)
                                {
                                    checkLayerSix = false;
                                }
                            }
                        }
                    }

                    // here we filter of viable new paths from the existing 6 options

                    // the use of InexExsit indexes the newly added paths to a new holder path list, so that the for loop does not add new paths on top of the new cords currently being worked on.

                    List<cord> newPath = new List<cord>(paths[i]);
                    // newPath is copied before the tip is extended, so every branch below starts
                    // from the path as it was before this step. Worked example: a path [A, B] with
                    // viable sf and to neighbours becomes [A, B, sf] in place, and a new path [A,
                    // B, to] is appended.
                    bool InexExist = false;

                    // The first viable neighbour, in the order sf, sp, to, xp, xo, sq, extends
                    // paths[i] itself. InexExist records that this has happened, so each later
                    // viable neighbour becomes a separate branch instead.
                    if (checkLayerOne)
                    {
                        paths[i].Add(sfcord);
                        InexExist = true;
                        allCords.Add(sfcord);
                    }
                    if (checkLayerTwo)
                    {
                        if (InexExist) // if the holder is already indexed - it will add the remainder of a new path to a new holder
                        {
                            // A branch is a separate list, so later growth of paths[i] does not
                            // change it. It is appended past pathCount with its own pathCompleted
                            // entry, so it first moves in the next pass.
                            List<cord> helper0 = new List<cord>(newPath);
                            helper0.Add(spcord);
                            paths.Add(helper0);
                            pathCompleted.Add(false);
                        }
                        else
                        {
                            paths[i].Add(spcord); // if this is the first available path we add it to the non indexed path 
                            InexExist = true;
                        }
                        // The neighbour is claimed as soon as it is taken, so paths later in the
                        // same pass find it in allCords and cannot take it as well.
                        allCords.Add(spcord);
                    }
                    if (checkLayerThree)
                    {
                        if (InexExist)
                        {
                            List<cord> helper0 = new List<cord>(newPath);
                            helper0.Add(tocord);
                            paths.Add(helper0);
                            pathCompleted.Add(false);
                        }
                        else
                        {
                            paths[i].Add(tocord);
                            InexExist = true;
                        }
                        allCords.Add(tocord);
                    }
                    if (checkLayerFour)
                    {
                        if (InexExist)
                        {
                            List<cord> helper0 = new List<cord>(newPath);
                            helper0.Add(xpcord);
                            paths.Add(helper0);
                            pathCompleted.Add(false);
                        }
                        else
                        {
                            paths[i].Add(xpcord);
                            InexExist = true;
                        }
                        allCords.Add(xpcord);
                    }
                    if (checkLayerFive)
                    {
                        if (InexExist)
                        {
                            List<cord> helper0 = new List<cord>(newPath);
                            helper0.Add(xocord);
                            paths.Add(helper0);
                            pathCompleted.Add(false);
                        }
                        else
                        {
                            paths[i].Add(xocord);
                            InexExist = true;
                        }
                        allCords.Add(xocord);
                    }
                    if (checkLayerSix)
                    {
                        if (InexExist)
                        {
                            List<cord> helper0 = new List<cord>(newPath);
                            helper0.Add(sqcord);
                            paths.Add(helper0);
                            pathCompleted.Add(false);
                        }
                        else
                        {
                            paths[i].Add(sqcord);
                            InexExist = true;
                        }
                        allCords.Add(sqcord);
                    }
                    if (InexExist == false)
                    {
                        pathCompleted[i] = true;// if there are no available paths to add - the path is a dead end and wont be looped through again.
                    }
                }

            }

            // we check to see if there are any incomplete paths left
            if (pathCompleted.Contains(false) == false)
            {
                // Ends the search when every path is a dead end. This also covers an empty paths
                // list, where Contains(false) is false on the first pass. When a target was
                // reached, deepCheck is already false.
                deepCheck = false;
            }

            
        }

        // return the final output if its found - this should be done on with await as its a serious calculation in many cases

        cord[] OUTPUT = new cord[foundPath.Count];
        // foundPath is only filled when a target is reached, so otherwise OUTPUT has length zero.
        // Worked example: start (0,0,0), a single target (2,0,0) and open floor. The sf seed
        // (1,0,0) is not the target; in the first pass its sf neighbour (2,0,0) matches, and the
        // result is [(1,0,0), (2,0,0)], two steps with start left out.
        if (reachedTarget)
        {
            for (int i = 0; i < OUTPUT.Length; i++)
            {
                OUTPUT[i] = foundPath[i];
            }
        }
        return OUTPUT;
    }


    /// <summary>
    /// Single-target form of the search above, with the same seeds, claims and branching. It
    /// differs in how a match ends the search: the adjacent checks are chained through deepCheck,
    /// and in the main loop each match breaks straight out of the loop over paths, so the first
    /// path in list order that touches the target is returned. Like the other overload, it never
    /// awaits.
    /// </summary>
    public static async System.Threading.Tasks.Task<cord[]> getPath(cord start, cord end, bool indoors, bool isJobPath = false, int clearance = 0)
    {
        // pathfinding is done in a depth first process. Each path checks to see if the targets have been reached. If not
        // each path branches in every direction that can be travelled on (preventing paths from backing up).
        // Each time a path branches it evaluates its current heading to evaluate last best choice. By doing It this way we
        // guarantee that the simplest possible path is found FIRST which mean the later paths with nore varibility can be 
        // terminated early when they reach the first length of the initial path.

        

        List<cord> allCords = new List<cord>();//tracks all cords holds in previously to stop paths looking over old ground
        List<bool> pathCompleted = new List<bool>();// tracks if a path has already made it as far as it can go.
        List<cord> foundPath = new List<cord>(); // found path containing all the tiles for the complete path
        List<List<cord>> paths = new List<List<cord>>(); // holder list for all the different paths to hold in
        bool reachedTarget = false;// this becomes true if one of the paths reaches the required target
        List<cord> sf = new List<cord>();
        List<cord> sp = new List<cord>();
        List<cord> to = new List<cord>();
        List<cord> xp = new List<cord>();
        List<cord> xo = new List<cord>();
        List<cord> sq = new List<cord>();

        // layers; depth and width

        sf.Add(new cord(start.x + 1, start.y, start.z));
        sp.Add(new cord(start.x, start.y + 1, start.z));
        to.Add(new cord(start.x, start.y - 1, start.z));
        xp.Add(new cord(start.x - 1, start.y, start.z));
        xo.Add(new cord(start.x, start.y, start.z + 1));
        sq.Add(new cord(start.x, start.y, start.z - 1));

        bool locationOne;
        bool locationTwo;
        bool locationThree;
        bool locationFour;

        if (!indoors)
        {
            locationOne = checkCellFlyable(sf[0]);
            locationTwo = checkCellFlyable(sp[0]);
            locationThree = checkCellFlyable(to[0]);
            locationFour = checkCellFlyable(xp[0]);
        }
        else
        {
            locationOne = checkCellWalkable(start, sf[0], clearance);
            locationTwo = checkCellWalkable(start, sp[0], clearance);
            locationThree = checkCellWalkable(start, to[0], clearance);
            locationFour = checkCellWalkable(start, xp[0], clearance);
        }

        bool locationFive = checkCellClimable(start, xo[0]);
        bool locationSix = checkCellClimable(start, sq[0]);

        // override for job paths that have start and end in the same cell but different levels. Start = tile work happens on, end space infront of workstation (whats climable)
        bool locationSeven = false;
        if (isJobPath)
        {
            locationSeven = checkCellClimable(start, start);
        }

        if (!indoors)
        {
            locationFive = checkCellFlyable(xo[0]);
            locationSix = checkCellFlyable(sq[0]);
        }

        if (locationOne)
        {
            paths.Add(sf);
            pathCompleted.Add(false);
            allCords.Add(sf[0]);
        }
        if (locationTwo)
        {
            paths.Add(sp);
            pathCompleted.Add(false);
            allCords.Add(sp[0]);
        }
        if (locationThree)
        {
            paths.Add(to);
            pathCompleted.Add(false);
            allCords.Add(to[0]);
        }
        if (locationFour)
        {
            paths.Add(xp);
            pathCompleted.Add(false);
            allCords.Add(xp[0]);
        }
        if (locationFive)
        {
            paths.Add(xo);
            pathCompleted.Add(false);
            allCords.Add(xo[0]);
        }
        if (locationSix)
        {
            paths.Add(sq);
            pathCompleted.Add(false);
            allCords.Add(sq[0]);
        }
        allCords.Add(start);

        bool deepCheck = true;

        // first check single deep - this is to speed up single tile paths to help faster engagement with jobs and furn
        if (end.x == sf[0].x)
        {
            if (end.y == sf[0].y)
            {
                if (end.z == sf[0].z)
                {
                    if (checkCellWalled(start, sf[0]) == false)
                    {
                        foundPath = new List<cord>(sf);
                        reachedTarget = true;
                        deepCheck = false;

                    }
                }
            }
        }
        // Only one seed can equal a single target, so the deepCheck guards here just skip the
        // remaining comparisons once a match has been made.
        if (end.x == sp[0].x && deepCheck == true)
        {
            if (end.y == sp[0].y)
            {
                if (end.z == sp[0].z)
                {
                    if (checkCellWalled(start, sp[0]) == false)
                    {
                        foundPath = new List<cord>(sp);
                        reachedTarget = true;
                        deepCheck = false;
                    }
                }
            }
        }
        if (end.x == to[0].x && deepCheck == true)
        {
            if (end.y == to[0].y)
            {
                if (end.z == to[0].z)
                {
                    if (checkCellWalled(start, to[0]) == false)
                    {
                        foundPath = new List<cord>(to);
                        reachedTarget = true;
                        deepCheck = false;
                    }
                }
            }
        }
        if (end.x == xp[0].x && deepCheck == true)
        {
            if (end.y == xp[0].y)
            {
                if (end.z == xp[0].z)
                {
                    if (checkCellWalled(start, xp[0]) == false)
                    {
                        foundPath = new List<cord>(xp);
                        reachedTarget = true;
                        deepCheck = false;
                    }
                }
            }
        }
        // A vertical seed matches with only its climb or fly result, or the job override, and
        // without a wall check.
        if ((locationFive || locationSeven) && deepCheck == true)
        {
            if (end.x == xo[0].x)
            {
                if (end.y == xo[0].y)
                {
                    if (end.z == xo[0].z)
                    {
                        foundPath = new List<cord>(xo);
                        reachedTarget = true;
                        deepCheck = false;
                    }
                }
            }
        }
        if ((locationSix || locationSeven) && deepCheck == true)
        {
            if (end.x == sq[0].x)
            {
                if (end.y == sq[0].y)
                {
                    if (end.z == sq[0].z)
                    {
                        foundPath = new List<cord>(sq);
                        reachedTarget = true;
                        deepCheck = false;
                    }
                }
            }
        }

        // these are listed by position not direction where x is x etc..
        while (deepCheck)
        {
            int pathCount = paths.Count;
            for (int i = 0; i < pathCount; i++) // paths is looped, this allows new paths to be added on top. path is indexed at the point in time the layer is first looped, so that new layers are not processed the same round. 
            {
                if (pathCompleted[i] == false)
                {
                    cord cord = paths[i][paths[i].Count - 1];
                    cord sfcord = new cord(cord.x + 1, cord.y, cord.z);
                    cord spcord = new cord(cord.x, cord.y + 1, cord.z);
                    cord tocord = new cord(cord.x, cord.y - 1, cord.z);
                    cord xpcord = new cord(cord.x - 1, cord.y, cord.z);
                    cord xocord = new cord(cord.x, cord.y, cord.z + 1);
                    cord sqcord = new cord(cord.x, cord.y, cord.z - 1);

                    // check if a cord is the end destination 1) sideward left
                    if (end.x == sfcord.x && end.y == sfcord.y && end.z == sfcord.z)
                    {
                        // A flat match only needs a wall-free step from the tip. This break leaves
                        // the loop over paths at once, so paths later in the list are not extended
                        // in this pass, and the while loop then ends because deepCheck is false.
                        if (checkCellWalled(cord, sfcord) == false)
                        {
                            paths[i].Add(sfcord);
                            foundPath = new List<cord>(paths[i]);
                            reachedTarget = true;
                            deepCheck = false;
                            break;
                        }
                    }
                    // check if a cord is the end destination 2) sideward right
                    if (end.x == spcord.x && end.y == spcord.y && end.z == spcord.z)
                    {
                        if (checkCellWalled(cord, spcord) == false)
                        {
                            paths[i].Add(spcord);
                            foundPath = new List<cord>(paths[i]);
                            reachedTarget = true;
                            deepCheck = false;
                            break;
                        }
                    }
                    // check if a cord is the end destination 3) sideward down
                    if (end.x == tocord.x && end.y == tocord.y && end.z == tocord.z)
                    {
                        if (checkCellWalled(cord, tocord) == false)
                        {
                            paths[i].Add(tocord);
                            foundPath = new List<cord>(paths[i]);
                            reachedTarget = true;
                            deepCheck = false;
                            break;
                        }
                    }
                    // check if a cord is the end destination 4) sideward up
                    if (end.x == xpcord.x && end.y == xpcord.y && end.z == xpcord.z)
                    {
                        if (checkCellWalled(cord, xpcord) == false)
                        {
                            paths[i].Add(xpcord);
                            foundPath = new List<cord>(paths[i]);
                            reachedTarget = true;
                            deepCheck = false;
                            break;
                        }
                    }

                    // check all four neighbour tiles & two verticals - to see if viable new paths(inside if statement)
                    bool checkLayerOne;
                    bool checkLayerTwo;
                    bool checkLayerThree;
                    bool checkLayerFour;

                    bool checkLayerFive = false; // vertical above
                    bool checkLayerSix = false; // below
                    bool checkLayerSeven = false; // job path override

                    if (indoors)
                    {
                        checkLayerOne = checkCellWalkable(cord, sfcord, clearance); //right
                        checkLayerTwo = checkCellWalkable(cord, spcord, clearance);
                        checkLayerThree = checkCellWalkable(cord, tocord, clearance);
                        checkLayerFour = checkCellWalkable(cord, xpcord, clearance);
                        checkLayerFive = checkCellClimable(cord, xocord);
                        checkLayerSix = checkCellClimable(cord, sqcord);
                    }
                    else
                    {
                        checkLayerOne = checkCellFlyable(sfcord);
                        checkLayerTwo = checkCellFlyable(spcord);
                        checkLayerThree = checkCellFlyable(tocord);
                        checkLayerFour = checkCellFlyable(xpcord);
                        checkLayerFive = checkCellFlyable(xocord);
                        checkLayerSix = checkCellFlyable(sqcord);
                    }

                    // override for jobs vert path where start = end. tile work happens as tool is on what its climing/accessing
                    if (isJobPath)
                    {
                        checkLayerSeven = checkCellClimable(cord, cord);
                    }

                    // last minute layer 5 and 6 crosscheck (does the tile connect with the level below)
                    if (checkLayerFive || checkLayerSeven)
                    {
                        // check if a cord is the end destination 5) up
                        if (end.x == xocord.x && end.y == xocord.y && end.z == xocord.z)
                        {
                            // A vertical match needs the climb or fly result or the job override,
                            // has no wall check, and ends the pass in the same way as a flat
                            // match.
                            paths[i].Add(xocord);
                            foundPath = new List<cord>(paths[i]);
                            reachedTarget = true;
                            deepCheck = false;
                            break;
                        }
                    }
                    if (checkLayerSix || checkLayerSeven)
                    {
                        // check if a cord is the end destination 6) down
                        if (end.x == sqcord.x && end.y == sqcord.y && end.z == sqcord.z)
                        {
                            paths[i].Add(sqcord);
                            foundPath = new List<cord>(paths[i]);
                            reachedTarget = true;
                            deepCheck = false;
                            break;
                        }
                    }


                    // crosscheck that the new cords dont exist already
                    int locations = allCords.Count;
                    // The bound is read once. allCords does not change inside this loop, so it
                    // stays equal to allCords.Count throughout.
                    for (int l = 0; l < locations; l++)
                    {
                        if (allCords[l].x == sfcord.x)
                        {
                            if (allCords[l].y == sfcord.y)
                            {
                                if (allCords[l].z == sfcord.z)
                                {
                                    checkLayerOne = false;
                                }
                            }
                        }
                        if (allCords[l].x == spcord.x)
                        {
                            if (allCords[l].y == spcord.y)
                            {
                                if (allCords[l].z == spcord.z)
                                {
                                    checkLayerTwo = false;
                                }
                            }
                        }
                        if (allCords[l].x == tocord.x)
                        {
                            if (allCords[l].y == tocord.y)
                            {
                                if (allCords[l].z == tocord.z)
                                {
                                    checkLayerThree = false;
                                }
                            }
                        }
                        if (allCords[l].x == xpcord.x)
                        {
                            if (allCords[l].y == xpcord.y)
                            {
                                if (allCords[l].z == xpcord.z)
                                {
                                    checkLayerFour = false;
                                }
                            }
                        }
                        if (allCords[l].x == xocord.x)
                        {
                            if (allCords[l].y == xocord.y)
                            {
                                if (allCords[l].z == xocord.z)
                                {
                                    checkLayerFive = false;
                                }
                            }
                        }
                        if (allCords[l].x == sqcord.x)
                        {
                            if (allCords[l].y == sqcord.y)
                            {
                                if (allCords[l].z == sqcord.z)
                                {
                                    checkLayerSix = false;
                                }
                            }
                        }
                    }

                    // here we filter of viable new paths from the existing 6 options

                    // the use of InexExsit indexes the newly added paths to a new holder path list, so that the for loop does not add new paths on top of the new cords currently being worked on.

                    List<cord> newPath = new List<cord>(paths[i]);
                    bool InexExist = false;

                    if (checkLayerOne)
                    {
                        paths[i].Add(sfcord);
                        InexExist = true;
                        allCords.Add(sfcord);
                    }
                    if (checkLayerTwo)
                    {
                        if (InexExist) // if the holder is already indexed - it will add the remainder of a new path to a new holder
                        {
                            List<cord> helper0 = new List<cord>(newPath);
                            helper0.Add(spcord);
                            paths.Add(helper0);
                            pathCompleted.Add(false);
                        }
                        else
                        {
                            paths[i].Add(spcord); // if this is the first available path we add it to the non indexed path 
                            InexExist = true;
                        }
                        allCords.Add(spcord);
                    }
                    if (checkLayerThree)
                    {
                        if (InexExist)
                        {
                            List<cord> helper0 = new List<cord>(newPath);
                            helper0.Add(tocord);
                            paths.Add(helper0);
                            pathCompleted.Add(false);
                        }
                        else
                        {
                            paths[i].Add(tocord);
                            InexExist = true;
                        }
                        allCords.Add(tocord);
                    }
                    if (checkLayerFour)
                    {
                        if (InexExist)
                        {
                            List<cord> helper0 = new List<cord>(newPath);
                            helper0.Add(xpcord);
                            paths.Add(helper0);
                            pathCompleted.Add(false);
                        }
                        else
                        {
                            paths[i].Add(xpcord);
                            InexExist = true;
                        }
                        allCords.Add(xpcord);
                    }
                    if (checkLayerFive)
                    {
                        if (InexExist)
                        {
                            List<cord> helper0 = new List<cord>(newPath);
                            helper0.Add(xocord);
                            paths.Add(helper0);
                            pathCompleted.Add(false);
                        }
                        else
                        {
                            paths[i].Add(xocord);
                            InexExist = true;
                        }
                        allCords.Add(xocord);
                    }
                    if (checkLayerSix)
                    {
                        if (InexExist)
                        {
                            List<cord> helper0 = new List<cord>(newPath);
                            helper0.Add(sqcord);
                            paths.Add(helper0);
                            pathCompleted.Add(false);
                        }
                        else
                        {
                            paths[i].Add(sqcord);
                            InexExist = true;
                        }
                        allCords.Add(sqcord);
                    }
                    if (InexExist == false)
                    {
                        pathCompleted[i] = true;// if there are no available paths to add - the path is a dead end and wont be looped through again.
                    }
                }
            }

            // we check to see if there are any incomplete paths left
            if (pathCompleted.Contains(false) == false)
            {
                deepCheck = false;
            }
        }

        // return the final output if its found - this should be done on with await as its a serious calculation in many cases
        cord[] OUTPUT = new cord[foundPath.Count];
        // OUTPUT is empty unless reachedTarget was set, because foundPath is only filled on a
        // match.
        if (reachedTarget)
        {
            for (int i = 0; i < OUTPUT.Length; i++)
            {
                OUTPUT[i] = foundPath[i];
            }
        }
        return OUTPUT;
    }

    /// <summary>
    /// Greedy search from both ends. pathA grows from start and pathB from end, taking turns one
    /// cell at a time, and each side steps toward the other side's current tip. The route is
    /// returned through mergeDualPath when the two tips are adjacent and pass the joining test, or
    /// when a new cell lands on the other side's path. There is no backtracking: a side with no
    /// fresh legal step ends the search with an empty array. The method never awaits, so it runs on
    /// the caller's thread.
    /// </summary>
    public static async System.Threading.Tasks.Task<cord[]> getDualLightPath(cord start, cord end, bool indoors, int clearance = 0)

    {
        // start side
        List<cord> pathA = new List<cord> { start };
        // end side
        List<cord> pathB = new List<cord> { end };

        bool activeIndex = true; // switches between two modes to prevent one path having an unfair advantage and grabbing the best cords.
        // doubleSidePath starts false, so the else branch runs first and pathB takes the first
        // step. The flag is flipped at the bottom of every iteration that does not return.
        bool doubleSidePath = false;

        // activeIndex is never cleared, so the loop ends only through one of the returns inside
        // it.
        while (activeIndex)
        {
            if (doubleSidePath)
            {
                // In this branch pathA advances: its tip is the active tail, and pathB's tip is
                // the head it steps toward.
                cord head = pathB[pathB.Count - 1];
                cord activeTail = pathA[pathA.Count - 1];

                // If head is among the cells that GetAdjacentCords gives for the active tail, the
                // two sides may join without another step.
                cord[] headPossible = playerBuilder.self.GetAdjacentCords(activeTail, true);
                for (int i = 0; i < headPossible.Length; i++)
                {
                    if (cord.same(headPossible[i], head))
                    {
                        // Indoors, on the same level the join must pass the full walk test from
                        // the tail, which covers the cell, clearance and walls. Across levels only
                        // the head cell itself gets the single-cell walk test.
                        if (indoors)
                        {
                            // indoor checks called based on whether the two tiles are level or not (walk vs climb)
                            if (headPossible[i].z == activeTail.z)
                            {
                                if (checkCellWalkable(activeTail, head, clearance))
                                {
                                    cord[] OUTPUTSAMELEVEL = mergeDualPath(pathA, pathB);
                                    return OUTPUTSAMELEVEL;
                                }
                            }
                            else
                            {
                                if (checkCellWalkable(headPossible[i], clearance))
                                {
                                    cord[] OUTPUTDIFFLEVEL = mergeDualPath(pathA, pathB);
                                    return OUTPUTDIFFLEVEL;
                                }
                            }
                            // A failed indoor join stops the scan of adjacent cells and falls
                            // through to an ordinary step.
                            break;
                        }
                        else
                        {
                            // Outdoors adjacency alone joins the two sides; no fly or wall test is
                            // made on the joining step.
                            cord[] OUTPUTOUTDOORS = mergeDualPath(pathA, pathB);
                            return OUTPUTOUTDOORS;
                        }
                    }
                }

                // create new active cord
                cord[] NewActiveTailSet = new cord[6];
                // rise, run and wide are the absolute distances from the tail to head along x, y
                // and z, and the Extension values keep the sign of each. A distance of zero keeps
                // the sign +1. Worked example: head minus tail = (5, -2, 0) gives rise 5, run 2
                // and wide 0, with steps +1, -1 and +1.
                int rise = head.x - activeTail.x;
                int xExtension = 1;
                if (rise < 0)
                {
                    rise *= -1;
                    xExtension = -1;
                }
                int run = head.y - activeTail.y;
                int yExtension = 1;
                if (run < 0)
                {
                    run *= -1;
                    yExtension = -1;
                }
                int wide = head.z - activeTail.z;
                int zExtension = 1;
                if (wide < 0)
                {
                    wide *= -1;
                    zExtension = -1;
                }

                // In every branch, slots 0 to 2 step with the Extension signs and slots 3 to 5
                // step against them, so moving away from head is only tried when no step toward it
                // is legal. The order of the three distances picks the branch, and with it which
                // axis is tried first. Ties go to the earlier branch. For (5, 2, 0) the first
                // branch gives +x, -y, +z, -z, +y, -x.
                if (rise >= run && rise >= wide && run >= wide)
                {
                    NewActiveTailSet[0] = new cord(activeTail, xExtension, 0, 0);
                    NewActiveTailSet[1] = new cord(activeTail, 0, yExtension, 0);
                    NewActiveTailSet[2] = new cord(activeTail, 0, 0, zExtension);
                    NewActiveTailSet[3] = new cord(activeTail, 0, 0, zExtension * -1);
                    NewActiveTailSet[4] = new cord(activeTail, 0, yExtension * -1, 0);
                    NewActiveTailSet[5] = new cord(activeTail, xExtension * -1, 0, 0);
                }
                else if (rise >= run && rise >= wide && wide >= run)
                {
                    NewActiveTailSet[0] = new cord(activeTail, xExtension, 0, 0);
                    NewActiveTailSet[1] = new cord(activeTail, 0, 0, zExtension);
                    NewActiveTailSet[2] = new cord(activeTail, 0, yExtension, 0);
                    NewActiveTailSet[3] = new cord(activeTail, 0, yExtension * -1, 0);
                    NewActiveTailSet[4] = new cord(activeTail, 0, 0, zExtension * -1);
                    NewActiveTailSet[5] = new cord(activeTail, xExtension * -1, 0, 0);
                }
                else if (run >= rise && run >= wide && rise >= wide)
                {
                    NewActiveTailSet[0] = new cord(activeTail, 0, yExtension, 0);
                    NewActiveTailSet[1] = new cord(activeTail, xExtension, 0, 0);
                    NewActiveTailSet[2] = new cord(activeTail, 0, 0, zExtension);
                    NewActiveTailSet[3] = new cord(activeTail, 0, 0, zExtension * -1);
                    NewActiveTailSet[4] = new cord(activeTail, xExtension * -1, 0, 0);
                    NewActiveTailSet[5] = new cord(activeTail, 0, yExtension * -1, 0);
                }
                else if (run >= rise && run >= wide && wide >= rise)
                {
                    NewActiveTailSet[0] = new cord(activeTail, 0, 0, zExtension);
                    NewActiveTailSet[1] = new cord(activeTail, xExtension, 0, 0);
                    NewActiveTailSet[2] = new cord(activeTail, 0, yExtension, 0);
                    NewActiveTailSet[3] = new cord(activeTail, xExtension * -1, 0, 0);
                    NewActiveTailSet[4] = new cord(activeTail, 0, 0, zExtension * -1);
                    NewActiveTailSet[5] = new cord(activeTail, 0, yExtension * -1, 0);
                }
                else if (wide >= rise && wide >= run && run >= rise)
                {
                    NewActiveTailSet[0] = new cord(activeTail, 0, 0, zExtension);
                    NewActiveTailSet[1] = new cord(activeTail, 0, yExtension, 0);
                    NewActiveTailSet[2] = new cord(activeTail, xExtension, 0, 0);
                    NewActiveTailSet[3] = new cord(activeTail, xExtension * -1, 0, 0);
                    NewActiveTailSet[4] = new cord(activeTail, 0, yExtension * -1, 0);
                    NewActiveTailSet[5] = new cord(activeTail, 0, 0, zExtension * -1);
                }
                else if (wide >= rise && wide >= run && rise >= run)
                {
                    NewActiveTailSet[0] = new cord(activeTail, 0, 0, zExtension);
                    NewActiveTailSet[1] = new cord(activeTail, xExtension, 0, 0);
                    NewActiveTailSet[2] = new cord(activeTail, 0, yExtension, 0);
                    NewActiveTailSet[3] = new cord(activeTail, 0, yExtension * -1, 0);
                    NewActiveTailSet[4] = new cord(activeTail, xExtension * -1, 0, 0);
                    NewActiveTailSet[5] = new cord(activeTail, 0, 0, zExtension * -1);
                }
                else
                {
                    Debug.LogError("   -   Error getting light path, superpositioned axis   -   ");
                }

                // cross check potential cords by filtering for cell walkable first
                int stepDone = -1;

                // Candidates are tried in slot order, and the first legal one is taken. Indoors a
                // same-level step gets the full walk test from the tail, and a level change gets
                // only the single-cell walk test on the candidate; outdoors the fly test is used.
                for (int i = 0; i < NewActiveTailSet.Length; i++)
                {
                    bool checkTrue = false;
                    if (indoors)
                    {
                        if (activeTail.z == NewActiveTailSet[i].z)
                        {
                            checkTrue = checkCellWalkable(activeTail, NewActiveTailSet[i], clearance);
                        }
                        else
                        {
                            checkTrue = checkCellWalkable(NewActiveTailSet[i], clearance);
                        }
                    }
                    else
                    {
                        checkTrue = checkCellFlyable(NewActiveTailSet[i]);
                    }
                    if (checkTrue)
                    {
                        // A cell already on this side's own path is skipped, so a side cannot loop
                        // back on itself. Cells on the other side's path are allowed, and landing
                        // on one is how the two sides meet.
                        for (int j = 0; j < pathA.Count; j++)
                        {
                            if (cord.same(NewActiveTailSet[i], pathA[j]))
                            {
                                checkTrue = false;
                                break;
                            }
                        }
                        if (checkTrue)
                        {
                            stepDone = i;
                            break;
                        }
                    }
                }

                // No candidate passed, so this side is boxed in by blocked or already used cells.
                // The whole search gives up with an empty array rather than a partial route.
                if (stepDone == -1)
                {
                    Debug.Log("no new cord - kill path - trapped - length tried = " + pathA.Count.ToString());
                    cord[] temphold = new cord[] { };
                    return temphold;
                }
                else
                {
                    // The length cap is tested before the step is added, so a side can hold 1001
                    // cells before the search gives up.
                    if (pathA.Count > 1000)
                    {
                        Debug.Log("path exceeding 1000 tiles - uneccessarily long - kill path");
                        cord[] temphold = new cord[] { };
                        return temphold;
                    }
                    else
                    {
                        // lastly check that the cord is not on the other path
                        pathA.Add(NewActiveTailSet[stepDone]);
                        // If the new tip already lies on pathB, the route joins there. pathB is
                        // cut to the cells before that index, which keeps the end side, and then
                        // merged. Worked example: pathA = [S, a1, a2] and pathB = [E, b1, a2, b3],
                        // with a2 at index 2, give helper = [E, b1] and the result [a1, a2, b1,
                        // E].
                        if (pathB.Contains(pathA[pathA.Count - 1]))
                        {
                            int indexOnOtherPath = pathB.IndexOf(pathA[pathA.Count - 1]);
                            List<cord> helper = new List<cord>();
                            for (int i = 0; i < indexOnOtherPath; i++)
                            {
                                helper.Add(pathB[i]);
                            }
                            cord[] OUTPUT = mergeDualPath(pathA, helper);
                            return OUTPUT;
                        }
                    }
                }
            }
            else if (doubleSidePath == false)
            {
                // This branch advances pathB toward pathA's tip and repeats the steps above with
                // the sides swapped. It differs in two ways: a level change is tested with
                // checkCellClimable from the tail, and failures are also passed to runTimeLog.
                cord head = pathA[pathA.Count - 1]; // active tail becomes head and gets a new hyperspace called tail
                cord activeTail = pathB[pathB.Count - 1];

                cord[] headPossible = playerBuilder.self.GetAdjacentCords(activeTail, true);
                for (int i = 0; i < headPossible.Length; i++)
                {
                    if (cord.same(headPossible[i], head))
                    {
                        if (indoors)
                        {
                            // indoor checks called based on whether the two tiles are level or not (walk vs climb)
                            if (headPossible[i].z == activeTail.z)
                            {
                                if (checkCellWalkable(activeTail, head, clearance))
                                {
                                    cord[] OUTPUTSAMELEVEL = mergeDualPath(pathA, pathB);
                                    return OUTPUTSAMELEVEL;
                                }
                            }
                            else
                            {
                                if (checkCellWalkable(headPossible[i], clearance))
                                {
                                    cord[] OUTPUTDIFFLEVEL = mergeDualPath(pathA, pathB);
                                    return OUTPUTDIFFLEVEL;
                                }
                            }
                            break;
                        }
                        else
                        {
                            cord[] OUTPUTOUTDOORS = mergeDualPath(pathA, pathB);
                            return OUTPUTOUTDOORS;
                        }
                    }
                }

                // create new active cord
                cord[] NewActiveTailSet = new cord[6];
                int rise = head.x - activeTail.x;
                int xExtension = 1;
                if (rise < 0)
                {
                    rise *= -1;
                    xExtension = -1;
                }
                int run = head.y - activeTail.y;
                int yExtension = 1;
                if (run < 0)
                {
                    run *= -1;
                    yExtension = -1;
                }
                int wide = head.z - activeTail.z;
                int zExtension = 1;
                if (wide < 0)
                {
                    wide *= -1;
                    zExtension = -1;
                }

                if (rise >= run && rise >= wide && run >= wide)
                {
                    NewActiveTailSet[0] = new cord(activeTail, xExtension, 0, 0);
                    NewActiveTailSet[1] = new cord(activeTail, 0, yExtension, 0);
                    NewActiveTailSet[2] = new cord(activeTail, 0, 0, zExtension);
                    NewActiveTailSet[3] = new cord(activeTail, 0, 0, zExtension * -1);
                    NewActiveTailSet[4] = new cord(activeTail, 0, yExtension * -1, 0);
                    NewActiveTailSet[5] = new cord(activeTail, xExtension * -1, 0, 0);
                }
                else if (rise >= run && rise >= wide && wide >= run)
                {
                    NewActiveTailSet[0] = new cord(activeTail, xExtension, 0, 0);
                    NewActiveTailSet[1] = new cord(activeTail, 0, 0, zExtension);
                    NewActiveTailSet[2] = new cord(activeTail, 0, yExtension, 0);
                    NewActiveTailSet[3] = new cord(activeTail, 0, yExtension * -1, 0);
                    NewActiveTailSet[4] = new cord(activeTail, 0, 0, zExtension * -1);
                    NewActiveTailSet[5] = new cord(activeTail, xExtension * -1, 0, 0);
                }
                else if (run >= rise && run >= wide && rise >= wide)
                {
                    NewActiveTailSet[0] = new cord(activeTail, 0, yExtension, 0);
                    NewActiveTailSet[1] = new cord(activeTail, xExtension, 0, 0);
                    NewActiveTailSet[2] = new cord(activeTail, 0, 0, zExtension);
                    NewActiveTailSet[3] = new cord(activeTail, 0, 0, zExtension * -1);
                    NewActiveTailSet[4] = new cord(activeTail, xExtension * -1, 0, 0);
                    NewActiveTailSet[5] = new cord(activeTail, 0, yExtension * -1, 0);
                }
                else if (run >= rise && run >= wide && wide >= rise)
                {
                    NewActiveTailSet[0] = new cord(activeTail, 0, 0, zExtension);
                    NewActiveTailSet[1] = new cord(activeTail, xExtension, 0, 0);
                    NewActiveTailSet[2] = new cord(activeTail, 0, yExtension, 0);
                    NewActiveTailSet[3] = new cord(activeTail, xExtension * -1, 0, 0);
                    NewActiveTailSet[4] = new cord(activeTail, 0, 0, zExtension * -1);
                    NewActiveTailSet[5] = new cord(activeTail, 0, yExtension * -1, 0);
                }
                else if (wide >= rise && wide >= run && run >= rise)
                {
                    NewActiveTailSet[0] = new cord(activeTail, 0, 0, zExtension);
                    NewActiveTailSet[1] = new cord(activeTail, 0, yExtension, 0);
                    NewActiveTailSet[2] = new cord(activeTail, xExtension, 0, 0);
                    NewActiveTailSet[3] = new cord(activeTail, xExtension * -1, 0, 0);
                    NewActiveTailSet[4] = new cord(activeTail, 0, yExtension * -1, 0);
                    NewActiveTailSet[5] = new cord(activeTail, 0, 0, zExtension * -1);
                }
                else if (wide >= rise && wide >= run && rise >= run)
                {
                    NewActiveTailSet[0] = new cord(activeTail, 0, 0, zExtension);
                    NewActiveTailSet[1] = new cord(activeTail, xExtension, 0, 0);
                    NewActiveTailSet[2] = new cord(activeTail, 0, yExtension, 0);
                    NewActiveTailSet[3] = new cord(activeTail, 0, yExtension * -1, 0);
                    NewActiveTailSet[4] = new cord(activeTail, xExtension * -1, 0, 0);
                    NewActiveTailSet[5] = new cord(activeTail, 0, 0, zExtension * -1);
                }
                else
                {
                    Debug.LogError("   -   Error getting light path, superpositioned axis   -   ");
                }

                // cross check potential cords by filtering for cell walkable first
                int stepDone = -1;

                for (int i = 0; i < NewActiveTailSet.Length; i++)
                {
                    bool checkTrue = false;
                    if (indoors)
                    {
                        if (activeTail.z == NewActiveTailSet[i].z)
                        {
                            checkTrue = checkCellWalkable(activeTail, NewActiveTailSet[i], clearance);
                        }
                        else
                        {
                            // Unlike the pathA side, a change of level here needs climbable items
                            // on both cells rather than a walkable candidate cell.
                            checkTrue = checkCellClimable(activeTail, NewActiveTailSet[i]);
                        }
                    }
                    else
                    {
                        checkTrue = checkCellFlyable(NewActiveTailSet[i]);
                    }
                    if (checkTrue)
                    {
                        for (int j = 0; j < pathB.Count; j++)
                        {
                            if (cord.same(NewActiveTailSet[i], pathB[j]))
                            {
                                checkTrue = false;
                                break;
                            }
                        }
                        if (checkTrue)
                        {
                            stepDone = i;
                            break;
                        }
                    }
                }

                if (stepDone == -1)
                {
                    Debug.Log("no new cord - kill path - trapped - length tried = " + pathB.Count.ToString());
                    // The same text is passed to runTimeLog.self.log as well as to the Unity
                    // console.
                    runTimeLog.self.log("no new cord - kill path - trapped - length tried = " + pathB.Count.ToString());
                    cord[] temphold = new cord[] { };
                    return temphold;
                }
                else
                {
                    if (pathB.Count > 1000)
                    {
                        Debug.Log("path exceeding 1000 tiles - uneccessarily long - kill path");
                        runTimeLog.self.log("path exceeding 1000 tiles - uneccessarily long - kill path");
                        cord[] temphold = new cord[] { };
                        return temphold;
                    }
                    else
                    {
                        // lastly check that the cord is not on the other path
                        pathB.Add(NewActiveTailSet[stepDone]);
                        // A meeting on pathA is joined from the other side. pathA is cut to the
                        // cells before the meeting index and passed first, so mergeDualPath drops
                        // start and appends pathB reversed, from the meeting cell back to end.
                        if (pathA.Contains(pathB[pathB.Count - 1]))
                        {
                            int indexOnOtherPath = pathA.IndexOf(pathB[pathB.Count - 1]);
                            List<cord> helper = new List<cord>();
                            for (int i = 0; i < indexOnOtherPath; i++)
                            {
                                helper.Add(pathA[i]);
                            }
                            cord[] OUTPUT = mergeDualPath(helper, pathB);
                            return OUTPUT;
                        }
                    }
                }
            }
            // Because the sides alternate and each iteration adds exactly one cell, pathB is never
            // shorter than pathA and never more than one cell longer.
            doubleSidePath = !doubleSidePath;
        }
        cord[] nothing = new cord[] { };
        return nothing; // if no path is found
    }

    /// <summary>
    /// Joins a start-side list and an end-side list into one route, in walk order. Worked example:
    /// path1 = [S, a1, a2] and path2 = [E, b1] give [a1, a2, b1, E].
    /// </summary>
    static cord[] mergeDualPath(List<cord> path1, List<cord> path2)
    {
        // since paths are merged we delete path1[0] which is the beginning of both paths (start/end targets).
        List<cord> hold = new List<cord>();
        for (int i = 1; i < path1.Count; i++)
        {
            hold.Add(path1[i]);
        }
        // path2 is copied backwards, so it runs from the cell next to the join down to path2[0].
        // path2[0] is kept, so the route finishes on the end side's first cell.
        for (int i = path2.Count - 1; i >= 0; i--)
        {
            hold.Add(path2[i]);
        }
        cord[] OUTPUT = hold.ToArray();
        return OUTPUT;
    }

    /// <summary>
    /// Greedy single-line search from start toward end. Each iteration takes the first legal cell
    /// not yet in hold, in the same preference order as getDualLightPath, and the search never
    /// backtracks. It returns the walked cells without start, or an empty array when trapped or
    /// past the length cap. It never awaits, so it runs on the caller's thread.
    /// </summary>
    public static async System.Threading.Tasks.Task<cord[]> getLightPath(cord start, cord end, bool indoors, int clearance = 0)
    {

        List<cord> hold = new List<cord>();

        bool reachedEnd = false;
        bool contLoop = true;

        while (contLoop)
        {
            cord latest;
            // From the second iteration on, the loop stops as soon as the last cell is one step
            // from end along any axis, and end is not added. No legality test is made on that
            // final step.
            if (hold.Count > 0)
            {
                latest = new cord(hold[hold.Count - 1].x, hold[hold.Count - 1].y, hold[hold.Count - 1].z);

                if (cord.same(end, new cord(hold[hold.Count - 1], 1, 0, 0)))
                {
                    reachedEnd = true; contLoop = false; break;
                }
                if (cord.same(end, new cord(hold[hold.Count - 1], 0, 1, 0)))
                {
                    reachedEnd = true; contLoop = false; break;
                }
                if (cord.same(end, new cord(hold[hold.Count - 1], 0, 0, 1)))
                {
                    reachedEnd = true; contLoop = false; break;
                }
                if (cord.same(end, new cord(hold[hold.Count - 1], 0, 0, -1)))
                {
                    reachedEnd = true; contLoop = false; break;
                }
                if (cord.same(end, new cord(hold[hold.Count - 1], 0, -1, 0)))
                {
                    reachedEnd = true; contLoop = false; break;
                }
                if (cord.same(end, new cord(hold[hold.Count - 1], -1, 0, 0)))
                {
                    reachedEnd = true; contLoop = false; break;
                }
            }
            else
            {
                // First iteration: distances are measured from start, which is never added to hold
                // and is not checked for adjacency to end.
                latest = new cord(start.x, start.y, start.z);
            }

            cord[] NextStep = new cord[6];

            // Signed distances to end, as in getDualLightPath. Worked example: end minus latest =
            // (0, 3, -4) gives run 3 and wide 4, which selects the wide-largest branch with run
            // next; its first candidates are z-1, then y+1, then x+1.
            int rise = end.x - latest.x;
            int xExtension = 1;
            if (rise < 0)
            {
                rise *= -1;
                xExtension = -1;
            }
            int run = end.y - latest.y;
            int yExtension = 1;
            if (run < 0)
            {
                run *= -1;
                yExtension = -1;
            }
            int wide = end.z - latest.z;
            int zExtension = 1;
            if (wide < 0)
            {
                wide *= -1;
                zExtension = -1;
            }

            if (rise >= run && rise >= wide && run >= wide)
            {
                NextStep[0] = new cord(latest, xExtension, 0, 0);
                NextStep[1] = new cord(latest, 0, yExtension, 0);
                NextStep[2] = new cord(latest, 0, 0, zExtension);
                NextStep[3] = new cord(latest, 0, 0, zExtension * -1);
                NextStep[4] = new cord(latest, 0, yExtension * -1, 0);
                NextStep[5] = new cord(latest, xExtension * -1, 0, 0);
            }
            else if (rise >= run && rise >= wide && wide >= run)
            {
                NextStep[0] = new cord(latest, xExtension, 0, 0);
                NextStep[1] = new cord(latest, 0, 0, zExtension);
                NextStep[2] = new cord(latest, 0, yExtension, 0);
                NextStep[3] = new cord(latest, 0, yExtension * -1, 0);
                NextStep[4] = new cord(latest, 0, 0, zExtension * -1);
                NextStep[5] = new cord(latest, xExtension * -1, 0, 0);
            }
            else if (run >= rise && run >= wide && rise >= wide)
            {
                NextStep[0] = new cord(latest, 0, yExtension, 0);
                NextStep[1] = new cord(latest, xExtension, 0, 0);
                NextStep[2] = new cord(latest, 0, 0, zExtension);
                NextStep[3] = new cord(latest, 0, 0, zExtension * -1);
                NextStep[4] = new cord(latest, xExtension * -1, 0, 0);
                NextStep[5] = new cord(latest, 0, yExtension * -1, 0);
            }
            else if (run >= rise && run >= wide && wide >= rise)
            {
                NextStep[0] = new cord(latest, 0, 0, zExtension);
                NextStep[1] = new cord(latest, xExtension, 0, 0);
                NextStep[2] = new cord(latest, 0, yExtension, 0);
                NextStep[3] = new cord(latest, xExtension * -1, 0, 0);
                NextStep[4] = new cord(latest, 0, 0, zExtension * -1);
                NextStep[5] = new cord(latest, 0, yExtension * -1, 0);
            }
            else if (wide >= rise && wide >= run && run >= rise)
            {
                NextStep[0] = new cord(latest, 0, 0, zExtension);
                NextStep[1] = new cord(latest, 0, yExtension, 0);
                NextStep[2] = new cord(latest, xExtension, 0, 0);
                NextStep[3] = new cord(latest, xExtension * -1, 0, 0);
                NextStep[4] = new cord(latest, 0, yExtension * -1, 0);
                NextStep[5] = new cord(latest, 0, 0, zExtension * -1);
            }
            else if (wide >= rise && wide >= run && rise >= run)
            {
                NextStep[0] = new cord(latest, 0, 0, zExtension);
                NextStep[1] = new cord(latest, xExtension, 0, 0);
                NextStep[2] = new cord(latest, 0, yExtension, 0);
                NextStep[3] = new cord(latest, 0, yExtension * -1, 0);
                NextStep[4] = new cord(latest, xExtension * -1, 0, 0);
                NextStep[5] = new cord(latest, 0, 0, zExtension * -1);
            }
            else
            {
                Debug.LogError("   -   Error getting light path, superpositioned axis   -   ");
            }

            // cross check potential cords by filtering for cell walkable first
            int stepDone = -1;

            // A same-level step gets the full walk test from latest, and a level change gets only
            // the single-cell walk test on the candidate. A legal candidate already in hold is
            // skipped.
            for (int i = 0; i < NextStep.Length; i++)
            {
                bool checkTrue = false;
                if (indoors)
                {
                    if (latest.z == NextStep[i].z)
                    {
                        checkTrue = checkCellWalkable(latest, NextStep[i], clearance);
                    }
                    else
                    {
                        checkTrue = checkCellWalkable(NextStep[i], clearance);
                    }
                }
                else
                {
                    checkTrue = checkCellFlyable(NextStep[i]);
                }
                if (checkTrue)
                {
                    for (int j = 0; j < hold.Count; j++)
                    {
                        if (cord.same(NextStep[i], hold[j]))
                        {
                            checkTrue = false;
                            break;
                        }
                    }
                    if (checkTrue)
                    {
                        stepDone = i;
                        break;
                    }
                }
            }

            // No fresh legal candidate: the greedy walk has boxed itself in and returns an empty
            // array rather than a partial route.
            if (stepDone == -1)
            {
                Debug.Log("no new cord - kill path - trapped - length tried = " + hold.Count.ToString());
                cord[] temphold = new cord[] { };
                return temphold;
            }
            else
            {
                // The cap is checked before adding, so hold can reach 1501 cells before the walk
                // is abandoned.
                if (hold.Count > 1500)
                {
                    Debug.Log("path exceeding 1500 tiles - uneccessarily long - kill path");
                    cord[] temphold = new cord[] { };
                    return temphold;
                }
                else
                {
                    hold.Add(NextStep[stepDone]);
                    // A step can only land on end in the first iteration, because every later
                    // iteration stops one cell short at the adjacency test; in that case end is
                    // the only cell in the result.
                    if (cord.same(hold[hold.Count - 1], end)) { reachedEnd = true; }
                }
                if (reachedEnd) { contLoop = false; break; }
            }
        }
        // hold is copied into the result in walk order, first step first.
        cord[] OUTPUTCORDS = new cord[] { };
        if (reachedEnd)
        {
            OUTPUTCORDS = new cord[hold.Count];
            for (int i = 0; i < OUTPUTCORDS.Length; i++)
            {
                OUTPUTCORDS[i] = hold[i];
            }
        }
        return OUTPUTCORDS;
    }

    /// <summary>
    /// Routes to several targets by calling getDualLightPath once per target, in order, and keeps
    /// the shortest non-empty result. Worked example: route lengths 0, 7 and 4 leave OUTPUT empty
    /// after the first target, take the 7-cell route because OUTPUT is still empty, and then
    /// replace it with the 4-cell one. An empty end array returns an empty route.
    /// </summary>
    public static async System.Threading.Tasks.Task<cord[]> getLightPath(cord start, cord[] end, bool indoors, int clearance = 0)
    {
        cord[] OUTPUT = new cord[] { };
        for (int i = 0; i < end.Length; i++)
        {
            cord[] hold = await getDualLightPath(start, end[i], indoors, clearance);
            // While OUTPUT is empty, any result is taken, even an empty one. After that only a
            // shorter non-empty route replaces it, so of two routes of equal length the earlier
            // target's is kept.
            if (OUTPUT.Length == 0 || (hold.Length > 0 && hold.Length < OUTPUT.Length))
            {
                OUTPUT = new cord[hold.Length];
                for (int j = 0; j < hold.Length; j++)
                {
                    OUTPUT[j] = hold[j];
                }
            }
        }
        return OUTPUT;
    }

    /// <summary>
    /// Single-cell walk test: the cell must lie inside the grid, and both its tile id and its item
    /// id must be in builderUI's walkable sets. A cell outside the grid returns false without
    /// indexing the arrays.
    /// </summary>
    public static bool checkCellWalkable(cord cell)
    {
        bool okToMove = false;
        // The grids are indexed [z, x, y], so dimension 1 bounds x, dimension 2 bounds y and
        // dimension 0 bounds z.
        if (cell.x >= 0 && cell.x < playerBuilder.cellID.GetLength(1) && cell.y >= 0 && cell.y < playerBuilder.cellID.GetLength(2) && cell.z >= 0 && cell.z < playerBuilder.cellID.GetLength(0))
        {
            if (builderUI.walkableTiles.Contains(playerBuilder.cellID[cell.z, cell.x, cell.y]) && builderUI.walkableFurniture.Contains(playerBuilder.itemID[cell.z, cell.x, cell.y]))
            {
                okToMove = true;
            }
        }
        return okToMove;
    }

    /// <summary>
    /// Full walk test for one step: there must pass the single-cell walk test, the step must fit
    /// through any bulkhead at this clearance, and no wall may stand between the two cells. Each
    /// test runs only if the previous one passed.
    /// </summary>
    public static bool checkCellWalkable(cord here, cord there, int clearance) // checks if there is a wall between the two cells
    {
        // The bounds-checked cell test comes first because checkCellClearance reads itemID at
        // there without a bounds check of its own.
        bool ok = checkCellWalkable(there, clearance);
        if (ok)
        {
            ok = checkCellClearance(here, there, clearance);
        }
        if (ok)
        {
            ok = checkCellWalled(here, there) == false;
        }
        return ok;
    }

    /// <summary>
    /// Looks up whether a wall blocks the step, using the direction value cord.direction gives for
    /// here to there. A wall is stored in LwallID or RwallID at one cell, so two of the cases read
    /// the entry one cell lower on x or y than here. Any id above zero counts as a wall.
    /// </summary>
    public static bool checkCellWalled(cord here, cord there) // checks if there is a wall between the two cells
    {
        bool cantMove = false;

        switch (cord.direction(here, there))
        {
            case 0:
                return playerBuilder.LwallID[here.z, here.x - 1, here.y] > 0;

            case 1:
                return playerBuilder.RwallID[here.z, here.x, here.y] > 0;

            case 2:
                return playerBuilder.LwallID[here.z, here.x, here.y] > 0;

            case 3:
                return playerBuilder.RwallID[here.z, here.x, here.y - 1] > 0;

        }
        // Direction values other than 0 to 3 are never walled here, so those steps pass.
        return cantMove;
    }

    /// <summary>
    /// Decides whether air can pass from here to there. A wall, or a tile at there that is not
    /// interior, blocks it; after that, bulkhead furniture on either cell is checked for facing the
    /// step.
    /// </summary>
    public static bool checkCellAirFlow(cord here, cord there) // checks if there is a wall between the two cells
    {
        bool cantMoveWall = checkCellWalled(here, there);
        if (cantMoveWall == true)
        {
            return false;
        }
        // there is indexed without a bounds check, so callers must pass a cell inside the grid.
        if(!builderUI.interiorTiles.Contains(playerBuilder.cellID[there.z, there.x, there.y]))
        {
            return false;
        }
        int direction = cord.direction(here, there);
        int bulkheadOrientationHere;
        int bulkheadOrientationThere;
        // A bulkhead's orientation is its itemRotation value; -1 marks a cell with no bulkhead
        // furniture.
        if (builderUI.bulkheadFurniture.Contains(playerBuilder.itemID[here.z, here.x, here.y]))
        {
            bulkheadOrientationHere = playerBuilder.itemRotation[here.z, here.x, here.y];
        }
        else
        {
            bulkheadOrientationHere = -1;
        }
        if (builderUI.bulkheadFurniture.Contains(playerBuilder.itemID[there.z, there.x, there.y]))
        {
            bulkheadOrientationThere = playerBuilder.itemRotation[there.z, there.x, there.y];
        }
        else
        {
            bulkheadOrientationThere = -1;
        }


        // Shortcut for same-level steps with no bulkhead on either cell. A level change always
        // continues to the switch.
        if (bulkheadOrientationHere == -1 && bulkheadOrientationThere == -1 && here.z == there.z)
        {
            return true; // if neither tile has bulkheads we are free to path in a level
        }

        // A bulkhead blocks the step when the one on here has the step's direction value, or the
        // one on there has the opposite value (0 against 2, 1 against 3). Worked example:
        // direction 1 with here rotation 1, or with there rotation 3, returns false; there
        // rotation 0 passes on to true.
        switch (direction)
        {
            case 0:
                if (bulkheadOrientationHere == 0)
                {
                    return false;
                }
                if (bulkheadOrientationThere == 2)
                {
                    return false;
                }
                break;

            case 1:
                if (bulkheadOrientationHere == 1)
                {
                    return false;
                }
                if (bulkheadOrientationThere == 3)
                {
                    return false;
                }
                break;

            case 2:
                if (bulkheadOrientationHere == 2)
                {
                    return false;
                }
                if (bulkheadOrientationThere == 0)
                {
                    return false;
                }
                break;

            case 3:
                if (bulkheadOrientationHere == 3)
                {
                    return false;
                }
                if (bulkheadOrientationThere == 1)
                {
                    return false;
                }
                break;

            // Cases 4 and 5 are decided by the climb test alone, without the bulkhead checks.
            case 4:
                return checkCellClimable(here, there);
            case 5:
                return checkCellClimable(here, there);
        }
        // This is only reached when no wall was found at the start, so it returns true.
        return !cantMoveWall;
    }

    /// <summary>
    /// Runs the same tests as the one-argument overload. The searches call this form on candidate
    /// cells and from the three-argument walk test.
    /// </summary>
    public static bool checkCellWalkable(cord cell, int clearance) // done indoors on x,y,z axis vs just planar fly checks
    {
        bool okToMove = false;
        if (cell.x >= 0 && cell.x < playerBuilder.cellID.GetLength(1) && cell.y >= 0 && cell.y < playerBuilder.cellID.GetLength(2) && cell.z >= 0 && cell.z < playerBuilder.cellID.GetLength(0))
        {
            if (builderUI.walkableTiles.Contains(playerBuilder.cellID[cell.z, cell.x, cell.y]) && builderUI.walkableFurniture.Contains(playerBuilder.itemID[cell.z, cell.x, cell.y]))
            {
                okToMove = true;
            }
        }
        return okToMove;
    }

    /// <summary>
    /// Decides whether a step past a bulkhead fits the given clearance. It finds a bulkhead facing
    /// the step in the same way as checkCellAirFlow, then reads playerBuilder.clearance at that
    /// bulkhead's position in playerBuilder.bulkheads, using clearance as the column; zero means
    /// the step fits. A step with no bulkhead facing it, or with a direction value outside 0 to 3,
    /// is allowed.
    /// </summary>
    public static bool checkCellClearance(cord here, cord there, int clearance)
    {
        int dir = cord.direction(here, there);
        int bulkheadOrientationHere;
        int bulkheadOrientationThere;
        // here and there are indexed without bounds checks. checkCellWalkable(here, there,
        // clearance) only calls this after there has passed its bounds-checked test.
        if (builderUI.bulkheadFurniture.Contains(playerBuilder.itemID[here.z, here.x, here.y]))
        {
            bulkheadOrientationHere = playerBuilder.itemRotation[here.z, here.x, here.y];
        }
        else
        {
            bulkheadOrientationHere = -1;
        }
        if (builderUI.bulkheadFurniture.Contains(playerBuilder.itemID[there.z, there.x, there.y]))
        {
            bulkheadOrientationThere = playerBuilder.itemRotation[there.z, there.x, there.y];
        }
        else
        {
            bulkheadOrientationThere = -1;
        }

       

        if(bulkheadOrientationHere == -1 && bulkheadOrientationThere == -1 && here.z == there.z)
        {
            return true; // if neither tile has bulkheads we are free to path in a level
        }
        
        switch (dir)
        {
            case 0:
                if(bulkheadOrientationHere == 0)
                {
                    // The bulkhead cell must be listed in playerBuilder.bulkheads, and clearance
                    // must be a valid index into its row. here is checked before there, so when
                    // both bulkheads face the step, only here's entry decides.
                    return (playerBuilder.clearance[playerBuilder.bulkheads.IndexOf(here)][clearance] == 0);
                }
                if (bulkheadOrientationThere == 2)
                {
                    return (playerBuilder.clearance[playerBuilder.bulkheads.IndexOf(there)][clearance] == 0);
                }
                break;

            case 1:
                if (bulkheadOrientationHere == 1)
                {
                    return (playerBuilder.clearance[playerBuilder.bulkheads.IndexOf(here)][clearance] == 0);
                }
                if (bulkheadOrientationThere == 3)
                {
                    return (playerBuilder.clearance[playerBuilder.bulkheads.IndexOf(there)][clearance] == 0);
                }
                break;

            case 2:
                if (bulkheadOrientationHere == 2)
                {
                    return (playerBuilder.clearance[playerBuilder.bulkheads.IndexOf(here)][clearance] == 0);
                }
                if (bulkheadOrientationThere == 0)
                {
                    return (playerBuilder.clearance[playerBuilder.bulkheads.IndexOf(there)][clearance] == 0);
                }
                break;

            case 3:
                if (bulkheadOrientationHere == 3)
                {
                    return (playerBuilder.clearance[playerBuilder.bulkheads.IndexOf(here)][clearance] == 0);
                }
                if (bulkheadOrientationThere == 1)
                {
                    return (playerBuilder.clearance[playerBuilder.bulkheads.IndexOf(there)][clearance] == 0);
                }
                break;
        }
        return true;
    }

    /// <summary>
    /// Climb test for a move to there. there must be inside the grid and hold an item listed in
    /// builderUI.climableTiles; item ids are checked, not tile ids. For a change of level the item
    /// on here must be climbable too. On the same level, which includes here equal to there, only
    /// there counts.
    /// </summary>
    public static bool checkCellClimable(cord here, cord there)
    {
        bool bothClimable = false;
        if (there.x >= 0 && there.x < playerBuilder.cellID.GetLength(1) && there.y >= 0 && there.y < playerBuilder.cellID.GetLength(2) && there.z >= 0 && there.z < playerBuilder.cellID.GetLength(0))
        {
            if (builderUI.climableTiles.Contains(playerBuilder.itemID[there.z, there.x, there.y]))
            {
                bothClimable = true;
            }
        }
        // here is indexed only after there has passed the bounds check; here itself is not
        // bounds-checked.
        if (here.z != there.z && bothClimable)
        {
            if (builderUI.climableTiles.Contains(playerBuilder.itemID[here.z, here.x, here.y]) && builderUI.climableTiles.Contains(playerBuilder.itemID[there.z, there.x, there.y]))
            {
                bothClimable = true;
            }
            else
            {
                bothClimable = false;
            }
        }

        return bothClimable;
    }

    /// <summary>
    /// Fly test for outdoor searches: the cell must be inside the grid, with its tile in
    /// flyableTiles and its item in flyableFurniture. It looks at this one cell only, so walls and
    /// bulkheads never affect the result.
    /// </summary>
    public static bool checkCellFlyable(cord cell)
    {
        if (cell.x >= 0 && cell.x < playerBuilder.cellID.GetLength(1) && cell.y >= 0 && cell.y < playerBuilder.cellID.GetLength(2) && cell.z >= 0 && cell.z < playerBuilder.cellID.GetLength(0))
        {
            if (builderUI.flyableTiles.Contains(playerBuilder.cellID[cell.z, cell.x, cell.y]) && builderUI.flyableFurniture.Contains(playerBuilder.itemID[cell.z, cell.x, cell.y]))
            {
                return true;
            }
        }
        return false;
    }
}
