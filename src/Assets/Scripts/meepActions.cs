/*
 * Sends a meeple after a station resource (medicine, food, a seat, a bathroom, a medical bed, a
 * bed or an airlock), or removes it from the station for good. Each finder takes one of
 * playerBuilder's cell lists and keeps the cells whose item id is in the matching builderUI set,
 * then drops cells that other meeple in meeps hold. It awaits a pathfinding query and gives any
 * path it finds to goToCell. On failure it raises a delay counter by 5, drops the task or starts a
 * fallback coroutine. Because the finders are async void, a caller carries on at the first await
 * and never learns the result.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class meeple : MonoBehaviour
{
    //drifts the meeple out of the station and removes it
    public IEnumerator flungIntoSpace(int direction)
    {
        Track("SPRAWLING IN SPACE");
        // The direction becomes a one-cell offset: 0 is x-1, 1 is y+1, 2 is x+1, 3 is y-1. Any
        // other value gives no offset, so the target is the meeple's own cell.
        int dir = direction;
        int xmod = 0;
        int ymod = 0;
        if (dir == 0)
        {
            xmod--;
        }
        else if (dir == 1)
        {
            ymod++;
        }
        else if (dir == 2)
        {
            xmod++;
        }
        else if (dir == 3)
        {
            ymod--;
        }
        cord target = new cord(p, xmod, ymod, 0);
        if (indoors)
        {
            // If the meeple is indoors and inside a room, osmosisRooms is called on that room
            // before anything else happens.
            int room = currentRoomID();
            if (room != -1)
            {
                playerBuilder.osmosisRooms(room, 0);
            }
        }
        // A positive item id in the neighbouring cell means an item stands there, so it is
        // animated as the meeple goes through.
        if (playerBuilder.itemID[target.z, target.x, target.y] > 0)
        {
            playerBuilder.animateItem(target.x, target.y, target.z);
        }
        builderUI.editRenown(-20);
        // The meeple is marked dead, cleared of all work and removed from meeps before the drift
        // starts. Other meeple therefore stop seeing it straight away, even though the object
        // lives on until the end of the animation.
        dead = true;
        dropTask("Flung into space");
        inAction = false;
        performingTask = false;
        gettingNeed = false;
        meeps.Remove(this);
        reIndexMeeps();
        PlayAnim("spin", -1, true, true, 10);
        Color fade = ren.color;
        Vector3 drift = transform.position;
        // The drift step is a tenth of xdiff and ydiff. Its sign is set by direction: 0 flips y, 2
        // flips x, 3 flips both, and 1 keeps both. For example, with xdiff 0.5 and ydiff 0.25 and
        // direction 3, each frame moves by (-0.05, -0.025).
        float dy = ydiff / 10f;
        float dx = xdiff / 10f;
        float dz = 0.01f;
        if (dir == 0)
        {
            dy *= -1f;
        }
        else if (dir == 2)
        {
            dx *= -1f;
        }
        else if (dir == 3)
        {
            dy *= -1f;
            dx *= -1f;
        }
        // There are 500 steps, each at least 0.02 s, so the drift runs for about 10 s or more.
        // Over that time z falls by 5 and alpha falls by 1.0, so a sprite that starts fully opaque
        // ends fully transparent just before Destroy.
        for (int i = 0; i < 500; i++)
        {
            drift.x += dx;
            drift.y += dy;
            drift.z -= dz;
            transform.localPosition = drift;
            // The camera is moved again each step only while it is following this meeple.
            if (playerBuilder.self.camFollowID == this)
            {
                playerBuilder.self.camUpdate();
            }
            fade.a -= 0.002f;
            ren.color = fade;
            yield return new WaitForSeconds(0.02f);
        }
        Destroy(gameObject);
    }

    public async void getMedicine(bool isJob)
    {
        Track("GETTING MEDICINE");
        // Only supply cells that still hold a medical supply item count. A cell whose item was
        // replaced stays in the list but is skipped here.
        List<cord> supplies = new List<cord>();
        for (int i = 0; i < playerBuilder.medicalSupplies.Count; i++)
        {
            if (builderUI.medicalSupply.Contains(playerBuilder.itemID[playerBuilder.medicalSupplies[i].z, playerBuilder.medicalSupplies[i].x, playerBuilder.medicalSupplies[i].y]))
            {
                supplies.Add(playerBuilder.medicalSupplies[i]);
            }
        }
        if (supplies.Count > 0)
        {
            cord[] path = new cord[0];
            // The search starts from the first supply's distance. Since the test is a strict <,
            // the earliest of several equally close supplies wins.
            int closestDistance = cord.distance(supplies[0], p);
            int closestIndex = 0;
            for (int i = 0; i < supplies.Count; i++)
            {
                int distance = cord.distance(supplies[i], p);
                if (distance < closestDistance)
                {
                    closestDistance = distance;
                    closestIndex = i;
                }
                // A path is asked for only once per pass, on the last index, and only to the
                // closest supply.
                if (i == supplies.Count - 1)
                {
                    path = await pathfinding.getPath(p, supplies[closestIndex], true, false, role);
                    if (path.Length == 0)
                    {
                        //unreachable, search the remaining supplies again
                        supplies.RemoveAt(closestIndex);
                        closestDistance = int.MaxValue;
                        closestIndex = 0;
                        i = -1;
                    }
                }
            }
            if (path.Length == 0 && isJob)
            {
                dropTask("can't find medical supplies");
            }
            else
            {
                goToCell(path, isJob, false);
            }
        }
        else if (isJob)
        {
            dropTask("can't find medical supplies");
        }
    }

    public async void findFoodDispenser()
    {
        Track("LOOKING FOR FOOD DISPENSER");
        List<cord> dispensers = new List<cord>();
        if (stationHasFood())
        {
            for (int i = 0; i < playerBuilder.foodSources.Count; i++)
            {
                // A dispenser counts only if its cell has a nonzero channel in layer 1 and that
                // channel's amount in channelAmount[1] is above zero. The per-cell channel table
                // is indexed z, x, y, layer.
                int channel = playerBuilder.channelID[playerBuilder.foodSources[i].z, playerBuilder.foodSources[i].x, playerBuilder.foodSources[i].y, 1];
                if (channel > 0 && playerBuilder.channelAmount[1][channel] > 0)
                {
                    dispensers.Add(playerBuilder.foodSources[i]);
                }
            }
        }
        if (dispensers.Count > 0)
        {
            cord[] path = new cord[0];
            cord[] targets = new cord[0];
            // path is still empty here, so this branch always runs when dispensers exist. One
            // multi-target query picks among all stocked dispensers, and indoors is passed
            // through.
            if (path.Length == 0 && dispensers.Count > 0)
            {
                targets = dispensers.ToArray();
                path = await pathfinding.getPath(p, targets, indoors, false, role);
            }
            if (path.Length == 0)
            {
                // Failing to reach food, or finding none, adds 5 to foodDelay rather than dropping
                // a task.
                foodDelay += 5;
            }
            else
            {
                goToCell(path, false, false);
            }
        }
        else
        {
            foodDelay += 5;
        }
    }

    public async void findChair()
    {
        Track("LOOKING FOR CHAIR");
        List<cord> openSeats = new List<cord>();
        List<cord> othersQuartersSeats = new List<cord>();
        List<cord> ownSeats = new List<cord>();
        for (int i = 0; i < playerBuilder.seating.Count; i++)
        {
            if (builderUI.seatFurniture.Contains(playerBuilder.itemID[playerBuilder.seating[i].z, playerBuilder.seating[i].x, playerBuilder.seating[i].y]) && canSitAndEat(playerBuilder.seating[i]))
            {
                // Seats in this meeple's own quarters go to ownSeats. Other seats are open, unless
                // confidenceTrait is 5 and the seat lies in another meeple's quarters; such a seat
                // is kept apart as a last resort.
                bool open = true;
                if (areaID(playerBuilder.seating[i]) == quartersID())
                {
                    ownSeats.Add(playerBuilder.seating[i]);
                }
                else
                {
                    if (confidenceTrait == 5)
                    {
                        for (int j = 0; j < meeps.Count; j++)
                        {
                            if (meeps[j] != this && meeps[j].quartersID() == areaID(playerBuilder.seating[i]))
                            {
                                othersQuartersSeats.Add(playerBuilder.seating[i]);
                                open = false;
                                break;
                            }
                        }
                    }
                    if (open)
                    {
                        openSeats.Add(playerBuilder.seating[i]);
                    }
                }
            }
        }
        // Seats found only in other meeple's quarters do not count here. With no own or open seat,
        // the code goes to the else branch even if those seats exist.
        if (openSeats.Count > 0 || ownSeats.Count > 0)
        {
            cord[] targets = new cord[0];
            cord[] path = new cord[0];
            // When socialTrait is above 3 and role is not 7, open seats join the first query, so
            // the nearest of own and open seats is picked. Otherwise own seats are tried alone
            // first.
            if (socialTrait > 3 && role != 7)
            {
                ownSeats.AddRange(openSeats);
            }
            if (ownSeats.Count > 0)
            {
                targets = ownSeats.ToArray();
                path = await pathfinding.getPath(p, targets, true, false, role);
            }
            if (path.Length == 0 && openSeats.Count > 0)
            {
                targets = openSeats.ToArray();
                path = await pathfinding.getPath(p, targets, true, false, role);
            }
            if (path.Length == 0 && othersQuartersSeats.Count > 0)
            {
                targets = othersQuartersSeats.ToArray();
                path = await pathfinding.getPath(p, targets, true, false, role);
            }
            if (path.Length == 0)
            {
                // When no seat can be reached, the meeple eats on the spot if carriedFood is at
                // least 10. Otherwise it only raises foodDelay.
                if (carriedFood >= 10)
                {
                    runTimeLog.self.log("can't access seating", p);
                    StartCoroutine(eatYourFood());
                }
                else
                {
                    foodDelay += 5;
                }
            }
            else
            {
                goToCell(path, false, true);
            }
        }
        else
        {
            // This branch checks carriedFoodItem instead of carriedFood. It also adds a player
            // warning about too few chairs and tables before eating in place.
            if (carriedFoodItem != -1)
            {
                tipHandler.addWarning("Lacking Dining", "It seems there aren't enough chairs and tables for all of your meeple. Plan on doing anything about that?");
                runTimeLog.self.log("no place to sit and eat", p);
                StartCoroutine(eatYourFood());
            }
            else
            {
                foodDelay += 5;
            }
        }
    }

    public async void findBathroom()
    {
        Track("LOOKING FOR BATHROOM");
        List<cord> freeBathrooms = new List<cord>();
        for (int i = 0; i < playerBuilder.bathrooms.Count; i++)
        {
            if (builderUI.bathrooms.Contains(playerBuilder.itemID[playerBuilder.bathrooms[i].z, playerBuilder.bathrooms[i].x, playerBuilder.bathrooms[i].y]))
            {
                bool free = true;
                for (int j = 0; j < meeps.Count; j++)
                {
                    // A bathroom is taken if any meeple, this one included, has it as
                    // currentBathroom.
                    if (cord.same(meeps[j].currentBathroom, playerBuilder.bathrooms[i]))
                    {
                        free = false;
                        break;
                    }
                }
                if (free)
                {
                    freeBathrooms.Add(playerBuilder.bathrooms[i]);
                }
            }
        }
        if (freeBathrooms.Count > 0)
        {
            cord[] targets = freeBathrooms.ToArray();
            cord[] path = await pathfinding.getPath(p, targets, true, false, role);
            if (path.Length != 0)
            {
                goToCell(path, false, true);
            }
            else
            {
                // Failing to reach a bathroom adds 5 to cleanDelay. With no free bathroom nothing
                // is changed at all.
                cleanDelay += 5;
            }
        }
    }

    public async void findMedicalBed()
    {
        Track("LOOKING FOR MEDICAL BED");
        List<cord> freeBeds = new List<cord>();
        // currentBed is reset before the occupancy scan, so this meeple's own earlier bed does not
        // block it in the check below.
        currentBed = new cord(0, 0, 0);
        for (int i = 0; i < playerBuilder.medicalBeds.Count; i++)
        {
            if (builderUI.medicalBed.Contains(playerBuilder.itemID[playerBuilder.medicalBeds[i].z, playerBuilder.medicalBeds[i].x, playerBuilder.medicalBeds[i].y]))
            {
                bool free = true;
                for (int j = 0; j < meeps.Count; j++)
                {
                    if (cord.same(meeps[j].currentBed, playerBuilder.medicalBeds[i]))
                    {
                        free = false;
                        break;
                    }
                }
                if (free)
                {
                    freeBeds.Add(playerBuilder.medicalBeds[i]);
                }
            }
        }
        if (freeBeds.Count > 0)
        {
            cord[] targets = freeBeds.ToArray();
            cord[] path = await pathfinding.getPath(p, targets, true, false, role);
            if (path.Length > 0)
            {
                goToCell(path, false, true);
            }
            else
            {
                medicalDelay += 5;
            }
        }
        else
        {
            medicalDelay += 5;
        }
    }

    public async void findBed()
    {
        Track("LOOKING FOR BED");
        List<cord> freeBeds = new List<cord>();
        List<cord> othersQuartersBeds = new List<cord>();
        // A claim on a bed that is no longer in the beds list is cleared.
        if (!playerBuilder.beds.Contains(ownedBed))
        {
            ownedBed = new cord(-1, -1, -1);
        }
        // The full search for a free bed runs only when ownedBed is not a valid cell. A meeple
        // with a valid owned bed skips it.
        if (!playerBuilder.cellInRange(ownedBed))
        {
            currentBed = new cord(0, 0, 0);
            for (int i = 0; i < playerBuilder.beds.Count; i++)
            {
                if (builderUI.sleepableFurniture.Contains(playerBuilder.itemID[playerBuilder.beds[i].z, playerBuilder.beds[i].x, playerBuilder.beds[i].y]))
                {
                    bool free = true;
                    for (int j = 0; j < meeps.Count; j++)
                    {
                        if (cord.same(meeps[j].currentBed, playerBuilder.beds[i]))
                        {
                            free = false;
                            break;
                        }
                        // A bed inside any listed meeple's quarters is excluded. It is kept as a
                        // fallback only when confidenceTrait is 5. The loop stops at the first
                        // meeple that matches, whether through currentBed or through quarters.
                        if (playerBuilder.areaID[playerBuilder.beds[i].z, playerBuilder.beds[i].x, playerBuilder.beds[i].y] == meeps[j].quartersID())
                        {
                            free = false;
                            if (confidenceTrait == 5)
                            {
                                othersQuartersBeds.Add(playerBuilder.beds[i]);
                            }
                            break;
                        }
                    }
                    if (free)
                    {
                        freeBeds.Add(playerBuilder.beds[i]);
                    }
                }
            }
        }
        // Beds owned by other meeple are then removed from the free list. This pass does not
        // filter othersQuartersBeds.
        for (int k = 0; k < meeps.Count; k++)
        {
            if (meeps[k] != this)
            {
                freeBeds.Remove(meeps[k].ownedBed);
            }
        }
        // With no free bed, no valid owned bed and no fallback bed, the meeple sleeps where it
        // stands.
        if (freeBeds.Count <= 0 && !playerBuilder.cellInRange(ownedBed) && othersQuartersBeds.Count <= 0)
        {
            StartCoroutine(goToSleep());
            return;
        }
        // The owned bed is tried first and is used only if a path to it exists. If not, the code
        // goes on to the free beds and then to the beds in others' quarters.
        if (playerBuilder.cellInRange(ownedBed))
        {
            cord[] ownPath = await pathfinding.getPath(p, ownedBed, true, false, role);
            if (ownPath.Length > 0)
            {
                goToCell(ownPath, false, true);
                return;
            }
        }
        cord[] targets = freeBeds.ToArray();
        cord[] path = await pathfinding.getPath(p, targets, true, false, role);
        if (path.Length == 0)
        {
            targets = othersQuartersBeds.ToArray();
            path = await pathfinding.getPath(p, targets, true, false, role);
            if (path.Length == 0)
            {
                StartCoroutine(goToSleep());
            }
            else
            {
                goToCell(path, false, true);
            }
        }
        else
        {
            goToCell(path, false, true);
        }
    }

    public async void findAirlock(bool isJob)
    {
        Track("LOOKING FOR AIRLOCK");
        List<cord> airlockCells = new List<cord>();
        for (int i = 0; i < playerBuilder.airlocks.Count; i++)
        {
            // Outdoors the airlock cell itself is the target. Indoors the target is the cell next
            // to it, chosen by the item's rotation with the same 0-3 offsets as flungIntoSpace.
            if (!indoors)
            {
                airlockCells.Add(playerBuilder.airlocks[i]);
                continue;
            }
            int rotation = playerBuilder.itemRotation[playerBuilder.airlocks[i].z, playerBuilder.airlocks[i].x, playerBuilder.airlocks[i].y];
            int xmod = 0;
            int ymod = 0;
            if (rotation == 0)
            {
                xmod--;
            }
            else if (rotation == 1)
            {
                ymod++;
            }
            else if (rotation == 2)
            {
                xmod++;
            }
            else if (rotation == 3)
            {
                ymod--;
            }
            airlockCells.Add(new cord(playerBuilder.airlocks[i], xmod, ymod, 0));
        }
        if (airlockCells.Count > 0)
        {
            cord[] targets = new cord[airlockCells.Count];
            for (int j = 0; j < airlockCells.Count; j++)
            {
                targets[j] = airlockCells[j];
            }
            cord[] path = new cord[0];
            if (!indoors)
            {
                // Outdoors, a single multi-target light path is tried first. If that fails,
                // getDualLightPath is tried one airlock at a time, and the first non-empty result
                // is kept.
                path = await pathfinding.getLightPath(p, targets, indoors, role);
                if (path.Length == 0)
                {
                    for (int k = 0; k < targets.Length; k++)
                    {
                        path = await pathfinding.getDualLightPath(p, targets[k], indoors, role);
                        if (path.Length != 0)
                        {
                            break;
                        }
                    }
                }
            }
            // Indoors, only the normal multi-target getPath is used.
            if (indoors && path.Length == 0)
            {
                path = await pathfinding.getPath(p, targets, indoors, false, role);
            }
            // An unreachable airlock ends an indoor job with dropTask. In every other failure the
            // meeple clears its action and need flags, drops any task it is doing and calls
            // move(4).
            if (path.Length == 0 && isJob && indoors)
            {
                dropTask("can't access airlock");
            }
            else if (path.Length == 0)
            {
                Debug.Log("airlock path == 0");
                inAction = false;
                gettingNeed = false;
                if (performingTask)
                {
                    dropTask("is lost");
                }
                move(4);
            }
            else
            {
                goToCell(path, isJob, true);
            }
        }
        else if (isJob)
        {
            dropTask("can't find airlock");
        }
    }
}
