/*
 * Runs one crew member's life: needs, mood, injuries, task dropping, suiting and death. needClock
 * reruns itself every 1.2 seconds while the meeple is alive. Each run updates oxygen, stamina,
 * hunger, hygiene, stress and station-beauty mood, and may drop the current job, start sleep or
 * kill the meeple. mood() is the main channel for happiness changes. It clamps happiness to
 * 0..100, writes a coloured line to the capped log and sometimes queues a moodlet for the speech
 * bubble. Injuries live in injuries[placement][part] lists; checkWounds turns them into a score
 * that can cause pain, unconsciousness or death. Death notifies nearby meeples in the same area.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public partial class meeple : MonoBehaviour
{
    /// <summary>
    /// Clears the job's list of meeples that failed to reach it after the delay, so they may try it
    /// again. A null job is ignored.
    /// </summary>
    IEnumerator resetJobMemory(job num, float delay = 30)
    {
        yield return new WaitForSeconds(delay);
        if (num != null)
        {
            num.noPathID.Clear();
        }
    }

    /// <summary>
    /// Gives up the current job. This meeple is recorded as unable to reach it; if every meeple of
    /// that role has now failed, the job is suspended, otherwise the failure record is cleared
    /// after 30 seconds. The job's assigned count drops by one and the meeple returns to an idle
    /// pose.
    /// </summary>
    public void dropTask(string msg = "null")
    {
        msg = locHandler.getMeeptranslation(msg);
        if(role == 10)
        {
            Debug.Log("Doctor dropped task");
        }
        if (currentJob != null)
        {
            //make sure id is valid
            if (isValidID(currentJob))
            {
                // The duplicate check keeps noPathID a set of distinct IDs, so its size can be
                // compared with the role's headcount below.
                bool isContained = jobs[currentJob.role][currentJob.pos][currentJob.index].noPathID.Contains(meepID);

                if (!isContained)
                {
                    jobs[currentJob.role][currentJob.pos][currentJob.index].noPathID.Add(meepID);
                }

                // Counts every meeple whose role matches the job's role, this one included.
                int jobCount = 0;
                for (int a = 0; a < meeps.Count; a++)
                {
                    if (meeps[a].role == currentJob.role)
                        jobCount++;
                }

                // Example: three meeples have the job's role and this ID makes the third entry, so
                // 3 == 3 and the job is suspended. With only two entries the list is instead wiped
                // after 30 seconds.
                if (jobs[currentJob.role][currentJob.pos][currentJob.index].noPathID.Count == jobCount)
                {
                    runTimeLog.self.log("job suspended: unreachable", currentJob.pos);
                    suspendTask(currentJob, 0);
                }
                else
                {
                    StartCoroutine(resetJobMemory(jobs[currentJob.role][currentJob.pos][currentJob.index], 30));
                }

                // Releases this meeple's claim on the job slot.
                jobs[currentJob.role][currentJob.pos][currentJob.index].assigned--;

                // Updates the job cell at the job's position now that its assignment or suspension
                // has changed.
                playerBuilder.self.updateJobCell(currentJob.pos.x, currentJob.pos.y, currentJob.pos.z);
                if (msg != "null")
                {
                    runTimeLog.self.log(meepName + " " + locHandler.getMeeptranslation("dropped task:") + " " + msg,currentJob.pos);
                }
            }
            // The idle pose depends on the suit: "flyidle" when suited, "idle" otherwise, facing
            // the last direction.
            currentJob = null;
            performingTask = false;
            if (!suited)
            {
                PlayAnim("idle", lastDirection, false, true, 10);
            }
            else
            {
                PlayAnim("flyidle", lastDirection, false, true, 10);
            }
        }
        // Cleared again here so the flag is reset even when there was no job to drop.
        performingTask = false;
    }

    /// <summary>
    /// Halts any running path and clears the stored coroutine handle, which lets move() start a
    /// fresh idle walk.
    /// </summary>
    public void StopPathing()
    {
        inAction = false;
        pathing = false;
        if (pathingCoroutine != null)
        {
            StopCoroutine(pathingCoroutine);
        }
        pathingCoroutine = null;
    }

    /// <summary>
    /// True when any cell from cord.adjacentsInArray around p holds an item whose ID is in checks.
    /// </summary>
    bool adjacentToItem(List<int> checks)
    {
        cord[] adjacents = cord.adjacentsInArray(p, false);
        for (int a = 0; a < adjacents.Length; a++)
        {
            if (checks.Contains(playerBuilder.getItemID(adjacents[a])))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Same scan as adjacentToItem, but returns the first matching cell. With no match it returns
    /// (-1,-1,-1), which callers must test for.
    /// </summary>
    cord adjacentToItemCord(List<int> checks)
    {
        cord[] adjacents = cord.adjacentsInArray(p, false);
        for (int a = 0; a < adjacents.Length; a++)
        {
            if (checks.Contains(playerBuilder.getItemID(adjacents[a])))
            {
                return adjacents[a];
            }
        }
        return new cord(-1, -1, -1);
    }

    /// <summary>
    /// Dresses in the suit. The meeple faces the direction derived from the rotation of the item at
    /// p (itemRotation is indexed z, x, y). inAction stays true for the 0.5-second animation, and
    /// after that suited is set. Role 9 then looks for an enemy.
    /// </summary>
    IEnumerator getSuited()
    {
        Track("SUITING UP");
        inAction = true;
        int rotation = playerBuilder.itemRotation[p.z, p.x, p.y];
        int d = convertRotationToDirection(rotation);
        lastDirection = d;
        PlayAnim("suit", d, false);
        PlaySound("Meeple/dressing");

        yield return new WaitForSeconds(0.5f);

        suited = true;
        inAction = false;

        if (role == 9)
        {
            lookForEnemy();
        }
    }

    /// <summary>
    /// Undresses over 0.25 seconds. idle() runs before suited is cleared, and role 9 looks for an
    /// enemy afterwards as in getSuited.
    /// </summary>
    IEnumerator getUnsuited()
    {
        Track("UNSUITING");
        inAction = true;
        int rotation = playerBuilder.itemRotation[p.z, p.x, p.y];
        int d = convertRotationToDirection(rotation);
        lastDirection = d;
        PlayAnim("unsuit", d, false);
        PlaySound("Meeple/dressing");

        yield return new WaitForSeconds(0.25f);

        idle();
        suited = false;
        inAction = false;

        if (role == 9)
        {
            lookForEnemy();
        }
    }

    /// <summary>
    /// Starts an idle walk of up to max steps when no pathing coroutine is stored. If a handle is
    /// still stored while the meeple is not acting, tasking or pathing, each call adds one to
    /// doublePathingCount. The 11th such call stops the coroutine, clears the handle and realigns
    /// the position.
    /// </summary>
    public void move(int max = 4)
    {
        if (pathingCoroutine == null)
        {
            pathingCoroutine = idleWalk(max);
            StartCoroutine(pathingCoroutine);
        }
        else
        {
            //manualy stop the pathing coroutine after 10 relaunches
            if (inAction == false && performingTask == false && pathing == false)
            {
                doublePathingCount++;
                if (doublePathingCount > 10)
                {
                    doublePathingCount = 0;
                    StopCoroutine(pathingCoroutine);
                    pathingCoroutine = null;
                    reAlignPosition();
                }
            }
        }
    }

    /// <summary>
    /// One survival tick. It waits 1.2 seconds, applies every need, and then starts itself again
    /// unless the meeple is dead, so the rates below are per 1.2-second tick.
    /// </summary>
    IEnumerator needClock()
    {
        yield return new WaitForSeconds(1.2f);
        if (!suited)
        {
            bool oxygenLoss = false;

            // roomID is indexed [z, x, y]. Room 0 while flagged indoors is reported to both the
            // debug log and the runtime log.
            int space = playerBuilder.roomID[p.z, p.x, p.y];

            if (space == 0 && indoors && !dead)
            {
                Debug.Log("room == 0 for meeple " + meepName + " - x:" + p.x + " y:" + p.y + " z:" + p.z);
                runTimeLog.self.log("BUG DETECTED!!! - x:" + p.x + " y: " + p.y + " z: " + p.z);
            }

            // roomOxygen is a room percentage. The meeple's own oxygen meter is compared with it
            // divided by ten, so a 60% room supports a meter of 6.
            int roomOxygen = playerBuilder.GetRoomOxygenPercentage(space);

            if (roomOxygen < 100)
            {
                // Breathing in: the meeple takes one unit of the room's oxygen store and one point
                // of station oxygen production. Example: in a 60% room with a meter of 5, 5 <= 6
                // holds.
                if (oxygen <= roomOxygen / 10f)
                {
                    if (playerBuilder.roomOxygen[space] > 0)
                    {
                        playerBuilder.roomOxygen[space] -= 1;
                        playerBuilder.self.oxygenProduction--;
                    }

                    // This check uses the raw percentage rather than the tenth, so in the 60% room
                    // the meter rises from 5 to 6. choking resets only when the room is above 1%.
                    if (oxygen <= roomOxygen)
                    {
                        oxygen++;
                        if (roomOxygen > 1)
                        {
                            choking = 0;
                        }
                    }

                    // Research 47 lets a full meter (above 9) build a breather reserve of up to
                    // 100. The reserve is spent before the meter falls.
                    if (oxygen > 9 && breather < 100 && builderUI.isResearchComplete(47))
                    {
                        breather++;
                    }

                }
                else if (oxygen > roomOxygen / 10f)
                {
                    // Example: in a 30% room with a meter of 5, 5 > 3. One breather point is used,
                    // or if none are left the meter falls to 4 and a loss is flagged.
                    if (breather > 0)
                    {
                        breather--;
                    }
                    else
                    {
                        oxygen--;
                        oxygenLoss = true;
                    }
                }
            }

            if (oxygenLoss)
            {
                // These equality checks only run on a tick that lowered the meter, so each level's
                // penalty fires once per step down.
                if (oxygen == 4)
                {
                    mood(-1, "Dizzy from low oxygen");
                }
                else if (oxygen == 2)
                {
                    newMood(22);
                    mood(-3, "Difficulty breathing");
                }
                else if (oxygen == 1)
                {
                    newMood(17);
                    mood(-5, "Gasping for air");
                }
                else if (oxygen == 0)
                {
                    newMood(19);
                    mood(-10, "Asphyxiating");
                    tipHandler.addAlert("Asphyxiation", meepName + " seems to be asphyxiating. Dont worry, it'll all be over soon... if you don't do anything about it that is.");
                    runTimeLog.self.log(meepName + " " + locHandler.getMeeptranslation("is asphyxiating"), p);
                }

                if (oxygen < 5)
                {
                    // Below 5, an idle meeple looks for the room with the highest oxygen
                    // percentage above the current one. bestSpot starts at 0, so only rooms above
                    // 0% qualify.
                    bool foundHighSpot = false;
                    int highSpot = -1;
                    int bestSpot = 0;
                    if (inAction == false && pathing == false && performingTask == false && gettingNeed == false)
                    {
                        for (int a = 0; a < playerBuilder.roomOxygen.Count; a++)
                        {
                            int compareOxygen = playerBuilder.GetRoomOxygenPercentage(a);
                            if (compareOxygen > roomOxygen && compareOxygen > bestSpot)
                            {
                                highSpot = a;
                                bestSpot = compareOxygen;
                                foundHighSpot = true;
                            }
                        }
                    }

                    if (foundHighSpot == true)
                    {
                        // The list stores indexes into the target room's cell list, and a random
                        // walkable one becomes the walk target.
                        List<int> freeSpaceList = new List<int>();
                        for (int a = 0; a < playerBuilder.rooms[highSpot].Count; a++)
                        {
                            if (pathfinding.checkCellWalkable(playerBuilder.rooms[highSpot][a]))
                            {
                                freeSpaceList.Add(a);
                            }
                        }

                        if (freeSpaceList.Count > 0)
                        {
                            cord newTarget = playerBuilder.rooms[highSpot][freeSpaceList[UnityEngine.Random.Range(0, freeSpaceList.Count)]];
                            goToCell(newTarget, false, true);
                        }
                    }
                }
            }
            else if (roomOxygen >= 100 && playerBuilder.roomOxygen[space] > 0)
            {
                playerBuilder.roomOxygen[space] -= 1;
            }
            if (oxygen == 0)
            {
                // choking counts consecutive ticks at zero oxygen. The check is an equality, so
                // death fires once, at the 20th tick (about 24 seconds).
                choking++;
                if (choking == 20)
                {
                    mood(-100, "Suffocated");
                    PlayAnim("suffocate", -1, false);
                    Track("SUFFOCATING");
                    die();
                    tipHandler.addAlert("Suffocation", meepName + " suffocated due to a lack of oxygen. I hope that wasnt intentional.");
                    runTimeLog.self.log(meepName + " " + locHandler.getMeeptranslation("died of asphyxiation"), p);
                }
            }
        }
        else
        {
            // A suited meeple always has a full meter.
            oxygen = 10;
        }

        // Tiredness drops by one every 5 + strengthTrait ticks; with strengthTrait 2 that is every
        // 7 ticks, about 8.4 seconds.
        _staminatick += 1;

        if (_staminatick == 5 + strengthTrait)
        {
            tiredness -= 1;
            _staminatick = 0;
            // Standing on a medical-bed item keeps tiredness at 50 or more.
            if (builderUI.medicalBed.Contains(playerBuilder.getItemID(p)) && tiredness < 50)
            {
                tiredness = 50;
            }
            if (sleepDelay > 0)
            {
                sleepDelay -= 1;
            }
            //stamina is zero, find a bed

            if (tiredness <= 0)
            {
                // With no stamina left, the meeple goes to sleep only if it is free. The -10 mood
                // applies on every stamina step until tiredness recovers.
                if (!inAction && !performingTask)
                {
                    StartCoroutine(goToSleep());
                }
                mood(-10, "Exhaustion");
            }
            else if (tiredness < 16)
            {
                if (currentJob != null)
                {
                    dropTask("Desperately need sleep");
                }
            }
            else if (tiredness > 100)
            {
                mood(10, "Well rested");
                tiredness = 100;
            }


        }

        // Every 5 ticks (6 seconds) the slower needs update. Every 20 of those (about 2 minutes)
        // stress is updated.
        _tick += 1;

        if (_tick == 5)
        {
            if (indoors && suited && playerBuilder.getCellID(p) == 0)
            {
                indoors = false;
                runTimeLog.self.log("!!!BUG DETECTED!!! Meeple incorrectly has indoor tag");
            }

            _tenthtick += 1;
            if (_tenthtick == 20)
            {
                _tenthtick = 0;

                // The cast truncates toward zero. Happiness 10 gives 4. Happiness 45 gives 0,
                // which becomes (0+1)*2 = 2. Happiness 80 gives -3, which becomes (-3+1)*2 = -4,
                // so stress falls.
                int need = (int)((50 - happiness) / 10f);
                if (need <= 0)
                {
                    need = (need + 1)*2;
                }

                // Confidence reduces a positive need but never below 1: need 4 with
                // confidenceTrait 3 becomes 2. Only confidenceTrait above 3 turns a need of
                // exactly 1 into 0.
                if (need > 1)
                {
                    need -= (confidenceTrait - 1);
                    if (need < 1)
                    {
                        need = 1;
                    }
                }else if(confidenceTrait > 3 && need == 1)
                {
                    need = 0;
                }

                stress += need;
                // At the cap, breakCount grows by one for each stress step spent there.
                if (stress >= 100)
                {
                    stress = 100;
                    breakCount++;
                }

                // The warning band 51..54 means the moderate warning only appears while stress
                // passes through that range.
                if (stress > 50 && stress < 55)
                {
                    tipHandler.addWarning("Moderate Stress",
                        "One or more of your meeple are suffering from moderate stress levels.");
                }
                else if (stress > 90)
                {
                    tipHandler.addAlert("Severe Stress",
                        "One or more of your meeple are suffering from severe stress. They're on the verge of losing their marbles!");
                }
                if (stress < 0)
                {
                    stress = 0;
                }
            }

            _tick = 0;
            // Hunger falls and hygiene rises by one every 6 seconds. At hygiene above 99 indoors,
            // a mess is spawned and hygiene drops by 20.
            hunger -= 1;
            hygiene += 1;

            if (hygiene > 99 && indoors)
            {
                spawnPoop();
                hygiene -= 20;
            }

            if (foodDelay > 0)
            {
                foodDelay -= 1;
            }

            if (cleanDelay > 0)
            {
                cleanDelay -= 1;
            }

            if (medicalDelay > 0)
            {
                medicalDelay -= 1;
            }

            // Starvation death needs hunger at exactly 0 while starving has reached exactly 100.
            if (hunger == 0 && starving == 100)
            {
                mood(-100, "Starved to death");
                if (indoors)
                {
                    PlayAnim("starve", -1, false);
                }
                else
                {
                    PlayAnim("starvesuit", -1, false);
                }

                die();
                tipHandler.addAlert("Starvation", meepName + " starved to death. It was inevitable.");
                runTimeLog.self.log(meepName + " " + locHandler.getMeeptranslation("starved to death"), p);
            }
            else if (hunger < 10)
            {
                if (hunger < 1)
                {
                    starving += 1;
                }
                mood(-30, "Starving");
                if (currentJob != null)
                {
                    dropTask("Starving");
                }
                else
                {
                    if (starving % 5 == 0)
                    {
                        tipHandler.addAlert("Starving", meepName + " is starving. They don't have long before... well... you know.");
                        runTimeLog.self.log(meepName + " " + locHandler.getMeeptranslation("is starving"), p);
                    }
                }
            }
            else if (hunger == 20)
            {
                mood(-25, "Weak from hunger");
                if (currentJob != null)
                {
                    dropTask("Desperately need food");
                }
            }
            else if (hunger == 30)
            {
                mood(-10, "Hungry");
                if (currentJob != null)
                {
                    dropTask("Need to eat");
                }
            }

            // Station value sets a mood step. Example: 150 is above 100 but not above 200, so the
            // meeple gets +10 "Pleasant station". Zero or less gives -20.
            if (!suited && !beautyWait)
            {
                if (playerBuilder.stationValue > 500)
                {
                    mood(50, "Breathtaking station");
                }
                else if (playerBuilder.stationValue > 300)
                {
                    mood(30, "Grand station");
                }
                else if (playerBuilder.stationValue > 200)
                {
                    mood(20, "Beautiful station");
                }
                else if (playerBuilder.stationValue > 100)
                {
                    mood(10, "Pleasant station");
                }
                else if (playerBuilder.stationValue > 50)
                {
                    mood(5, "Decent station");
                }
                else if (playerBuilder.stationValue > 30)
                {
                    mood(2, "Adequate station");
                }
                else if (playerBuilder.stationValue > 20)
                {
                    mood(1, "Quaint station");
                }
                else if (playerBuilder.stationValue > 10)
                {
                    mood(-5, "Poor station");
                }
                else if (playerBuilder.stationValue > 0)
                {
                    mood(-10, "Miserable station");
                }
                else
                {
                    mood(-20, "Hideous station");
                }
                StartCoroutine(environmentalAwareness());

            }
        }

        if (dead != true)
        {
            // Reschedules the next tick. The open stats list is refreshed only when it shows this
            // meeple and nothing is selected.
            StartCoroutine(needClock());

            if (builderUI.self.meepMenuStats.activeSelf && builderUI.self.lastSelectedMeep == meeps.IndexOf(this))
            {
                if (inputDetector.selected == false)
                {
                    builderUI.self.refreshListOfMeeple();
                }
            }
        }
    }

    /// <summary>
    /// Applies a smell mood at most once per 45-second cooldown; calls during the cooldown are
    /// ignored.
    /// </summary>
    public void odour(int happinessEffect, string msg)
    {
        if (odourWait == true)
        {
            return;
        }

        mood(happinessEffect, msg);
        StartCoroutine(odourCooldown());
    }

    IEnumerator odourCooldown()
    {
        odourWait = true;
        yield return new WaitForSeconds(45);
        odourWait = false;
    }

    /// <summary>
    /// Adds num to happiness after trait adjustments and clamps the result to 0..100. The change is
    /// written to the log in lime, red or white by its sign, with a 50% chance of a moodlet. Trait
    /// 13 takes precedence over trait 10: with trait 13, -3 becomes -2 and 0 becomes +1, which is
    /// then logged as positive.
    /// </summary>
    public void mood(int num, string reason)
    {
        reason = locHandler.getMeeptranslation(reason);
        if (miscTraits.Contains(13))
        {
            num += 1;
        }
        else if (miscTraits.Contains(10))
        {
            num -= 1;
        }

        happiness += num;

        if (happiness > 100)
        {
            happiness = 100;
        }
        else if (happiness < 0)
        {
            happiness = 0;
            // Reaching zero unlocks unique stat 3 once no meeple has happiness above 20.
            if (!achievements.stats.unique[3])
            {
                bool unhappyAll = true;
                for (int a = 0; a < meeps.Count; a++)
                {
                    if (meeps[a].happiness > 20)
                    {
                        unhappyAll = false;
                        break;
                    }
                }
                if (unhappyAll)
                {
                    achievements.stats.unique[3] = true;
                }
            }
        }
        else if (happiness > 50)
        {
            // Only a value above 50 that did not exceed the cap resets breakCount.
            breakCount = 0;
        }

        StringBuilder moodLog = new StringBuilder();
        if (num > 0)
        {
            moodLog.Append("<color=lime>").Append(reason).Append("</color>");

            // Random.Range(0, 2) returns 0 or 1, so half of changes show a moodlet: 2 or 0 for
            // gains, 3 or 1 for losses, with the larger icon when the size is above 4.
            if (UnityEngine.Random.Range(0, 2) == 0)
            {
                if (num > 4)
                {
                    newMood(2);
                }
                else
                {
                    newMood(0);
                }
            }
        }
        else if (num < 0)
        {
            moodLog.Append("<color=red>").Append(reason).Append("</color>");

            if (UnityEngine.Random.Range(0, 2) == 0)
            {
                if (num < -4)
                {
                    newMood(3);
                }
                else
                {
                    newMood(1);
                }
            }

            // Tip 3 appears when a loss leaves happiness below 30.
            if (happiness < 30)
            {
                tipHandler.addTip(3);
            }
        }
        else
        {
            moodLog.Append("<color=white>").Append(reason).Append("</color>");
        }

        addLineToLog(moodLog.ToString());
    }

    /// <summary>
    /// Adds a neutral, translated white line to the meeple's log.
    /// </summary>
    public void newLog(string msg)
    {
        StringBuilder moodLog = new StringBuilder();
        msg = locHandler.getMeeptranslation(msg);
        moodLog.Append("<color=white>").Append(msg).Append("</color>");
        addLineToLog(moodLog.ToString());
    }

    /// <summary>
    /// Keeps the log at 99 lines at most; adding a 100th removes the oldest.
    /// </summary>
    void addLineToLog(string msg)
    {
        meepLog.Add(msg);
        if (meepLog.Count > 99)
        {
            meepLog.RemoveAt(0);
        }
    }

    /// <summary>
    /// Queues up to 8 moodlets; once Count exceeds 7, new ones are dropped, as they are when dead
    /// or unconscious. Every call starts showMood, but only one display chain runs, because
    /// showMood exits while the bubble is visible.
    /// </summary>
    public void newMood(int num)
    {
        if (moodQueue.Count > 7 || dead == true || unconscious == true)
        {
            return;
        }
        moodQueue.Add(num);
        StartCoroutine(showMood());
    }

    /// <summary>
    /// Shows the oldest queued moodlet for 2 seconds, then hides it and chains to the next one.
    /// </summary>
    IEnumerator showMood()
    {
        if (speechBubble.activeSelf == true || moodQueue.Count == 0)
        {
            yield break;
        }

        speechIcon.sprite = sprites.moodlet[moodQueue[0]];
        moodQueue.RemoveAt(0);

        speechBubble.SetActive(true);

        yield return new WaitForSeconds(2);

        // If the meeple is conversing when the 2 seconds end, the bubble stays up and the chain
        // stops. Remaining moodlets wait for a later newMood call that finds the bubble hidden.
        if (conversing == false)
        {
            speechBubble.SetActive(false);
            if (moodQueue.Count > 0 && dead == false && unconscious == false)
            {
                StartCoroutine(showMood());
            }
        }
    }

    /// <summary>
    /// mood is -25 + 2*confidenceTrait: confidenceTrait 3 gives -19, which is logged, and stress
    /// rises by 19. Stress uses the value before trait adjustments inside mood(). Role 9 with
    /// confidenceTrait above 3 is unaffected.
    /// </summary>
    public void witnessDeath(string deathee)
    {
        int mood = -25 + confidenceTrait * 2;
        if (confidenceTrait > 3 && role == 9)
        {
            mood = 0;
        }
        this.mood(mood, "Witnessed " + deathee + " die");
        stress -= mood;
        newMood(13);
    }

    /// <summary>
    /// Kills the meeple. Any other meeple closer than distance 4 in the same areaID witnesses the
    /// death. Then all activity flags are cleared and the fade-out starts.
    /// </summary>
    public void die()
    {
        StopPathing();
        aud.Stop();
        builderUI.editRenown(-10);

        int rgn = playerBuilder.areaID[p.z, p.x, p.y];

        for (int a = 0; a < meeps.Count; a++)
        {
            if (cord.distance(meeps[a].p, p) < 4)
            {
                if (playerBuilder.areaID[meeps[a].p.z, meeps[a].p.x, meeps[a].p.y] == rgn)
                {
                    if (meeps[a] != this)
                        meeps[a].witnessDeath(meepName);
                }
            }
        }

        speechBubble.SetActive(false);
        // dead is set before dropTask, so the job is still released. From here PlayAnim accepts
        // only the death clips.
        dead = true;
        dropTask("dead");
        inAction = false;
        pathing = false;
        pathingCoroutine = null;
        performingTask = false;
        gettingNeed = false;
        StartCoroutine(fadeAway());

    }

    /// <summary>
    /// Research 4 gives a 50% miss, and a pillbox misses 90% of the rest, so with both a hit lands
    /// 5% of the time. A hit vaporises with 1/10 chance; otherwise 1/3 of the remainder (30% of
    /// hits) gives the minor wound, and the rest (60%) the laser wound.
    /// </summary>
    public void getShot()
    {
        if (!dead)
        {
            newLog("Got shot by a laser");
            bool missed = false;
            if (builderUI.isResearchComplete(4))
            {
                missed = (UnityEngine.Random.Range(0, 2) == 0);
            }

            if (inPillbox && !missed)
            {
                missed = UnityEngine.Random.Range(0, 10) != 0;
            }

            if (!missed)
            {
                if (UnityEngine.Random.Range(0, 10) == 0)
                {
                    runTimeLog.self.log(meepName + " " + locHandler.getMeeptranslation("was vaporised"), p);
                    spawnPoop();
                    die();
                    // This clip plays after die() because "incinerate" is on PlayAnim's list for
                    // dead meeples.
                    PlayAnim("incinerate", -1, false);
                }
                else if (UnityEngine.Random.Range(0, 3) == 0)
                {
                    // Strength softens the penalty: strengthTrait 2 turns -5 into -4 here, and -10
                    // into -7 in the laser-wound branch.
                    mood(-5 + (strengthTrait - 1), "Bothersome wound");
                    newInjuryType(11, -1, -1);
                    newMood(13);
                    voice.PlayOneShot((AudioClip)Resources.Load("Audio/Meeple/grunts/grunt" + UnityEngine.Random.Range(0, 5)));
                }
                else
                {
                    mood(-10 + (strengthTrait + strengthTrait - 1), "Laser wound");
                    newInjuryType(12, -1, -1);
                    newMood(16);
                }
            }
            else
            {
                newLog("Body armor absorbed laser");
            }

            // Roles 9 and 7, and meeples already on a path, do not panic.
            if (role != 9 && role != 7 && !pathing)
            {
                panicMove();
            }
        }
    }

    /// <summary>
    /// Uses a random entry of range as the placement. An empty range adds no injury.
    /// </summary>
    public void injuryRange(List<int> range, int severity = -1)
    {
        if (range.Count == 0)
        {
            return;
        }
        int displace = range[UnityEngine.Random.Range(0, range.Count)];

        newInjury(severity, displace);
    }
    /// <summary>
    /// Uses a random entry of range as the injury type, with random severity, placement and part.
    /// An empty range adds no injury.
    /// </summary>
    public void injuryRangeType(List<int> range)
    {
        if (range.Count == 0)
        {
            return;
        }
        int displace = range[UnityEngine.Random.Range(0, range.Count)];

        newInjury(-1, -1, -1, displace);
    }

    /// <summary>
    /// Adds an injury of a known type. Placement is random in 0..5, part is random within that
    /// placement's body parts, and heal time comes from injuryHealTime. checkWounds may kill the
    /// meeple, so injury jobs are only updated if it survives.
    /// </summary>
    public void newInjuryType(int type, int placement = -1, int part = -1)
    {
        if (placement == -1)
        {
            placement = UnityEngine.Random.Range(0, 6);
        }

        if (part == -1)
        {
            part = UnityEngine.Random.Range(0, bodyPartNames[placement].Count);
        }

        injury newInjury = new injury(injuryHealTime[type], type, placement, part);

        injuries[placement][part].Add(newInjury);
        checkWounds();
        if (!dead)
        {
            updateInjuryJobs();
        }
    }

    /// <summary>
    /// Builds the same injury as newInjuryType without storing it or touching any meeple.
    /// </summary>
    public static injury CreateInjuryType(int type, int placement = -1, int part = -1)
    {
        if (placement == -1)
        {
            placement = UnityEngine.Random.Range(0, 6);
        }

        if (part == -1)
        {
            part = UnityEngine.Random.Range(0, bodyPartNames[placement].Count);
        }

        injury newInjury = new injury(injuryHealTime[type], type, placement, part);
        return newInjury;
    }

    /// <summary>
    /// Adds an injury and always raises the alert. Severity is major with a 1 in 5 chance, and a
    /// missing type is drawn from the minor or major list to match the severity.
    /// </summary>
    public void newInjury(int severity = -1, int placement = -1, int part = -1, int type = -1)
    {
        tipHandler.addAlert("Injury", meepName + " has been injured. Some types of injuries require medical treatment which require a Doctor and Medicine to treat.");

        if (placement == -1)
        {
            placement = UnityEngine.Random.Range(0, 6);
        }

        if (severity == -1)
        {
            int req = UnityEngine.Random.Range(0, 5);
            if (req == 0)
            {
                severity = 1;
            }
            else
            {
                severity = 0;
            }
        }

        if (part == -1)
        {
            part = UnityEngine.Random.Range(0, bodyPartNames[placement].Count);
        }

        if (type == -1)
        {
            type = severity == 0 ? minorInjuries[UnityEngine.Random.Range(0, minorInjuries.Count)] : majorInjuries[UnityEngine.Random.Range(0, majorInjuries.Count)];
        }

        injury newInjury = new injury(injuryHealTime[type], type, placement, part);

        injuries[placement][part].Add(newInjury);
        checkWounds();
        if (!dead)
        {
            updateInjuryJobs();
        }
    }

    //for generating meeps
    public static void spawnMeeple(cord spawnHere, generatedStats stats)
    {
        Vector3 pos = playerBuilder.getCellPosition(spawnHere.x, spawnHere.y, spawnHere.z);
        pos.z -= 0.005f;
        GameObject newMeeple = Instantiate(builderUI.self.meeplePrefab, pos, Quaternion.identity, playerBuilder.self.mainObjectParent);

        meeple meepScript = newMeeple.GetComponent<meeple>();
        meepScript.p.x = spawnHere.x;
        meepScript.p.y = spawnHere.y;
        meepScript.p.z = spawnHere.z;

        int max = 0, maxRole = 0;
        for(int a = 0; a < stats.skills.Length; a++)
        {
            if (stats.skills[a] > max)
            { max = stats.skills[a]; maxRole = a; }
        }

        meepScript.role = maxRole;
        meepScript.addStats(stats);
    }

    /// <summary>
    /// Static form of newInjury's random choices. It returns the injury without storing it and
    /// without an alert.
    /// </summary>
    public static injury CreateInjury(int severity = -1, int placement = -1, int part = -1, int type = -1)
    {
        if (placement == -1)
        {
            placement = UnityEngine.Random.Range(0, 6);
        }

        if (severity == -1)
        {
            int req = UnityEngine.Random.Range(0, 5);
            if (req == 0)
            {
                severity = 1;
            }
            else
            {
                severity = 0;
            }
        }

        if (part == -1)
        {
            part = UnityEngine.Random.Range(0, bodyPartNames[placement].Count);
        }

        if (type == -1)
        {
            type = severity == 0 ? minorInjuries[UnityEngine.Random.Range(0, minorInjuries.Count)] : majorInjuries[UnityEngine.Random.Range(0, majorInjuries.Count)];
        }

        injury newInjury = new injury(injuryHealTime[type], type, placement, part);

        return newInjury;
    }

    /// <summary>
    /// The clip is started before die(), and "suffocate" is also allowed after death.
    /// </summary>
    public void suffocate()
    {
        PlayAnim("suffocate", -1, false);
        die();
    }

    /// <summary>
    /// Removes the meeple outright: the renown loss is larger, there are no witnesses and no fade.
    /// The meeple leaves meeps, which is reindexed before the object is destroyed.
    /// </summary>
    public void dieAndRemove(string reason = "dead")
    {
        builderUI.editRenown(-20);
        dead = true;
        dropTask(reason);
        inAction = false;
        pathing = false;
        pathingCoroutine = null;
        performingTask = false;
        gettingNeed = false;
        meeps.Remove(this);
        reIndexMeeps();
        Destroy(gameObject);
    }

    IEnumerator poop(float delay)
    {
        yield return new WaitForSeconds(delay);
        spawnPoop();
    }

    /// <summary>
    /// Hygiene check that restarts itself every 90 seconds. Trait 6 always schedules a mess and is
    /// only bothered above 90. Trait 7 never makes one but takes heavy penalties from 50 up. Others
    /// make one with 1 in 4 chance.
    /// </summary>
    IEnumerator poopClock()
    {
        if (miscTraits.Contains(6))
        {
            if (hygiene > 90)
            {
                mood(-1, "Bothered by current hygiene");
            }
            StartCoroutine(poop(UnityEngine.Random.Range(0.1f, 2.1f)));
        }
        else if (miscTraits.Contains(7))
        {
            if (hygiene > 90)
            {
                mood(-40, "Mortified by current hygiene");
            }
            else if (hygiene > 70)
            {
                mood(-20, "Repulsed by current hygiene");
            }
            else if (hygiene > 50)
            {
                mood(-5, "Feeling unclean");
            }
        }
        else
        {
            if (UnityEngine.Random.Range(0, 4) == 0)
            {
                StartCoroutine(poop(UnityEngine.Random.Range(0.1f, 2.1f)));
            }
            if (hygiene > 90)
            {
                mood(-15, "Disgusted by current hygiene");
            }
            else if (hygiene > 70)
            {
                mood(-5, "Feeling unclean");
            }
        }
        yield return new WaitForSeconds(90);
        StartCoroutine(poopClock());
    }

    public void spawnPoop()
    {
        // Only an indoor, living meeple on a walkable cell adds mess. An existing type-5 job at p
        // gains 3 progress while below 50: 48 becomes 51, which then stops growing. Otherwise a
        // new job is added.
        if (indoors && !dead)
        {
            if (!checkCellWalkable(p.z, p.x, p.y))
            {
                return;
            }

            bool isThere = isJobHere(p, 5);
            if (isThere == true)
            {
                job getJob = getFirstJob(p, 5);
                if (getJob.progress < 50)
                {
                    getJob.progress += 3;
                }
            }
            else
            {
                addJob(new job(p, 5, 3, 5, 5, 0));
            }
            playerBuilder.self.updateJobCell(p.x, p.y, p.z);
        }
    }

    /// <summary>
    /// Spawns mob type 6 at the meeple's cell and removes the meeple through dieAndRemove.
    /// </summary>
    void homicidal()
    {
        playerBuilder.self.spawnMob(6, p);
        tipHandler.addAlert("Homocidal", meepName + " has cracked due to high amounts of stress. Why on earth did you give that meeple a gun?!.");
        runTimeLog.self.log(meepName + " " + locHandler.getMeeptranslation("is homicidal"));
        newLog("Become homicidal");
        dieAndRemove("murderous rampage");
    }

    /// <summary>
    /// Runs woundsTick every 50 seconds until the meeple dies.
    /// </summary>
    IEnumerator healingClock()
    {
        yield return new WaitForSeconds(50);
        if (dead != true)
        {
            woundsTick();
            StartCoroutine(healingClock());
        }
    }

    /// <summary>
    /// The loops go placement, then part, then entry. The result is true when any injury is neither
    /// healing nor untreatable.
    /// </summary>
    public bool hasUntreated()
    {
        for (int body = 0; body < injuries.Length; body++)
        {
            for (int placement = 0; placement < injuries[body].Count; placement++)
            {
                for (int severity = 0; severity < injuries[body][placement].Count; severity++)
                {
                    if (injuries[body][placement][severity].healing == false && injuryTreatable[injuries[body][placement][severity].type])
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Each tick, only the first injury that is healing or untreatable makes progress, because skip
    /// blocks the rest. Injuries that are treatable but untreated worsen instead.
    /// </summary>
    void woundsTick()
    {
        bool skip = false;
        for (int body = 0; body < injuries.Length; body++)
        {
            for (int placement = 0; placement < injuries[body].Count; placement++)
            {
                for (int severity = 0; severity < injuries[body][placement].Count; severity++)
                {
                    //can be healed naturally or untreated
                    if (injuries[body][placement][severity].healing == true || !injuryTreatable[injuries[body][placement][severity].type])
                    {
                        if (skip == false)
                        {
                            skip = true;
                            // A medical bed at p triples the rate. Example: progress 4 on a bed
                            // becomes 1 and stays, then is removed on the next tick. An infected
                            // injury heals only on half of its ticks.
                            int speed = 1;
                            if (playerBuilder.medicalBeds.Contains(p))
                            {
                                speed = 3;
                            }

                            if (injuries[body][placement][severity].infected)
                            {
                                if (UnityEngine.Random.Range(0, 2) == 0)
                                {
                                    injuries[body][placement][severity].progress -= speed;
                                }
                            }
                            else
                            {
                                injuries[body][placement][severity].progress -= speed;
                            }

                            if (injuries[body][placement][severity].progress < 1)
                            {
                                injuries[body][placement].Remove(injuries[body][placement][severity]);
                            }
                            else if (UnityEngine.Random.Range(0, 5) == 0)//reset healing
                            {
                                // Even when not cleared, a healing injury has a 1 in 5 chance per
                                // tick to need treatment again.
                                injuries[body][placement][severity].healing = false;
                            }
                        }
                    }
                    else
                    {
                        // Untreated injuries grow up to 10 progress. After that, an open wound has
                        // a 1 in 20 chance per tick of infection.
                        if (injuries[body][placement][severity].progress < 10)
                        {
                            injuries[body][placement][severity].progress += 1;
                        }
                        else if (!injuries[body][placement][severity].infected)
                        {
                            //infections
                            if (injuryIsOpenWound[injuries[body][placement][severity].type])
                            {
                                if (UnityEngine.Random.Range(0, 20) == 0)
                                {
                                    injuries[body][placement][severity].infected = true;
                                    newLog("wounds became infected");
                                    tipHandler.addWarning("Infection", meepName + "'s wounds have become infected. This will worsen their health condition and cause a lot of distress if not dealt with.");
                                    runTimeLog.self.log(meepName + " " + locHandler.getMeeptranslation("wounds became infected"));
                                }
                            }
                        }
                    }

                }
            }
        }
        checkWounds();
        makeJobForWounds();
    }

    /// <summary>
    /// Adds one role-10 job with this meeple as patient, only while something is untreated and no
    /// job for this patient already exists.
    /// </summary>
    public void makeJobForWounds()
    {
        if (hasUntreated())
        {
            bool alreadyFound = false;
            List<job> jobList = getJobs(10);
            for (int a = 0; a < jobList.Count; a++)
            {
                if (jobList[a].patient == this)
                {
                    alreadyFound = true;
                    break;
                }
            }

            if (alreadyFound == false)
            {
                addJob(new job(p, 10, 4, 0, 0, 0) { patient = this });
            }
        }
    }

    /// <summary>
    /// Scores wounds: minor 1 (+1 if infected), major 5 (+3 if infected). With strengthTrait 2,
    /// above 20 kills, above 15 knocks out, above 6 is great pain and above 2 minor pain. Example:
    /// two infected majors score 16, so the meeple collapses.
    /// </summary>
    void checkWounds()
    {
        int wounds = 0;
        for (int body = 0; body < injuries.Length; body++)
        {
            for (int placement = 0; placement < injuries[body].Count; placement++)
            {
                for (int severity = 0; severity < injuries[body][placement].Count; severity++)
                {
                    if (!injuries[body][placement][severity].major)
                    {
                        wounds += 1;
                        if (injuries[body][placement][severity].infected)
                        {
                            wounds++;
                        }
                    }
                    else
                    {
                        wounds += 5;
                        if (injuries[body][placement][severity].infected)
                        {
                            wounds += 3;
                        }
                    }
                }
            }
        }

        if (wounds > 10 + strengthTrait * 5)
        {
            PlayAnim("suffocate", lastDirection, false);
            die();
            tipHandler.addAlert("Death", meepName + " died of their wounds.");
            runTimeLog.self.log(meepName + " " + locHandler.getMeeptranslation("died from their wounds"));
        }
        else if (wounds > 5 + strengthTrait * 5 && !unconscious)
        {
            knockUnconscious(true, 20);
            mood(-15, "Collapsed from pain");
            tiredness -= 5;
        }
        else if (wounds > strengthTrait * 3)
        {
            mood(-8, "Suffering great pain");
            tiredness -= 2;
        }
        else if (wounds > strengthTrait)
        {
            mood(-2, "In minor pain");
            tiredness -= 1;
        }
        // A medical-bed item at p adds recovery mood whatever the score.
        if (builderUI.medicalBed.Contains(playerBuilder.getItemID(p)))
        {
            mood(5, "Recuperating");
        }
        currentWounds = wounds;
    }

    /// <summary>
    /// Does nothing inside a pillbox. When dead, only the death clips and "spin" may play.
    /// </summary>
    void PlayAnim(string clipName, int d = 0, bool loop = false, bool interrupt = true, int fps = 10)
    {
        if (inPillbox)
        {
            return;
        }
        //allow only a select number of animations to play if dead
        if (dead)
        {
            if (clipName != "incinerate" && clipName != "starve" && clipName != "starvefly" && clipName != "starvesuit" && clipName != "suffocate" && clipName != "spin")
                return;
        }
        meepleAnimator.Animate(ren, clipName, role, skin, d, loop, interrupt, fps);
    }

    /// <summary>
    /// Caches each loaded clip by its path under Audio/, so Resources.Load runs only on the first
    /// play of a clip.
    /// </summary>
    void PlaySound(string clip)
    {
        if (audioClips.ContainsKey(clip))
        {
            aud.PlayOneShot(audioClips[clip]);
        }
        else
        {
            AudioClip newClip = (AudioClip)Resources.Load("Audio/" + clip);
            audioClips.Add(clip, newClip);
            aud.PlayOneShot(newClip);
        }
    }
}
