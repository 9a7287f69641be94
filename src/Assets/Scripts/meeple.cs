/*
 * Decides what a meeple does next and applies the effects of the job it has just finished.
 * findSomethingToDo checks, in order: the dead, suiciding and unconscious flags, breakCount
 * breakdowns, needs, leaving or boarding, a job search by role over the shared jobs table (role,
 * then position, then a list of job), combat for roles 7 and 9, and finally idle wandering.
 * completeTask applies a finished job according to its role. It then clears currentJob, inAction
 * and performingTask and calls findSomethingToDo again, because that search only runs while those
 * are clear. The indoor, outdoor and pillbox helpers advance one suit or airlock step per call.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public partial class meeple : MonoBehaviour
{
    /// <summary>
    /// Called repeatedly to pick the next activity; each call starts at most a few coroutines or
    /// moves and does not wait for them to finish.
    /// </summary>
    public void findSomethingToDo()
    {
        if (dead)
        {
            return;
        }
        if (suiciding)
        {
            return;
        }
        if (unconscious)
        {
            return;
        }
        // At breakCount 7 or more, every role except 7 and 9 starts the airlock coroutine and
        // stops here. Role 9 calls homicidal but carries on through the rest of this method, and
        // role 7 gets no special handling at this point.
        if (breakCount > 6)
        {
            if (role != 7 && role != 9)
            {
                StartCoroutine(airlockSuicide());
                return;
            }
            else if (role == 9)
            {
                homicidal();
            }
        }
        // Role 7 works its breakdown off one demand per call. For example, breakCount 3 drops to 2
        // and starts makeDemand, the next call drops it to 1, and after that the condition no
        // longer holds. There is no return, so the rest of the method still runs on the same call.
        if (breakCount > 1 && role == 7 && !performingTask)
        {
            breakCount--;
            StartCoroutine(makeDemand());
        }
        // 0 means no pressing need; 1 to 4 name the need, ranked by checkNeeds.
        int needID = checkNeeds();
        // A need only wins if the meeple is completely free: no action, no need already being
        // fetched, no target and no job. Otherwise control falls through to the other branches
        // even while a need is pending.
        if (needID > 0 && !inAction && !gettingNeed && target == null && currentJob == null)
        {
            StartCoroutine(getNeed());
        }
        else
        {
            // Boarding is abandoned when the assigned dock is no longer within the builder's
            // range.
            if (boarding && !playerBuilder.cellInRange(assignedDock))
            {
                boarding = false;
            }
            // Leaving or boarding outranks normal work, so any held job is given up with the
            // reason "leaving" before moving on.
            if (leaving || boarding)
            {
                if (currentJob != null)
                {
                    dropTask("leaving");
                }
                if (leaving)
                {
                    tryToLeave();
                }
                else if (boarding)
                {
                    tryToBoard();
                }
            }
            else if (currentJob == null && !inAction && !gettingNeed)
            {
                // Roles 7, 9 and 0 never take jobs from the table; roles 7 and 9 only go through
                // the combat branches below.
                if (role != 7 && role != 9 && role != 0)
                {
                    // A role 5 meeple carrying more than 8 waste first looks for a dump job
                    // (newCell 52) whose waste channel still has room.
                    if (carriedWaste > 8 && role == 5)
                    {
                        // Each enumerator entry holds, as its Value, the job list for one position
                        // in this role's table.
                        IDictionaryEnumerator enumerator = jobs[role].GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            bool breakOut = false;
                            List<job> jobList = (List<job>)enumerator.Value;
                            for (int i = 0; i < jobList.Count; i++)
                            {
                                if (canAssignJob(jobList[i]) && jobList[i].newCell == 52)
                                {
                                    // channelID is indexed [z, x, y, channel]; channel 5 is the
                                    // waste network read here, and a value of 0 means the cell is
                                    // on no channel.
                                    int dumpChannel = playerBuilder.channelID[jobList[i].pos.z, jobList[i].pos.x, jobList[i].pos.y, 5];
                                    if (dumpChannel > 0)
                                    {
                                        // The dump is only chosen when its channel holds less than
                                        // its maximum, so a full bin is skipped rather than
                                        // visited.
                                        if (playerBuilder.channelAmount[5][dumpChannel] < playerBuilder.channelMax[5][dumpChannel])
                                        {
                                            jobID tempID = new jobID(jobList[i].pos, jobList[i].role, i);
                                            assignJob(tempID);
                                            break;
                                        }
                                    }
                                }
                            }
                            if (breakOut)
                            {
                                break;
                            }
                        }
                        // Above 10 carried waste the meeple refuses all other work until it has
                        // dumped. At 9 or 10 it still falls into the regular search below. The
                        // return also skips the idle and recreation steps for this call.
                        if (carriedWaste > 10)
                        {
                            tipHandler.addWarning("Waste bins", "Make sure you have accessible waste bins that aren't overflowing, otherwise your janitors wont be able to continue cleaning.");
                            runTimeLog.self.log("Task Dropped: Need to dump rubbish");
                            return;
                        }
                    }
                    // Role 8 first takes jobs whose newCell is 1 before falling back to the
                    // general search further down.
                    if (role == 8)
                    {
                        IDictionaryEnumerator enumerator = jobs[role].GetEnumerator(); bool breakOut = false;
                        while (enumerator.MoveNext())
                        {
                            List<job> jobList = (List<job>)enumerator.Value;
                            for (int i = 0; i < jobList.Count; i++)
                            {
                                if (canAssignJob(jobList[i]) && jobList[i].newCell == 1)
                                {
                                    jobID tempID = new jobID(jobList[i].pos, jobList[i].role, i);
                                    assignJob(tempID);
                                    break;
                                }
                            }
                            if (breakOut)
                            {
                                break;
                            }
                        }
                    }
                    // Role 10 first looks for jobs tied to a patient, and never takes one whose
                    // patient is itself.
                    if (role == 10)
                    {
                        IDictionaryEnumerator enumerator = jobs[role].GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            bool breakOut = false;
                            List<job> jobList = (List<job>)enumerator.Value;
                            for (int i = 0; i < jobList.Count; i++)
                            {
                                if (canAssignJob(jobList[i]))
                                {
                                    // When a match is found, breakOut ends the position
                                    // enumeration, so only the first matching patient job is
                                    // taken.
                                    if (jobList[i].patient != null && jobList[i].patient != this)
                                    {
                                        jobID tempID = new jobID(jobList[i].pos, jobList[i].role, i);
                                        assignJob(tempID);
                                        breakOut = true;
                                        break;
                                    }
                                }
                            }
                            if (breakOut)
                            {
                                break;
                            }
                        }
                    }
                    // The general search runs only if none of the role-specific passes above
                    // produced a valid job.
                    if (!isValidID(currentJob))
                    {
                        IDictionaryEnumerator enumerator = jobs[role].GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            bool breakOut = false;
                            List<job> jobList = (List<job>)enumerator.Value;
                            for (int i = 0; i < jobList.Count; i++)
                            {
                                if (canAssignRegularJob(jobList[i]))
                                {
                                    // The id is built with this meeple's role, which matches the
                                    // job's own role because canAssignRegularJob accepted it.
                                    jobID tempID = new jobID(jobList[i].pos, role, i);
                                    assignJob(tempID);
                                    breakOut = true;
                                    break;
                                }
                                else if (jobList[i].assigned != 0 && role == jobList[i].role)
                                {
                                    // A job flagged as assigned that no meeple of this role holds
                                    // (same index, same position) counts as orphaned. Its assigned
                                    // counter is reset to 0 so that a later call can hand it out
                                    // again; this call moves on without taking it.
                                    bool found = false;
                                    for (int j = 0; j < meeps.Count; j++)
                                    {
                                        if (meeps[j].role == role && meeps[j].currentJob != null && meeps[j].currentJob.index == i && cord.same(meeps[j].currentJob.pos, jobList[i].pos))
                                        {
                                            found = true;
                                            break;
                                        }
                                    }
                                    if (!found)
                                    {
                                        jobID tempID = new jobID(jobList[i].pos, role, i);
                                        // The id is checked again before writing, so the reset
                                        // only touches a table entry that still exists at that
                                        // position and index.
                                        if (isValidID(tempID))
                                        {
                                            jobs[role][jobList[i].pos][i].assigned = 0;
                                        }
                                    }
                                }
                            }
                            if (breakOut)
                            {
                                break;
                            }
                        }
                    }
                }
                // Role 9 combat: find a target, shoot if it can, otherwise chase. With no target,
                // it heads for a pillbox or the alert cell.
                if (role == 9)
                {
                    if (target == null)
                    {
                        // lookForEnemy is async void, so the target may only be filled in after
                        // this call has moved on. The check below can still see null until a later
                        // call.
                        lookForEnemy();
                    }
                    if (target != null)
                    {
                        // A dead target, or one on the other side of the hull (indoors differs),
                        // is dropped and a new one is searched for.
                        if (target.dead || target.indoors != this.indoors)
                        {
                            this.target = null;
                            lookForEnemy();
                        }
                        if (target != null)
                        {
                            bool ok = inFiringRange(p, target.p, range);

                            // Across levels a shot is allowed only from directly above or below.
                            // For example, at (4,5,1) a target at (4,5,0) stays shootable, but one
                            // at (5,5,0) sets ok to false even if it is in range.
                            if (ok && target.p.z != p.z && !cord.same(p, new cord(target.p.x, target.p.y, p.z)))
                            {
                                ok = false;
                            }
                            if (ok)
                            {
                                StartCoroutine(shootAt(target.p));
                            }
                            else
                            {
                                // Out of range, role 9 walks to the target's cell; role 7 below
                                // has no such chase.
                                goToCell(target.p, false, false, false);
                            }
                        }
                    }
                    if (target == null && !inPillbox)
                    {
                        // x == -1 is the sentinel for "no pillbox claimed", returned by
                        // GetPillboxCord when every pillbox is held by another meeple.
                        if (pillbox.x == -1)
                        {
                            pillbox = GetPillboxCord();
                        }
                        if (pillbox.x == -1)
                        {
                            // With no free pillbox, the meeple gathers at the alert cell when that
                            // cell is in range and more than 3 away. The third goToCell flag is
                            // picked at random, since Random.Range(0, 2) yields 0 or 1.
                            if (playerBuilder.cellInRange(playerBuilder.self.alert))
                            {
                                if (cord.distance(p, playerBuilder.self.alert) > 3)
                                {
                                    goToCell(playerBuilder.self.alert, false, Random.Range(0, 2) == 0 ? true : false, true);
                                }
                            }
                        }
                        else
                        {
                            GoToPillbox();
                        }
                    }
                }
                else if (role == 7)
                {
                    // Role 7 uses the same target upkeep as role 9 but only fires when already in
                    // range; it never moves toward the target or to a pillbox.
                    if (target == null)
                    {
                        lookForEnemy();
                    }
                    if (target != null)
                    {
                        if (target.dead || target.indoors != this.indoors)
                        {
                            this.target = null;
                            lookForEnemy();
                        }
                        if (target != null)
                        {
                            bool ok = inFiringRange(p, target.p, range);

                            if (ok && target.p.z != p.z && !cord.same(p, new cord(target.p.x, target.p.y, p.z)))
                            {
                                ok = false;
                            }
                            if (ok)
                            {
                                StartCoroutine(shootAt(target.p));
                            }
                        }
                    }
                }
                // Idle only when there is no job, no recreation, no target and no pillbox. Meeples
                // that just started a need or a movement still reach this point if their
                // currentJob is null.
                if (currentJob == null && !recreation && target == null && !inPillbox)
                {
                    // The threshold is redrawn each call from 8 to 19. Once idleCount reaches 19,
                    // any draw passes, so counts above 18 only appear when every earlier draw
                    // missed or pathing held recreation back.
                    idleCount++;
                    if (idleCount >= Random.Range(8, 20) && !pathing)
                    {
                        if (idleCount > 18) { runTimeLog.self.log("Something really rare just happened!"); }
                        idleCount = 0;
                        StartCoroutine(goToRecreation());
                    }
                    else
                    {
                        // Otherwise it shuffles with a random move argument of 1, 2 or 3.
                        move(Random.Range(1, 4));
                    }
                }
            }
        }
    }
    /// <summary>
    /// Reports whether any pillbox in the builder's list is claimed by no meeple at all. Unlike
    /// GetPillboxCord, this meeple's own claim also counts as blocking. The cost is pillboxes times
    /// meeples comparisons.
    /// </summary>
    bool CheckForPillbox()
    {
        for (int i = 0; i < playerBuilder.pillboxes.Count; i++)
        {
            bool blocked = false;
            for (int j = 0; j < meeps.Count; j++)
            {
                if (cord.same(meeps[j].pillbox, playerBuilder.pillboxes[i]))
                {
                    blocked = true;
                    break;
                }
            }
            if (!blocked)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Returns the first pillbox, in list order, that no other meeple has claimed. This meeple's
    /// own claim is ignored, so it gets its current pillbox back while that pillbox stays earliest
    /// free. Returns (-1,-1,-1) when every pillbox is taken.
    /// </summary>
    cord GetPillboxCord()
    {
        for (int i = 0; i < playerBuilder.pillboxes.Count; i++)
        {
            bool blocked = false;
            for (int j = 0; j < meeps.Count; j++)
            {
                if (meeps[j] != this && cord.same(meeps[j].pillbox, playerBuilder.pillboxes[i]))
                {
                    blocked = true;
                    break;
                }
            }
            if (!blocked)
            {
                return playerBuilder.pillboxes[i];
            }
        }
        return new cord(-1, -1, -1);
    }
    /// <summary>
    /// Moves one stage toward the pillbox per call: leave the outside via an airlock, take the suit
    /// off where the cell allows, walk over, then enter. Returns without acting while any action,
    /// path, need or task is in progress.
    /// </summary>
    void GoToPillbox()
    {
        if (inAction || pathing || gettingNeed || performingTask)
        {
            return;
        }

        if (indoors)
        {
            if (suited)
            {
                bool suitable = checkCellSuitable(p);
                if (suitable)
                {
                    StartCoroutine(getUnsuited());
                }
                else
                {
                    findSuit(false);
                }
            }
            else
            {
                // "Arrived" means a cord distance under 2, not standing exactly on the pillbox
                // cell.
                bool found = cord.distance(p, pillbox) < 2;
                if (found)
                {
                    StartCoroutine(enterPillbox());
                }
                else
                {
                    // The claim is resolved again before every path request. If another meeple now
                    // holds this pillbox, the next free one, or the -1 sentinel, is used instead.
                    pillbox = GetPillboxCord();
                    goToCell(pillbox, false, false, false);
                }
            }
        }
        else
        {
            // Outside, the meeple first has to reach a cell that checkCellAirlock accepts, then
            // use the airlock coroutine.
            bool airlock = checkCellAirlock(p);
            if (airlock)
            {
                StartCoroutine(useAirlock());
            }
            else
            {
                findAirlock(false);
            }
        }
    }
    /// <summary>
    /// Asks weaponHandler for a target, with a flag that is true for role 9, plus this meeple's
    /// indoors state and position. The result is assigned whenever the task completes, which can be
    /// after later findSomethingToDo calls. It returns without searching while an action is
    /// running.
    /// </summary>
    async void lookForEnemy()
    {
        if (inAction) { return; }
        target = await weaponHandler.self.getTargetAsync(this.role == 9, this.indoors, this.p);
    }

    /// <summary>
    /// Mirror of tryToMoveIndoors for going out. Indoors it suits up first on a suitable cell, and
    /// only once suited looks for an airlock. Already outdoors, it does nothing.
    /// </summary>
    public void tryToMoveOutdoors()
    {
        if (inAction || pathing || gettingNeed || performingTask)
        {
            return;
        }
        if (indoors)
        {
            if (!suited)
            {
                bool suitable = checkCellSuitable(p);
                if (suitable)
                {
                    StartCoroutine(getSuited());
                }
                else
                {
                    findSuit(false);
                }
            }
            else
            {
                bool airlock = checkCellAirlock(p);
                if (airlock)
                {
                    StartCoroutine(useAirlock());
                }
                else
                {
                    findAirlock(false);
                }
            }
        }
    }
    /// <summary>
    /// Indoors and suited, it removes the suit where the cell allows it. Outdoors, it uses or seeks
    /// an airlock, and here it passes true to findAirlock where the other helpers pass false.
    /// </summary>
    public void tryToMoveIndoors()
    {
        if (inAction || pathing || gettingNeed || performingTask)
        {
            return;
        }
        if (indoors)
        {
            if (suited)
            {
                bool suitable = checkCellSuitable(p);
                if (suitable)
                {
                    StartCoroutine(getUnsuited());
                }
                else
                {
                    findSuit(false);
                }
            }
        }
        else
        {
            bool airlock = checkCellAirlock(p);
            if (airlock)
            {
                StartCoroutine(useAirlock());
            }
            else
            {
                findAirlock(true);
            }
        }
    }
    /// <summary>
    /// Stricter thresholds than checkNeeds: hunger under 40 instead of 70, hygiene over 70 instead
    /// of 50, and over 50 instead of 30 with trait 7. Tiredness and wounds are not considered.
    /// Hunger is needy when low, hygiene when high, and each also needs its delay at 0.
    /// </summary>
    bool direNeeds()
    {
        if (hunger < 40 && foodDelay == 0)
        {
            return true;
        }
        if (hygiene > 70 && cleanDelay == 0)
        {
            return true;
        }
        if (hygiene > 50 && cleanDelay == 0 && miscTraits.Contains(7))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns one need by fixed priority: hunger, then tiredness, hygiene, wounds, and last the
    /// trait-7 hygiene threshold. For example, hunger 65 with tiredness 10 gives 1, because hunger
    /// is checked first; hunger 80 with tiredness 10 gives 2. Wounds only count when at least one
    /// medical bed exists.
    /// </summary>
    int checkNeeds()
    {
        int needID = 0;
        if (hunger < 70 && foodDelay == 0)
        {
            needID = 1;
        }
        else
        {
            if (tiredness < 20 && sleepDelay == 0)
            {
                needID = 2;
            }
            else if (hygiene > 50 && cleanDelay == 0)
            {
                needID = 3;
            }
            else if (currentWounds > 3 && medicalDelay == 0 && playerBuilder.medicalBeds.Count > 0)
            {
                needID = 4;
            }
            else if (hygiene > 30 && cleanDelay == 0 && miscTraits.Contains(7))
            {
                needID = 3;
            }
        }
        return needID;
    }

    /// <summary>
    /// Tests a single need by number with the same thresholds as checkNeeds(); any number other
    /// than 1 to 4 gives false.
    /// </summary>
    bool checkNeeds(int num)
    {
        int needID = 0;
        switch (num)
        {
            case 1:
                if (hunger < 70 && foodDelay == 0)
                {
                    return true;
                }
                break;
            case 2:
                if (tiredness < 20 && sleepDelay == 0)
                {
                    return true;
                }
                break;
            case 3:
                if (hygiene > 50 && cleanDelay == 0)
                {
                    return true;
                }
                else if (hygiene > 30 && cleanDelay == 0 && miscTraits.Contains(7))
                {
                    return true;
                }
                break;
            case 4:
                if (currentWounds > 3 && medicalDelay == 0 && playerBuilder.medicalBeds.Count > 0)
                {
                    return true;
                }
                break;
        }
        return false;
    }

    /// <summary>
    /// Applies the effect of the finished currentJob according to its role. It then releases or
    /// suspends the job, clears the busy flags, and ends by calling findSomethingToDo, unless a
    /// branch returned early. A blocked construction cell skips all of this and drops the task
    /// instead.
    /// </summary>
    void completeTask()
    {
        // A stale or removed job id ends completion with nothing applied.
        if (!isValidID(currentJob))
        {
            return;
        }
        job thisJob = getJob(currentJob);
        bool meepOnCell = false;
        // Only role 2 jobs that place a tile, or furniture that cannot be walked on, check whether
        // a meeple (this one included) stands on the target cell.
        if (currentJob.role == 2)
        {
            if (thisJob.newCellType == 0 || (thisJob.newCellType == 1 && !builderUI.walkableFurniture.Contains(thisJob.newCell)))
            {
                for (int i = 0; i < meeps.Count; i++)
                {
                    if (meeps[i].p.z == currentJob.pos.z && meeps[i].p.x == currentJob.pos.x && meeps[i].p.y == currentJob.pos.y)
                    {
                        meepOnCell = true;
                        break;
                    }
                }
            }
        }
        if (!meepOnCell)
        {
            // Mod jobs read their finish actions from a semicolon-separated string. Each part
            // containing CANCEL cancels the task; each containing SUSPEND suspends it for the
            // number after the colon. For example, "SUSPEND: 5" gives 5. float.TryParse writes 0
            // when parsing fails, so the suspend then gets 0 rather than the default 10.
            if (thisJob.modID != -1)
            {
                //should be a user defined job
                if (thisJob.modID >= playerBuilder.modJob.Count)
                {
                    // A modID past the end of modJob is cancelled outright, so the job cannot stay
                    // stuck in the table.
                    cancelTask(currentJob);
                    Debug.LogError("!!! ERROR !!! The job a meeple is trying to complete is from a mod that is no longer installed. Removing it so it doesn't lock up the AI");
                    return;
                }
                float sdl = 10; //suspend delay length
                string[] compunds = playerBuilder.modJobFinish[thisJob.modID].Split(';');
                for (int i = 0; i < compunds.Length; i++)
                {
                    if (compunds[i].Contains("CANCEL"))
                    {
                        cancelTask(currentJob);
                    }
                    else if (compunds[i].Contains("SUSPEND"))
                    {
                        string tempS = compunds[i].Substring(compunds[i].IndexOf(':') + 1, compunds[i].Length - compunds[i].IndexOf(':') - 1).Replace(" ", string.Empty).Trim();
                        float.TryParse(tempS, out sdl);
                        suspendTask(currentJob, sdl);
                    }
                }
                // This return skips the flag reset and the final findSomethingToDo that the other
                // branches reach.
                return;
            }
            //some kind of builder
            else if (thisJob.role == 1 || thisJob.role == 2)
            {
                aud.Stop();
                cord oldC = new cord(currentJob.pos.x, currentJob.pos.y, currentJob.pos.z);
                // newCell 0 removes what is on the cell, which means the recovered materials must
                // fit in storage before the change is applied.
                if (thisJob.newCell == 0)
                {
                    int prevItem = playerBuilder.itemID[currentJob.pos.z, currentJob.pos.x, currentJob.pos.y];
                    int amount = 0;

                    if (thisJob.role != 1 && playerBuilder.cellInMainRange(currentJob.pos))
                    { //is deconstruction
                        builderUI.editRenown(-1); //rl cost for destroying things near the ship
                    }

                    if (thisJob.newCellType == 0)
                    {
                        // The refund size comes from the recipe of the item currently on the cell:
                        // a tile recipe for type 0, a furniture recipe for type 1.
                        amount = inventory.getStorageAmount(builderUI.tileRecipes[prevItem]);
                    }
                    else if (thisJob.newCellType == 1)
                    {
                        amount = inventory.getStorageAmount(builderUI.itemRecipes[prevItem]);
                    }
                    // For example, with storage 95 of 100 and a refund of 8, completion is
                    // refused. The job is suspended with no delay and the meeple re-plans at once.
                    // The return skips the final findSomethingToDo, so it is not called twice.
                    if (inventory.storage + amount > inventory.maxStorage)
                    {
                        jobs[currentJob.role][currentJob.pos][currentJob.index].progress++;
                        suspendTask(currentJob, 0);
                        inAction = false;
                        performingTask = false;
                        findSomethingToDo();
                        tipHandler.addWarning("Storage Full", "Your storage capacity has reached its maximum. You need to build more storage containers.");
                        runTimeLog.self.log("task cancelled: storage full", p);
                        return;
                    }
                }
                else if (thisJob.newCellType == 0 || thisJob.newCellType == 1)
                    builderUI.editRenown(1); //rl reward for building

                // Trait 14 can rotate rotatable furniture with newCell above 3, but only when its
                // blocked mask has no true entry. There is then a 1 in 4 chance of a random
                // rotation from 0 to 3, written into the table before changeCell runs.
                if (miscTraits.Contains(14) && thisJob.newCellType == 1 && !builderUI.fixedRotation.Contains(thisJob.newCell) && thisJob.newCell > 3)
                {
                    //block check
                    bool ok = false;
                    for (int i = 0; i < furniture.blocked[thisJob.newCell].Length; i++)
                    {
                        if (furniture.blocked[thisJob.newCell][i])
                        {
                            ok = true; break;
                        }
                    }
                    if (!ok && Random.Range(0, 4) == 0)
                    {
                        jobs[currentJob.role][currentJob.pos][currentJob.index].rotation = Random.Range(0, 4);
                        newLog("Made a clumsy mistake");
                    }
                }
                // Only types 0, 1 and 4 produce a log line; other types build without one.
                if (thisJob.newCellType == 1)
                {
                    newLog(locHandler.getMeeptranslation("Constructed") + " " + builderUI.itemNames[thisJob.newCell]);
                }
                else if (thisJob.newCellType == 0)
                {
                    newLog(locHandler.getMeeptranslation("Constructed") + " " + builderUI.tileNames[thisJob.newCell]);
                }
                else if (thisJob.newCellType == 4)
                {
                    newLog(locHandler.getMeeptranslation("Constructed") + " " + locHandler.getMeeptranslation("wall"));
                }
                playerBuilder.self.changeCell(thisJob);

                // After the cell changes, the job cells of the immediate neighbours are refreshed
                // with true, and the built cell itself with false once the task has been
                // cancelled.
                cord[] adjacents = getImmediateAdjacents(oldC);
                for (int i = 0; i < adjacents.Length; i++)
                {
                    playerBuilder.self.updateJobCell(adjacents[i].x, adjacents[i].y, adjacents[i].z, true);
                }
                cancelTask(currentJob);
                currentJob = null;
                inAction = false;
                performingTask = false;
                playerBuilder.self.updateJobCell(oldC.x, oldC.y, oldC.z, false);
                // With no pressing need, the builder chains straight into the first assignable job
                // of its own role within radius 2 of where it stands. Role 1 passes 1 as the third
                // range argument, while other roles pass 0.
                if (checkNeeds() == 0)
                {
                    bool foundTask = false;
                    List<cord> range = new List<cord>();
                    if (role == 1)
                    {
                        range = cord.getSurroundingCords(p, 2, 1);
                    }
                    else
                    {
                        range = cord.getSurroundingCords(p, 2, 0);
                    }
                    for (int i = 0; i < range.Count; i++)
                    {
                        List<job> jobList = getJobs(range[i], this.role);
                        for (int j = 0; j < jobList.Count; j++)
                        {
                            if (canAssignRegularJob(jobList[j]))
                            {
                                jobID tempID = new jobID(jobList[j].pos, this.role, j);
                                assignJob(tempID);
                                foundTask = true;
                                break;
                            }
                        }
                        if (foundTask)
                        {
                            break;
                        }
                    }
                }
            }
            //replicator
            else if (currentJob.role == 3)
            {
                aud.Stop();
                // Full storage suspends the replicator job with no delay instead of producing.
                if (inventory.storage >= inventory.maxStorage)
                {
                    tipHandler.addWarning("Storage Full", "Your storage capacity has reached its maximum. You need to build more storage containers.");
                    runTimeLog.self.log("refinery task delayed: storage full", p);
                    jobs[currentJob.role][currentJob.pos][currentJob.index].progress++;
                    suspendTask(currentJob, 0f);
                    inAction = false;
                    performingTask = false;
                    findSomethingToDo();
                }
                else
                {
                    // Trait 14 wastes 1 run in 5 (Random.Range(0, 5) == 0). The job still counts
                    // as finished, so the request counters below still go down.
                    if (miscTraits.Contains(14))
                    {
                        if (Random.Range(0, 5) == 0)
                        {
                            newLog("Clumsily wasted resources");
                        }
                        else
                        {
                            inventory.editItem(thisJob.newCell, 1, true);
                            tutorial.editStuff(1, 421, 422, 10);
                        }
                    }
                    else
                    {
                        inventory.editItem(thisJob.newCell, 1, true);
                        tutorial.editStuff(1, 421, 422, 10);
                    }
                    // Both request counters are decremented with a floor of 0.
                    // manufacturingRequest only changes when the item's manufacturingMode is 1.
                    if (builderUI.assignedRequests[thisJob.newCell] > 0)
                    {
                        builderUI.assignedRequests[thisJob.newCell]--;
                    }
                    if (inventory.manufacturingMode[thisJob.newCell] == 1)
                    { //moderate
                        if (inventory.manufacturingRequest[thisJob.newCell] > 0)
                        {
                            inventory.manufacturingRequest[thisJob.newCell]--;
                        }
                    }

                    cord oldC = new cord(currentJob.pos.x, currentJob.pos.y, currentJob.pos.z);
                    cancelTask(currentJob);
                    currentJob = null;
                    inAction = false;
                    performingTask = false;
                    playerBuilder.self.updateJobCell(oldC.x, oldC.y, oldC.z, true);
                    // If no need is pending, the meeple starts the next free job at the same cell
                    // directly through performTask, without assignJob. Such a job must be
                    // unassigned, not suspended, and must not list this meeple in noPathID.
                    bool foundTask = false;
                    if (checkNeeds() == 0)
                    {
                        List<job> jobList = getJobs(oldC, this.role);
                        for (int j = 0; j < jobList.Count; j++)
                        {
                            if (jobList[j].assigned == 0 && !jobList[j].suspended && !jobList[j].noPathID.Contains(this.meepID))
                            {
                                currentJob = new jobID(oldC, this.role, j);
                                StartCoroutine(performTask());
                                foundTask = true;
                                break;
                            }
                        }
                    }
                    // Nothing to chain: startedTask is cleared before idling.
                    if (!foundTask)
                    {
                        startedTask = false;
                        idle();
                    }
                }
            }
            //research lab
            else if (currentJob.role == 4)
            {
                aud.Stop();
                // Progress is only recorded while a tech is selected (researchAssigned -1 means
                // none), but the job is released either way.
                if (builderUI.researchAssigned != -1)
                {
                    builderUI.techs[builderUI.researchAssigned].progress++;
                    int type = playerBuilder.itemID[currentJob.pos.z, currentJob.pos.x, currentJob.pos.y];
                    // Item types 26 and 27 add a second point, but only while progress is still
                    // below length. For example, with length 10, progress 8 becomes 9 and then 10.
                    // Progress 9 becomes 10 and gets no bonus.
                    if (type == 26 || type == 27) //if advanced lab
                    {
                        //extra bonus progress
                        if (builderUI.techs[builderUI.researchAssigned].progress < builderUI.techs[builderUI.researchAssigned].length)
                        {
                            builderUI.techs[builderUI.researchAssigned].progress++;
                        }
                        if (builderUI.researchAssigned == 48)
                        { //transcendence
                            // These flags fire on every completion once progress passes each
                            // threshold.
                            if (builderUI.techs[builderUI.researchAssigned].progress > 333) { Campaign.TriggerFlag(305, 306); }
                            if (builderUI.techs[builderUI.researchAssigned].progress > 677) { Campaign.TriggerFlag(306, 307); }
                        }
                    }
                    // At completion the notification and any tutorial or campaign hooks run.
                    // researchAssigned is then reset to -1, which the menu refresh or prompt below
                    // reflects.
                    if (builderUI.techs[builderUI.researchAssigned].progress >= builderUI.techs[builderUI.researchAssigned].length)
                    {
                        tipHandler.addNotification("Research Complete", "You finished researching " + builderUI.techs[builderUI.researchAssigned].title + ". Select a new technology to continue researching.");
                        if (builderUI.researchAssigned == 0)
                        {
                            tipHandler.addNotification("Waste Processors", "Waste processers will passively consume waste and turn it back into water. Hazmeep will also use them to manufacture biomass if you request production.");
                        }
                        if (tutorial.doingTutorial)
                        {
                            if (builderUI.researchAssigned == 4) //new module
                            {
                                tutorial.triggerNode(609, 610);
                            }
                            if (builderUI.researchAssigned == 3) //Repairist
                            {
                                tutorial.triggerNode(645, 646);
                            }
                        }
                        if (Campaign.doingCampaign)
                        {
                            if (builderUI.researchAssigned == 16)
                            {
                                // Campaign completions spawn a meeple through the console command
                                // "edgespawn <role> <name>". The name is stored in
                                // EventSystemHandler args before the custom event fires, so the
                                // event can read it.
                                string meeptName = nameList.getRandomName();
                                runTimeLog.self.sendCommand("edgespawn 9 " + meeptName);
                                EventSystemHandler.self.args = new string[] { meeptName };
                                Campaign.TriggerCustomAccumulative("TheGuardHasLanded0", 0);
                            }
                            if (builderUI.researchAssigned == 0) //Waste Processing
                            {
                                string meeptName = nameList.getRandomName();
                                runTimeLog.self.sendCommand("edgespawn 8 " + meeptName);
                                EventSystemHandler.self.args = new string[] { meeptName };
                                Campaign.TriggerCustomAccumulative("TheHazmeepHasLanded0", 0);
                            }
                            if (builderUI.researchAssigned == 2) //Botanist
                            {
                                string meeptName = nameList.getRandomName();
                                runTimeLog.self.sendCommand("edgespawn 6 " + meeptName);
                                EventSystemHandler.self.args = new string[] { meeptName };
                                Campaign.TriggerCustomAccumulative("TheBotanistHasLanded0", 0);
                            }
                            if (builderUI.researchAssigned == 46) //FTL drive
                            {
                                Campaign.stored[2] = meepName;
                                // The stored body is taken from GetBody with the last index of
                                // systemLocations as its middle argument.
                                Campaign.stored[3] = planetHandler.self.GetBody(0, planetHandler.systemLocations.Count - 1, 0).bodyName;
                                Campaign.TriggerFlag(7, 8);
                            }
                            if (builderUI.researchAssigned == 1) //Achieve Higher state of hominid evolution
                            {
                                Campaign.TriggerFlag(104, 105);
                            }
                            if (builderUI.researchAssigned == 35) //Bio Mulch
                            {
                                Campaign.TriggerFlag(106, 107);
                            }
                            if (builderUI.researchAssigned == 48) //Transcendence
                            {
                                Campaign.TriggerFlag(307, 308);
                            }
                        }
                        builderUI.researchAssigned = -1;
                    }
                }
                cord oldC = new cord(currentJob.pos.x, currentJob.pos.y, currentJob.pos.z);
                cancelTask(currentJob);
                currentJob = null;
                inAction = false;
                performingTask = false;
                playerBuilder.self.updateJobCell(oldC.x, oldC.y, oldC.z, true);
                // The research menu is refreshed when open; otherwise the player is prompted to
                // pick the next tech.
                if (builderUI.self.researchMenu.activeSelf)
                {
                    builderUI.self.updateResearchMenu();
                }
                else
                {
                    builderUI.self.researchPrompt();
                }
            }
            //dump task
            else if (currentJob.role == 5)
            {
                // A dump job (newCell 52) is kept in the table. Its progress is set to 2 and only
                // the assigned counter is decremented, so the bin can be reused by the next
                // janitor.
                if (thisJob.newCell == 52)
                {
                    jobs[currentJob.role][currentJob.pos][currentJob.index].progress = 2; //start at the end of the job
                    int dumpChannel = playerBuilder.channelID[currentJob.pos.z, currentJob.pos.x, currentJob.pos.y, 5];
                    if (dumpChannel > 0)
                    {
                        int amount = carriedWaste;
                        if (playerBuilder.channelAmount[5][dumpChannel] >= playerBuilder.channelMax[5][dumpChannel])
                        {
                            suspendTask(currentJob, 0);
                        }
                        else
                        {
                            // The dump is clamped to free capacity. For example, with max 50,
                            // amount 45 and 9 carried, only 5 go in and 4 stay carried. A full
                            // channel, or a cell on no waste channel, suspends the job instead.
                            if (playerBuilder.channelAmount[5][dumpChannel] + amount > playerBuilder.channelMax[5][dumpChannel])
                            {
                                amount = playerBuilder.channelMax[5][dumpChannel] - playerBuilder.channelAmount[5][dumpChannel];
                            }
                            playerBuilder.channelAmount[5][dumpChannel] += amount;
                            carriedWaste -= amount;
                        }
                    }
                    else
                    {
                        suspendTask(currentJob, 0);
                    }
                    jobs[currentJob.role][currentJob.pos][currentJob.index].assigned--;
                    currentJob = null;
                    inAction = false;
                    performingTask = false;
                }
                else
                {
                    // Any other role 5 job is a pickup that adds 2 carried waste and is removed.
                    carriedWaste += 2;
                    cord oldC = new cord(currentJob.pos.x, currentJob.pos.y, currentJob.pos.z);
                    cancelTask(currentJob);
                    currentJob = null;
                    inAction = false;
                    performingTask = false;
                    playerBuilder.self.updateJobCell(oldC.x, oldC.y, oldC.z, true);
                    // Chaining to a nearby role 5 job stops at 10 carried waste. For example, 8
                    // plus 2 reaches 10, so no new job is taken and the next findSomethingToDo
                    // goes looking for a dump.
                    if (checkNeeds() == 0 && carriedWaste < 10)
                    {
                        bool foundTask = false;
                        List<cord> range = cord.getSurroundingCords(p, 2, 0);
                        for (int i = 0; i < range.Count; i++)
                        {
                            List<job> jobList = getJobs(range[i], 5);
                            for (int j = 0; j < jobList.Count; j++)
                            {
                                if (canAssignRegularJob(jobList[j]))
                                {
                                    jobID tempID = new jobID(jobList[j].pos, 5, j);
                                    assignJob(tempID);
                                    foundTask = true;
                                    break;
                                }
                            }
                            if (foundTask)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            //Botanist
            else if (currentJob.role == 6)
            {
                // The job's newCellType picks the planting bay entry, and newCell holds the growth
                // stage, which advances by one on every completion.
                int cellType = thisJob.newCellType;
                int bayID = builderUI.plantingBay.IndexOf(cellType);
                jobs[currentJob.role][currentJob.pos][currentJob.index].progress = 2;
                jobs[currentJob.role][currentJob.pos][currentJob.index].newCell++;

                // At stage 5 the bay is harvested and reset to stage 0; earlier stages only
                // advance the stage and sprite.
                if (thisJob.newCell == 5)
                { //harvest

                    //reset to stage 0
                    jobs[currentJob.role][currentJob.pos][currentJob.index].newCell = 0;
                    //check for water
                    int waterBank = playerBuilder.channelID[currentJob.pos.z, currentJob.pos.x, currentJob.pos.y, 4];
                    // Harvest needs a water channel holding at least 2. The shortage path suspends
                    // for 10 and returns before the sprite update and the final findSomethingToDo.
                    if (waterBank < 1 || playerBuilder.channelAmount[4][waterBank] < 2)
                    {
                        runTimeLog.self.log("Botany job: not enough water");
                        tipHandler.addWarning("Hydroponic water", "Your hydroponics require constant water to grow. Looks like you're running out.");
                        suspendTask(currentJob, 10);
                        currentJob = null;
                        inAction = false;
                        performingTask = false;
                        return;
                    }
                    //create product
                    int productID = builderUI.plantingBayProduct[bayID];
                    // The yield of 4 to 6 is clamped to free storage and never below 0. For
                    // example, 98 of 100 stored with a roll of 5 gives 2. A yield of 0 only
                    // produces a warning.
                    int add = Random.Range(4, 7);
                    if (add > inventory.maxStorage - inventory.storage)
                    {
                        add = inventory.maxStorage - inventory.storage;
                        if (add < 0)
                        {
                            add = 0;
                        }
                    }
                    if (add == 0)
                    {
                        tipHandler.addWarning("Storage Full", "Your storage capacity has reached its maximum. You need to build more storage containers.");
                    }
                    else
                    {
                        inventory.editItem(productID, add, true);
                    }
                }
                furnitureAnimator.setSpriteStage(currentJob.pos, thisJob);
                // The bay job stays in the table; it is released and suspended for 5 plus the
                // bay's growth rate until its next stage.
                jobs[currentJob.role][currentJob.pos][currentJob.index].assigned--;
                suspendTask(currentJob, 5 + builderUI.plantingBayGrowthRate[bayID]);
                currentJob = null;
                inAction = false;
                performingTask = false;
            }
            //janitor
            else if (currentJob.role == 8)
            {
                // Mopping resets the job in place rather than removing it: stage 0, progress 1,
                // starting progress 2, unassigned and suspended with no delay.
                if (thisJob.newCellType == 0)
                { //mopping
                    jobs[currentJob.role][currentJob.pos][currentJob.index].newCell = 0;
                    jobs[currentJob.role][currentJob.pos][currentJob.index].progress = 1;
                    jobs[currentJob.role][currentJob.pos][currentJob.index].startingProgress = 2;
                    jobs[currentJob.role][currentJob.pos][currentJob.index].assigned = 0;
                    suspendTask(currentJob, 0);
                    currentJob = null;
                    inAction = false;
                    performingTask = false;
                }
                else if (thisJob.newCellType == 1)
                { //hull damage
                    // Hull damage cleans the first gas entry at the job's cell, then the job is
                    // removed.
                    for (int i = 0; i < gas.gasses.Count; i++)
                    {
                        if (cord.same(currentJob.pos, gas.gasses[i].p))
                        {
                            gas.gasses[i].clean(true);
                            break;
                        }
                    }
                    cancelTask(currentJob);
                    currentJob = null;
                    inAction = false;
                    performingTask = false;
                }
                else if (thisJob.newCellType == 2)
                { //refuse
                    // Waste processing needs at least 10 in the cell's waste channel (5) and free
                    // storage; otherwise it retries after a 12 suspension.
                    bool ok = true;
                    int wasteBank = playerBuilder.channelID[currentJob.pos.z, currentJob.pos.x, currentJob.pos.y, 5];
                    if (wasteBank < 1 || playerBuilder.channelAmount[5][wasteBank] < 10)
                    {
                        ok = false;
                    }
                    if (ok && inventory.storage >= inventory.maxStorage)
                    {
                        runTimeLog.self.log("Waste processing suspended: storage full");
                        ok = false;
                    }
                    if (!ok)
                    {
                        suspendTask(currentJob, 12);
                        currentJob = null;
                        inAction = false;
                        performingTask = false;
                    }
                    else
                    {
                        int waterBank = playerBuilder.channelID[currentJob.pos.z, currentJob.pos.x, currentJob.pos.y, 4];
                        int refund = 5;
                        // Each run turns 10 waste into one item of newCell and up to 5 water. The
                        // water is clamped to free capacity: with max 100 and 97 stored, the
                        // refund is 3. A cell on no water channel gets no refund.
                        if (waterBank < 1 || playerBuilder.channelAmount[4][waterBank] + 5 > playerBuilder.channelMax[4][waterBank])
                        {
                            if (waterBank > 0)
                                refund = playerBuilder.channelMax[4][waterBank] - playerBuilder.channelAmount[4][waterBank];
                        }
                        playerBuilder.channelAmount[5][wasteBank] -= 10;
                        if (waterBank > 0)
                            playerBuilder.channelAmount[4][waterBank] += refund;
                        inventory.editItem(thisJob.newCell, 1, true);
                        cancelTask(currentJob);
                        currentJob = null;
                        inAction = false;
                        performingTask = false;
                    }
                }
            }
            //doctor
            else if (currentJob.role == 10)
            {
                // Treating a patient uses one medical supply. The job is cancelled before
                // treatWound, and makeJobForWounds then runs so any remaining wounds get a fresh
                // job.
                if (thisJob.patient != null)
                {
                    medicalSupplies--;
                    meeple tempPatient = jobs[currentJob.role][currentJob.pos][currentJob.index].patient;
                    cancelTask(currentJob);
                    currentJob = null;
                    inAction = false;
                    performingTask = false;
                    tempPatient.treatWound();
                    tempPatient.makeJobForWounds();
                }
                else if (inventory.doctorMadeResources.Contains(thisJob.newCell))
                { //drugs
                    bool ok = true;
                    if (inventory.storage >= inventory.maxStorage)
                    {
                        tipHandler.addWarning("Storage Full", "Your storage capacity has reached its maximum. You need to build more storage containers.");
                        runTimeLog.self.log("Doctor job suspended: storage full");
                        suspendTask(currentJob, 10);
                        currentJob = null;
                        inAction = false;
                        performingTask = false;
                        ok = false;
                        return;
                    }
                    if (ok)
                    {
                        inventory.editItem(thisJob.newCell, 1, false);
                        cancelTask(currentJob);
                        currentJob = null;
                        inAction = false;
                        performingTask = false;
                    }
                }
                else
                {
                    cancelTask(currentJob);
                    currentJob = null;
                    inAction = false;
                    performingTask = false;
                }
            }
            //chef
            else if (currentJob.role == 11)
            {
                bool ok = true;
                // Cooking first needs free storage, then 2 water from the kitchen cell's water
                // channel per item.
                if (inventory.storage >= inventory.maxStorage)
                {
                    tipHandler.addWarning("Storage Full", "Your storage capacity has reached its maximum. You need to build more storage containers.");
                    runTimeLog.self.log("Kitchen job suspended: storage full");
                    suspendTask(currentJob, 10);
                    currentJob = null;
                    inAction = false;
                    performingTask = false;
                    ok = false;
                    return;
                }
                int waterBank = playerBuilder.channelID[currentJob.pos.z, currentJob.pos.x, currentJob.pos.y, 4];
                if (ok && waterBank < 1 || playerBuilder.channelAmount[4][waterBank] < 2)
                {
                    runTimeLog.self.log("Kitchen job suspended: not enough water");
                    suspendTask(currentJob, 10);
                    currentJob = null;
                    inAction = false;
                    performingTask = false;
                    ok = false;
                    return;
                }
                if (ok)
                {
                    playerBuilder.channelAmount[4][waterBank] -= 2;
                    inventory.editItem(getJob(currentJob).newCell, 1, false);
                    cancelTask(currentJob);
                    currentJob = null;
                    inAction = false;
                    performingTask = false;
                }
            }
            // Reached after every branch that did not return, so the meeple picks its next
            // activity immediately after finishing.
            findSomethingToDo();
        }
        else
        {
            // Someone stands on the construction cell. Progress is still bumped and the task
            // dropped with a reason, so another meeple or a later call can retry it.
            getJob(currentJob).progress++;
            dropTask("Construction site blocked");
            findSomethingToDo();
        }
    }
}
