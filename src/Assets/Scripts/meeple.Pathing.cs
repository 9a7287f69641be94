/*
 * Moves a meeple cell by cell along a path it is given, and handles the special moves into and out
 * of a pillbox and through an airlock. pathToLocation is a coroutine that walks indoors or flies
 * outdoors. It animates each cell over 0.02-second frames and updates the grid cell p after each
 * one, then checks tiredness and any combat target, either of which can end the walk early. The
 * pathing and inAction flags mark the meeple busy while a move runs, and pathToLocation refuses to
 * start while either is set. findSuit picks the nearest reachable suit location and hands the path
 * to goToCell. When a walk finishes with nothing else to do, pathToLocation may send a role-9
 * meeple back to its pillbox or start recreation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Networking;

public partial class meeple : MonoBehaviour
{
    /// <summary>
    /// Coroutine. path holds the cells to step into in order. end is the destination used only when
    /// path is empty. standOnCell decides whether the last path cell is entered or the meeple stops
    /// beside it.
    /// </summary>
    public IEnumerator pathToLocation(cord[] path, cord end, bool isTask, bool standOnCell, bool running = false)
    {
        // A meeple in its pillbox must leave it first. This call only starts the exit and the
        // requested path is not walked, so it has to be requested again afterwards.
        if (inPillbox)
        {
            StartCoroutine(exitPillbox());
            yield break;
        }
        // Stops two movement coroutines from driving the same transform and p at once.
        if(inAction || pathing)
        {
            Debug.Log("cannot pathToLocation - busy - id = " + meeps.IndexOf(this));
            yield break;
        }

        // Running is chosen when needs are dire or a target exists. It costs one tiredness point,
        // raises walkSpeed from 10 to 20 for the walk and climb animations, and halves the indoor
        // frames per cell below.
        int walkSpeed = 10;
        if (!running)
        {
            if (checkNeeds() != 0 && direNeeds())
            {
                running = true;
            }
        }
        if(!running)
        {
            if (target != null)
            {
                running = true;
            }
        }
        if (running)
        {
            tiredness--;
            walkSpeed = 20;
        }
        // Set before any yield, so a second call arriving mid-walk hits the busy guard above.
        pathing = true;
        inAction = true;
        // Snaps the transform to p so the per-frame offsets below start from the cell's exact
        // position.
        reAlignPosition();
        // No stepping happens for an empty path; goToCell receives end and takes over from here.
        if(path.Length == 0)
        {
            // There is a path, but it's 0 steps i.e. it's a single location.
            pathingCoroutine = null;
            goToCell(end, isTask, standOnCell);
            yield break;
        }

        // Example: with five path cells and standOnCell false, the loop runs i = 0 to 3 and stops
        // on the cell before the fifth.
        int maxToPath = 0; // If we are standing on the task cell, go all the way to 0 steps away
        if (!standOnCell)
        {
            maxToPath = 1;
        }
        if (path.Length > 0)
        {
            int direction = 0;
            // The jetpack loop plays during the outdoor flight and is stopped when the walk ends,
            // meets its target, replans or sends the meeple to sleep.
            if(!indoors && !dead && !unconscious)
            {
                aud.Stop();
                aud.loop = true;
                aud.clip = (AudioClip)Resources.Load("Audio/Meeple/jetpack");
                aud.Play();
            }
            // One iteration per path cell. p advances only after the cell's animation completes,
            // so the checks at the bottom of the loop see the new cell.
            for (int i = 0; i < path.Length - maxToPath; i++)
            {
                // Indoors, a same-level step must be walkable for this role, while a level change
                // must be climbable. A step that fails either test breaks out of the loop.
                if (indoors && !dead && !unconscious)
                {
                    // You can walk on your own level or walk through another level on climbable structures like ladders
                    bool canMove = p.z == path[i].z ? pathfinding.checkCellWalkable(p, path[i], role) : pathfinding.checkCellClimable(p, path[i]);

                    // Find the direction to move them
                    direction = getDirectionOfNextCell(p, path[i]);
                    if (canMove)
                    {
                        // An item in the cell being entered plays its animation as the meeple
                        // arrives.
                        if (playerBuilder.itemID[path[i].z, path[i].x, path[i].y] > 0)
                        {
                            playerBuilder.animateItem(path[i].x, path[i].y, path[i].z);
                        }
                        Vector3 mp = transform.position;
                        Vector3 startPos = mp;
                        // moveSpeed is the number of 0.02-second frames per cell: 24 when walking
                        // and 12 when running. The per-frame offsets are ydiff and xdiff divided
                        // by it, so a whole cell is covered at either speed.
                        float moveSpeed = 24;
                        if(running)
                        {
                            moveSpeed = 12;
                        }
                        float offsetY = (ydiff / moveSpeed);
                        float offsetX = (xdiff / moveSpeed);
                        float offsetZ = 0;
                        // Directions 0 to 3 are flat moves, and the sign changes pick which way x
                        // and y go, with a 0.01 depth shift. Directions 4 and 5 change level: they
                        // move only in screen y by zdiff and shift depth by a whole unit.
                        if (direction == 0)
                        {
                            offsetZ += (0.01f);
                            offsetX = ((xdiff / moveSpeed) * -1);
                        }
                        else if (direction == 1)
                        {
                            offsetZ += (0.01f);
                        }
                        else if (direction == 2)
                        {
                            offsetZ -= (0.01f);
                            offsetY = ((ydiff / moveSpeed) * -1);
                            offsetX = ((xdiff / moveSpeed) * -1);
                        }
                        else if (direction == 3)
                        {
                            offsetZ -= (0.01f);
                            offsetY = ((ydiff / moveSpeed) * -1);
                        }
                        else if (direction == 4)
                        {
                            if (!aud.isPlaying)
                            {
                                PlaySound("Meeple/climbing");
                            }
                            offsetZ -= 1;
                            offsetY = ((zdiff / moveSpeed) * 1);
                            offsetX = 0;
                        }
                        else if (direction == 5)
                        {
                            if (!aud.isPlaying)
                            {
                                PlaySound("Meeple/climbing");
                            }
                            offsetZ += (1);
                            offsetY = ((zdiff / moveSpeed) * -1);
                            offsetX = 0;
                        }
                        // Flat steps use walk animations and level changes use climb animations,
                        // each with a suited variant; walkSpeed is passed along to every one.
                        if(direction < 4)
                        {
                            if (suited)
                            {
                                PlayAnim("suitwalk", direction, false, true, walkSpeed);
                            }
                            else
                            {
                                PlayAnim("walk", direction, false, true, walkSpeed);
                            }
                        }
                        else
                        {
                            if (suited)
                            {
                                PlayAnim("suitclimb", direction, false, true, walkSpeed);
                            }
                            else
                            {
                                PlayAnim("climb", direction, false, true, walkSpeed);
                            }
                        }
                        bool zOffsetted = false;
                        // Positions are recomputed from startPos each frame, so rounding never
                        // accumulates. The depth shift is applied once. A positive shift lands
                        // late, at frame 14 of 24 (8 of 12 when running); a negative one lands
                        // early, from frame 4 of 24 (2 of 12).
                        for (int o = 1; o < moveSpeed + 1; o++)
                        {
                            if (o >= ((moveSpeed/2) + 2) && offsetZ > 0 && !zOffsetted)
                            {
                                zOffsetted = true;
                                mp.z += offsetZ;
                            }
                            else if (o >= (moveSpeed/6) && offsetZ < 0 && !zOffsetted)
                            {
                                zOffsetted = true;
                                mp.z += offsetZ;
                            }
                            mp.y = startPos.y + (offsetY * o);
                            mp.x = startPos.x + (offsetX * o);
                            transform.localPosition = mp;
                            // Keeps the camera on this meeple while it is the one being followed.
                            if (playerBuilder.self.camFollowID == this)
                            {
                                playerBuilder.self.camUpdate();
                            }
                            yield return new WaitForSeconds(0.02f);
                        }

                        // The logical cell p changes only after the visual move. Flat steps
                        // refresh transparency, while level changes snap the transform with
                        // reAlignPosition because their animation moved by zdiff in screen y.
                        if (direction == 0)
                        {
                            p.x += 1;
                            setTransparency();
                        }
                        else if (direction == 1)
                        {
                            p.y += 1;
                            setTransparency();
                        }
                        else if (direction == 2)
                        {
                            p.y -= 1;
                            setTransparency();
                        }
                        else if (direction == 3)
                        {
                            p.x -= 1;
                            setTransparency();
                        }
                        else if (direction == 4)
                        {
                            p.z += 1;
                            reAlignPosition();
                        }
                        else if (direction == 5)
                        {
                            p.z -= 1;
                            reAlignPosition();
                        }
                        // Check if we walked through filth
                        if (!suited && !filthWait)
                        {
                            job filthJob = getFirstJob(p, 5); // Filth job is 5
                            if(filthJob != null)
                            {
                                // newMood(11) fires for any filth job here, even below every
                                // threshold; the graded mood and the cooldown apply only above
                                // them. Example: progress 35 gives +1 with trait 6, -20 with trait
                                // 7 and -10 otherwise.
                                newMood(11);
                                // Trait 6 turns heavy filth into a small bonus and has no graded
                                // effect at progress 30 or below. Trait 7 reacts more strongly and
                                // from lower levels, down to progress 9.
                                if (miscTraits.Contains(6) == true)
                                {
                                    if (filthJob.progress > 40)
                                    {
                                        mood(5, "Comfortable with the environment");
                                        StartCoroutine(filthCooldown());
                                    }
                                    else if (filthJob.progress > 30)
                                    {
                                        mood(1, "At home with the environment");
                                        StartCoroutine(filthCooldown());
                                    }
                                }
                                else if (miscTraits.Contains(7) == true)
                                {
                                    if (filthJob.progress > 40)
                                    {
                                        mood(-50, "Mortified by the environment");
                                        StartCoroutine(filthCooldown());
                                    }
                                    else if (filthJob.progress > 29)
                                    {
                                        mood(-20, "Repulsed by the environment");
                                        StartCoroutine(filthCooldown());
                                    }
                                    else if (filthJob.progress > 14)
                                    {
                                        mood(-10, "Sickened by the environment");
                                        StartCoroutine(filthCooldown());
                                    }
                                    else if (filthJob.progress > 8)
                                    {
                                        mood(-5, "Irritated from the mess");
                                        StartCoroutine(filthCooldown());
                                    }
                                }
                                else
                                {
                                    if (filthJob.progress > 40)
                                    {
                                        mood(-20, "Grotesque environment");
                                        StartCoroutine(filthCooldown());
                                    }
                                    else if (filthJob.progress > 30)
                                    {
                                        mood(-10, "Filthy environment");
                                        StartCoroutine(filthCooldown());
                                    }
                                    else if (filthJob.progress > 15)
                                    {
                                        mood(-5, "Dirty environment");
                                        StartCoroutine(filthCooldown());
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // A step that cannot be taken ends the walk. Control falls to the idle
                        // animation and the after-walk checks, with p at the last cell reached.
                        break;
                    }
                }
                else if(!indoors && !dead && !unconscious)
                {
                    // Random.Range with int bounds excludes 5, so each outdoor cell gives a
                    // trait-18 meeple a one-in-five chance to abandon the walk. It then drops its
                    // task and calls move(4) instead.
                    if(miscTraits.Contains(18) && UnityEngine.Random.Range(0, 5) == 0)
                    {
                        // Panicker trait has a chance to panic in space
                        inAction = false;
                        pathing = false;
                        pathingCoroutine = null;
                        dropTask("Panicking");
                        mood(-1, "Panicked in space");
                        move(4);
                        yield break;
                    }
                    // Outdoors only the destination cell's flyability is checked.
                    bool canMove = pathfinding.checkCellFlyable(path[i]);
                    direction = getDirectionOfNextCell(p, path[i]);
                    // lastDirection keeps the latest flat heading, so idle and fly animations
                    // after a vertical move can still face a horizontal way.
                    if(direction < 4)
                    {
                        lastDirection = direction;
                    }
                    if (canMove == true)
                    {
                        if (playerBuilder.itemID[path[i].z, path[i].x, path[i].y] > 0)
                        {
                            playerBuilder.animateItem(path[i].x, path[i].y, path[i].z);
                        }
                        Vector3 mp = transform.position;
                        float offsetY = (ydiff / 12);
                        float offsetX = (xdiff / 12);
                        float offsetZ = 0;
                        if (direction == 0)
                        {
                            offsetZ += (0.01f);
                            offsetX = ((xdiff / 12) * -1);
                        }
                        else if (direction == 1)
                        {
                            offsetZ += (0.01f);
                        }
                        else if (direction == 2)
                        {
                            offsetZ -= (0.01f);
                            offsetY = ((ydiff / 12) * -1);
                            offsetX = ((xdiff / 12) * -1);
                            PlayAnim("fly", direction, false, true);
                        }
                        else if (direction == 3)
                        {
                            offsetZ -= (0.01f);
                            offsetY = ((ydiff / 12) * -1);
                        }
                        else if(direction == 4)
                        {
                            offsetZ -= (1);
                            offsetY = ((zdiff / 12) * 1);
                            offsetX = 0;
                        }
                        else if(direction == 5)
                        {
                            offsetZ += (1);
                            offsetY = ((zdiff / 12) * -1);
                            offsetX = 0;
                        }
                        if (direction < 4)
                        {
                            PlayAnim("fly", direction, false, true);
                        }
                        bool zOffsetted = false;
                        int fix = 0;
                        // Frame skipping for fast-forward: fix is timeScale minus one, truncated.
                        // Each iteration covers fix+1 of the 12 frames by moving (int)timeScale
                        // offsets at once. Example: at timeScale 2, o runs 0, 2 up to 10, and six
                        // doubled offsets add up to twelve; at timeScale 3, four tripled ones do.
                        // At timeScale 1 every frame runs singly.
                        for (int o = 0; o < 12; o += fix + 1)
                        {
                            fix = (int)(Time.timeScale - 1);
                            // waitTime is scaled because WaitForSeconds counts scaled time. At
                            // timeScale 2 the 0.04 game seconds last 0.02 real seconds, so each
                            // iteration takes the same real time as at normal speed.
                            float waitTime = 0.02f;
                            float wOffsetX = offsetX;
                            float wOffsetY = offsetY;
                            // The o == 11 frame keeps a single, unscaled offset and wait; among
                            // strides only 1 and 11 land on it.
                            if (o != 11)
                            {
                                wOffsetX = wOffsetX * (int)Time.timeScale;
                                wOffsetY = wOffsetY * (int)Time.timeScale;
                                waitTime = waitTime * Time.timeScale;
                            }
                            // A positive depth shift lands from frame 8 and a negative one from
                            // frame 3. Using >= rather than == means the shift still lands when
                            // frame skipping jumps past those values.
                            if (o >= 8 && offsetZ > 0 && !zOffsetted)
                            {
                                zOffsetted = true;
                                mp.z += offsetZ;
                            }
                            else if (o >= 3 && offsetZ < 0 && !zOffsetted)
                            {
                                zOffsetted = true;
                                mp.z += offsetZ;
                            }
                            // Unlike the indoor loop, offsets accumulate onto mp rather than being
                            // recomputed from a start position.
                            mp.y += wOffsetY;
                            mp.x += wOffsetX;
                            transform.localPosition = mp;
                            if (playerBuilder.self.camFollowID == this)
                            {
                                playerBuilder.self.camUpdate();
                            }
                            yield return new WaitForSeconds(waitTime);
                        }

                        // Same cell update as the indoor branch.
                        if (direction == 0)
                        {
                            p.x += 1;
                            setTransparency();
                        }
                        else if (direction == 1)
                        {
                            p.y += 1;
                            setTransparency();
                        }
                        else if (direction == 2)
                        {
                            p.y -= 1;
                            setTransparency();
                        }
                        else if (direction == 3)
                        {
                            p.x -= 1;
                            setTransparency();
                        }
                        else if(direction == 4)
                        {
                            p.z += 1;
                            reAlignPosition();
                        }
                        else if (direction == 5)
                        {
                            p.z -= 1;
                            reAlignPosition();
                        }
                    }
                    else
                    {
                        break;
                    }
                }
                // After every cell, indoors or out, a meeple whose tiredness is below 1 stops
                // where it stands, clears its flags, stops its audio and goes to sleep. In this
                // file, tiredness is lowered only by the single decrement at the start of a
                // running walk.
                if (tiredness < 1)
                {
                    pathing = false;
                    inAction = false;
                    pathingCoroutine = null;
                    aud.Stop();
                    aud.loop = false;
                    StartCoroutine(goToSleep());
                    newMood(12);
                    newMood(7);
                    yield break;
                }
                // With a target, each step rechecks combat. The meeple shoots when the target is
                // in range, and replans when the target leaves the destination's level or area or
                // when lookForEnemy picks someone else. It gives up when the target is dead or not
                // on the same indoors or outdoors side.
                if(target != null)
                {
                    Track("FINDING ENEMY");
                    if(target.indoors == indoors && !target.dead)
                    {
                        bool inRange = inFiringRange(p, target.p, range);
                        if(inRange)
                        {
                            // Across levels only a target directly above or below counts as in
                            // range. Example: p (3,4,1) with a target at (3,4,2) stays in range,
                            // but a target at (3,5,2) does not.
                            if(target.p.z != p.z && !cord.same(p, new cord(target.p.x, target.p.y, p.z)))
                            {
                                // Vertical positioning out of bounds
                                inRange = false;
                            }
                        }
                        if (inRange)
                        {
                            aud.Stop();
                            aud.loop = false;
                            pathing = false;
                            inAction = false;
                            pathingCoroutine = null;
                            StartCoroutine(shootAt(target.p));
                            yield break;
                        }
                        else
                        {
                            // Compares the target with the last path cell, not with p. A target
                            // still on the destination's level and in its area keeps the current
                            // path.
                            if (target.p.z != path[path.Length - 1].z || playerBuilder.areaID[target.p.z, target.p.x, target.p.y] != playerBuilder.areaID[path[path.Length - 1].z, path[path.Length - 1].x, path[path.Length - 1].y])
                            {
                                // Target is now out of zone / on the wrong level, need to recalc path
                                aud.Stop();
                                aud.loop = false;
                                pathing = false;
                                inAction = false;
                                pathingCoroutine = null;
                                findSomethingToDo();
                                yield break;
                            }
                            else
                            {
                                // li keeps the old target so that a switch made by lookForEnemy
                                // can be detected.
                                mob li = target;
                                lookForEnemy();
                                if (li != target)
                                {
                                    // Refresh
                                    aud.Stop();
                                    aud.loop = false;
                                    pathing = false;
                                    inAction = false;
                                    pathingCoroutine = null;
                                    findSomethingToDo();
                                    yield break;
                                }
                            }
                        }
                    }
                    else
                    {
                        // With the target lost, the walk ends here without the idle animation or
                        // the after-walk checks below.
                        target = null;
                        pathing = false;
                        inAction = false;
                        pathingCoroutine = null;
                        aud.Stop();
                        aud.loop = false;
                        yield break;
                    }
                }
            }
            // Reached on a normal end or a blocked step. direction holds the last attempted step;
            // after a vertical one, lastDirection supplies a horizontal facing. Suited meeples use
            // flyidle.
            aud.Stop();
            aud.loop = false;
            if (!dead && !unconscious)
            {
                if (!suited)
                {
                    if (direction < 4)
                    {
                        PlayAnim("idle", direction);
                    }
                    else
                    {
                        PlayAnim("idle", lastDirection);
                    }
                }
                else
                {
                    if (direction < 4)
                    {
                        PlayAnim("flyidle", direction);
                    }
                    else
                    {
                        PlayAnim("flyidle", lastDirection);
                    }
                }
            }
        }
        else
        {
            Debug.Log("no path found");
        }
        // The flags are cleared before choosing a follow-up. The chain below runs only when no
        // task, need, job, boarding or leaving is in progress.
        inAction = false;
        pathing = false;
        pathingCoroutine = null;
        if (performingTask == false)
        {
            if(gettingNeed == false)
            {
                if(currentJob == null)
                {
                    if(boarding == false)
                    {
                        if(leaving == false)
                        {
                            // A role-9 meeple with no enemy in view returns to its assigned
                            // pillbox. pillbox.x of -1 means none is assigned, which is what
                            // exitPillbox sets.
                            if(role == 9)
                            {
                                lookForEnemy();
                                if(target == null)
                                {
                                    if(pillbox.x != -1)
                                    {
                                        GoToPillbox();
                                    }
                                }
                            }
                            // inAction is rechecked so that recreation is not started once the
                            // branch above has marked the meeple busy.
                            if(!inAction)
                            {
                                if (checkNeeds() == 0)
                                {
                                    // Check for social if they are presentable enough
                                    if(socialCount + socialTrait > 6 || miscTraits.Contains(9))
                                    {
                                        for(int i = 0; i < meeps.Count; i ++)
                                        {
                                            if(meeps[i] != this && meeps[i].pathing == false && meeps[i].indoors && !meeps[i].suited && meeps[i].sleepLength == 0)
                                            {
                                                if (meeps[i].currentJob == null || miscTraits.Contains(9))
                                                {
                                                    StartCoroutine(goToRecreation());
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// async void runs synchronously until the first awaited getPath and then returns, so callers
    /// cannot wait for the outcome. Candidates are suit locations whose item id is listed in
    /// builderUI.suitableFurniture.
    /// </summary>
    async void findSuit(bool isJob)
    {
        Track("LOOKING FOR SUITRACK");
        // Find all suitable suitracks
        List<cord> tracks = new List<cord>();
        for (int i = 0; i < playerBuilder.suits.Count; i ++)
        {
            if(builderUI.suitableFurniture.Contains(playerBuilder.itemID[playerBuilder.suits[i].z, playerBuilder.suits[i].x, playerBuilder.suits[i].y]))
            {
                tracks.Add(playerBuilder.suits[i]);
            }
        }
        if(tracks.Count > 0)
        {
            // Pathfind to closest suitrack location

            cord[] path = new cord[0];
            // The loop scans for the closest remaining candidate by cord.distance, not by path
            // length, and requests a path only when the scan reaches the last index. An empty path
            // removes that candidate and sets id to -1, so the increment restarts the scan at 0.
            // Example: A at distance 3 and B at 5; A's path fails, A is removed and the next pass
            // tries B. If B also fails, the list empties and the loop ends with an empty path.
            int closestPath = cord.distance(tracks[0], p);
            int closestID = 0;
            int id = 0;
            int currentCount = 0;
            while (id < tracks.Count)
            {
                currentCount = cord.distance(tracks[id], p);
                if(currentCount < closestPath)
                {
                    closestPath = currentCount;
                    closestID = id;
                }
                if(id == tracks.Count -1)
                {
                    path = await pathfinding.getPath(p, tracks[closestID], true, false, role);
                    if (path.Length == 0)
                    {
                        // Not found, continue checking the rest
                        tracks.RemoveAt(closestID);
                        id = -1;
                        closestID = 0;
                        if (tracks.Count > 0)
                        {
                            closestPath = cord.distance(tracks[0], p);
                        }
                    }
                }
                id++;
            }
            // With a path, the meeple is marked free and goToCell takes over with standOnCell
            // true; otherwise the task is dropped.
            if (path.Length != 0)
            {
                inAction = false;
                goToCell(path, isJob, true);
            }
            else
            {
                dropTask("can't find suitrack");
            }
        }
        else
        {
            // With no suitable suit locations at all, only a job request drops its task.
            if(isJob)
            {
                dropTask("can't find suitrack");
            }
        }
    }

    // Step from the current cell into the pillbox
    public IEnumerator enterPillbox()
    {
        // Sets inAction with no busy check of its own.
        inAction = true;
        cord box = pillbox;
        int direction = getDirectionOfNextCell(p, box);
        lastDirection = direction;
        Vector3 mp = transform.position;
        // Steps use the same sign table as the path walk. Six half-steps of xdiff/12 and ydiff/12
        // move a quarter of xdiff and ydiff toward the pillbox before the meeple snaps into it.
        float stepY = (ydiff / 12);
        float stepX = (xdiff / 12);
        if (direction == 0)
        {
            stepX = ((xdiff / 12) * -1);
        }
        else if (direction == 2)
        {
            stepY = ((ydiff / 12) * -1);
            stepX = ((xdiff / 12) * -1);
        }
        else if (direction == 3)
        {
            stepY = ((ydiff / 12) * -1);
        }
        PlayAnim("walk", direction);
        for (int i = 0; i < 6; i++)
        {
            float waitTime = 0.02f;
            mp.y += stepY / 2;
            mp.x += stepX / 2;
            transform.localPosition = mp;
            if (playerBuilder.self.camFollowID == this)
            {
                playerBuilder.self.camUpdate();
            }
            yield return new WaitForSeconds(waitTime);
        }
        // After the partial walk, the "null" animation plays and the pillbox toggle animation runs
        // with true. p becomes the pillbox cell and the transform snaps there; inPillbox is set
        // only after the 0.5 s wait.
        PlayAnim("null", 0);
        furnitureAnimator.ExecuteToggleAnimation(box, true);
        p = box;
        reAlignPosition();
        yield return new WaitForSeconds(0.5f);
        inPillbox = true;
        inAction = false;
    }

    // Leave the pillbox onto the first walkable neighbouring cell
    public IEnumerator exitPillbox()
    {
        // When busy nothing happens, and pathToLocation, which starts this coroutine, has already
        // abandoned its own walk.
        if (inAction)
        {
            yield break;
        }
        inAction = true;
        cord exit = p;
        // Setting pillbox.x to -1 keeps pathToLocation's idle check from sending the meeple
        // straight back.
        pillbox = new cord(-1, -1, -1);
        // The exit defaults to the current cell and becomes the first adjacent cell that is
        // walkable for this role, in the order GetAdjacentCords returns them.
        cord[] adjacent = playerBuilder.self.GetAdjacentCords(p, false);
        for (int i = 0; i < adjacent.Length; i++)
        {
            if (pathfinding.checkCellWalkable(new cord(adjacent[i].x, adjacent[i].y, adjacent[i].z), role))
            {
                exit = adjacent[i];
                break;
            }
        }
        reAlignPosition();
        // An exit outside the grid range aborts with inPillbox still true.
        if (!playerBuilder.cellInRange(exit))
        {
            inAction = false;
            yield break;
        }
        int direction = getDirectionOfNextCell(p, exit);
        lastDirection = direction;
        // The pillbox toggle animation runs with false, and the meeple waits 0.5 s before moving.
        furnitureAnimator.ExecuteToggleAnimation(exit, false);
        yield return new WaitForSeconds(0.5f);

        Vector3 mp = transform.position;
        float stepY = (ydiff / 12);
        float stepX = (xdiff / 12);
        // The start point is pushed by 3/12 of ydiff and xdiff using the unsigned steps, before
        // the direction signs are applied. The six half-steps then cover another quarter before p
        // becomes exit and the transform snaps there.
        mp.y += stepY * 3;
        mp.x += stepX * 3;
        if (direction == 0)
        {
            stepX = ((xdiff / 12) * -1);
        }
        else if (direction == 2)
        {
            stepY = ((ydiff / 12) * -1);
            stepX = ((xdiff / 12) * -1);
        }
        else if (direction == 3)
        {
            stepY = ((ydiff / 12) * -1);
        }
        PlayAnim("walk", direction);
        for (int i = 0; i < 6; i++)
        {
            float waitTime = 0.02f;
            mp.y += stepY / 2;
            mp.x += stepX / 2;
            transform.localPosition = mp;
            if (playerBuilder.self.camFollowID == this)
            {
                playerBuilder.self.camUpdate();
            }
            yield return new WaitForSeconds(waitTime);
        }
        p = exit;
        reAlignPosition();
        inPillbox = false;
        inAction = false;
    }

    // Fly through the airlock the meeple is standing on, switching between inside and outside
    public IEnumerator useAirlock()
    {
        // If there is no item at p, the airlock list is rebuilt with checkAirlocks, but the
        // crossing still goes ahead.
        reAlignPosition();
        if (playerBuilder.getItemID(p) == 0)
        {
            Debug.Log("Meeple trying to use airlock where there is no airlock, let's re-count airlocks");
            playerBuilder.checkAirlocks();
        }
        inAction = true;
        // The airlock's rotation picks the neighbour it opens onto: 0 gives cellX -1, 1 gives
        // cellY +1, 2 gives cellX +1 and 3 gives cellY -1. These offsets are passed with p to
        // build next.
        int rotation = playerBuilder.itemRotation[p.z, p.x, p.y];
        int cellX = 0;
        int cellY = 0;
        if (rotation == 0)
        {
            cellX -= 1;
        }
        else if (rotation == 1)
        {
            cellY += 1;
        }
        else if (rotation == 2)
        {
            cellX += 1;
        }
        else if (rotation == 3)
        {
            cellY -= 1;
        }
        cord next = new cord(p, cellX, cellY, 0);
        int direction = getDirectionOfNextCell(p, next);
        if (direction < 4)
        {
            lastDirection = direction;
        }
        // osmosisRooms runs on the room being left before the move and on the room entered after
        // it; a roomID of -1 skips the call.
        if (indoors)
        {
            int roomID = currentRoomID();
            if (roomID != -1)
            {
                playerBuilder.osmosisRooms(roomID, 0);
            }
        }
        if (playerBuilder.itemID[next.z, next.x, next.y] > 0)
        {
            playerBuilder.animateItem(next.x, next.y, next.z);
        }
        if (!aud.isPlaying)
        {
            PlaySound("Meeple/jetpack");
        }
        Vector3 mp = transform.position;
        float offsetY = (ydiff / 12);
        float offsetX = (xdiff / 12);
        float offsetZ = 0;
        if (direction == 0)
        {
            offsetZ += (0.01f);
            offsetX = ((xdiff / 12) * -1);
        }
        else if (direction == 1)
        {
            offsetZ += (0.01f);
        }
        else if (direction == 2)
        {
            offsetZ -= (0.01f);
            offsetY = ((ydiff / 12) * -1);
            offsetX = ((xdiff / 12) * -1);
        }
        else if (direction == 3)
        {
            offsetZ -= (0.01f);
            offsetY = ((ydiff / 12) * -1);
        }
        else if (direction == 4)
        {
            offsetZ -= (1);
            offsetY = ((zdiff / 12) * 1);
            offsetX = 0;
        }
        else if (direction == 5)
        {
            offsetZ += (1);
            offsetY = ((zdiff / 12) * -1);
            offsetX = 0;
        }
        // The animation uses lastDirection, which stays horizontal. p is set to next before the
        // animation, so during the crossing p already names the destination cell.
        PlayAnim("fly", lastDirection);
        p = next;
        bool zOffsetted = false;
        int skip = 0;
        // Same frame-skipping loop as the outdoor path walk, with skip and delay in place of fix
        // and waitTime.
        for (int step = 0; step < 12; step += skip + 1)
        {
            skip = (int)(Time.timeScale - 1);
            float delay = 0.02f;
            float stepX = offsetX;
            float stepY = offsetY;
            if (step != 11)
            {
                stepX = stepX * (int)Time.timeScale;
                stepY = stepY * (int)Time.timeScale;
                delay = delay * Time.timeScale;
            }
            if (step >= 8 && offsetZ > 0 && !zOffsetted)
            {
                zOffsetted = true;
                mp.z += offsetZ;
            }
            else if (step >= 3 && offsetZ < 0 && !zOffsetted)
            {
                zOffsetted = true;
                mp.z += offsetZ;
            }
            mp.y += stepY;
            mp.x += stepX;
            transform.localPosition = mp;
            if (playerBuilder.self.camFollowID == this)
            {
                playerBuilder.self.camUpdate();
            }
            yield return new WaitForSeconds(delay);
        }
        // Snaps to next and waits 0.2 s, then flips indoors. inAction clears only after the flip,
        // so the meeple stays busy until indoors matches its new side.
        reAlignPosition();
        PlayAnim("flyidle", lastDirection);
        yield return new WaitForSeconds(0.2f);
        indoors = !indoors;
        inAction = false;
        if (indoors)
        {
            int roomID = currentRoomID();
            if (roomID != -1)
            {
                playerBuilder.osmosisRooms(roomID, 0);
            }
        }
        // A role-9 meeple scans for enemies right after crossing.
        if (role == 9)
        {
            lookForEnemy();
        }
    }
}
