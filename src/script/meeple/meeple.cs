/*
 * Drives a colonist's self-directed behaviour: meeting needs, eating, reacting to hostile mobs,
 * fetching medical supplies, carrying out work orders step by step, boarding a docked ship and
 * abandoning a job. getNeed and performTask are self-rescheduling coroutines. getNeed checks again
 * every 0.5 s while checkNeeds returns a positive code, and performTask restarts every 0.2 s while
 * currentJob is set. The flags gettingNeed, performingTask and inAction are shared by these
 * routines and the actions they start. Each guards against starting a routine twice and must be
 * cleared when an action ends, or the loop that depends on it stalls.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class meeple : MonoBehaviour
{
	/// <summary>
	/// Handles the code returned by checkNeeds: 1 leads to food, 2 to a bed or medical bed, 3 to a
	/// bathroom and 4 to a medical bed. Each branch first fixes where the meeple is. Outdoors it
	/// uses or finds an airlock. Indoors and suited it removes or finds a suit. Only then does it
	/// use an adjacent facility or walk to one, so reaching the goal can take several passes.
	/// </summary>
	IEnumerator getNeed()
    {
		// A second start while one instance is still running does nothing, so at most one need
		// loop runs per meeple.
		if (!gettingNeed)
        {
			gettingNeed = true;
			int need = checkNeeds();
			// While an action or path is in progress, nothing is dispatched, but the code still
			// falls through to the 0.5 s wait and recheck, so the need is retried later.
			if (!inAction && !pathing)
			{
				if (need > 0)
				{
					if (need == 1)
					{
						// With no food on the station, the code sets foodDelay to 5 and clears
						// gettingNeed before leaving, so a later call is not blocked by the guard.
						if (!stationHasFood())
						{
							foodDelay = 5;
							gettingNeed = false;
							yield break;
						}
						// The order matters: leaving the pillbox comes before taking off a suit,
						// and both come before any attempt to eat.
						if (indoors)
						{
							if (inPillbox)
							{
								StartCoroutine(exitPillbox());
							}
							else if (suited)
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
								bool hasFood = false;
								// A value of -1 means no food item is carried; eatYourFood sets it
								// back to -1 after a seated meal.
								if (carriedFoodItem != -1)
								{
									hasFood = true;
								}
								if (hasFood)
								{
									bool canSit = canSitAndEat(p);
									if (canSit)
									{
										StartCoroutine(eatYourFood());
									}
									else
									{
										findChair();
									}
								}
								else
								{
									bool canGet = canGetFoodHere(p);
									if (canGet)
									{
										StartCoroutine(getFoodFromAdjacent());
									}
									else
									{
										findFoodDispenser();
									}
								}
							}
						}
						else if (!indoors)
						{
							bool airlocked = checkCellAirlock(p);
							if (airlocked)
							{
								StartCoroutine(useAirlock());
							}
							else
							{
								findAirlock(false);
							}
						}
					}
					else if (need == 2)
					{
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
								// When checkNeeds(4) is true, this need is met with a medical bed
								// instead of a normal bed. The bed adjacency result is then
								// replaced by the medical-bed test.
								bool interested = checkNeeds(4);
								bool can = checkBedAdjacent(p);
								if (interested)
								{
									can = checkMedicalAdjacent(p);
								}
								if (can)
								{
									if (interested)
									{
										StartCoroutine(layInMedicalBed());
									}
									else
									{
										StartCoroutine(goToSleep());
									}
								}
								else if (interested)
								{
									findMedicalBed();
								}
								else
								{
									findBed();
								}
							}
						}
						else if (!indoors)
						{
							bool airlocked = checkCellAirlock(p);
							if (airlocked)
							{
								StartCoroutine(useAirlock());
							}
							else
							{
								findAirlock(false);
							}
						}
					}
					else if (need == 3)
					{
						// An empty bathrooms list ends this pass and sets cleanDelay to 5 instead
						// of searching.
						if (playerBuilder.bathrooms.Count <= 0)
						{
							cleanDelay = 5;
							gettingNeed = false;
							yield break;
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
								bool got = checkBathroomAdjacent(p);
								if (got)
								{
									StartCoroutine(useBathroom());
								}
								else
								{
									findBathroom();
								}
							}
						}
						else if (!indoors)
						{
							bool airlocked = checkCellAirlock(p);
							if (airlocked)
							{
								StartCoroutine(useAirlock());
							}
							else
							{
								findAirlock(false);
							}
						}
					}
					else if (need == 4)
					{
						// With no medical beds built, the code sets medicalDelay to 5 and stops,
						// without pathing anywhere.
						if (playerBuilder.medicalBeds.Count <= 0)
						{
							medicalDelay = 5;
							gettingNeed = false;
							yield break;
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
								bool canLay = checkMedicalAdjacent(p);
								if (canLay)
								{
									StartCoroutine(layInMedicalBed());
								}
								else
								{
									findMedicalBed();
								}
							}
						}
						else if (!indoors)
						{
							bool airlocked = checkCellAirlock(p);
							if (airlocked)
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
				else
				{
					// A need of 0 ends the loop outright, without the wait and without
					// rescheduling.
					gettingNeed = false;
					yield break;
				}
			}
			// gettingNeed is cleared before the restart, so the new instance passes the guard at
			// the top.
			yield return new WaitForSeconds(0.5f);
			need = checkNeeds();
			gettingNeed = false;
			if (need > 0)
			{
				StartCoroutine(getNeed());
			}
		}
	}
	/// <summary>
	/// Snaps the transform to the world position of grid cell p, offset by -0.005 on z. It
	/// refreshes the camera only when the camera follows this meeple, then updates transparency.
	/// </summary>
	public void reAlignPosition ()
    {
		Vector3 newPos = playerBuilder.getCellPosition(p.x, p.y, p.z);
		newPos.z -= 0.005f;
		transform.localPosition = newPos;
		if (playerBuilder.self.camFollowID == this)
        {
			playerBuilder.self.camUpdate();
		}
		setTransparency();
	}
	/// <summary>
	/// Maps an item rotation to an animation direction: 0→3, 1→1, 2→0, 3→2. Any other value gives
	/// 0.
	/// </summary>
	public static int convertRotationToDirection (int r)
    {
		if (r == 0)
		{
			return 3;
		}
		else if (r == 1)
		{
			return 1;
		}
		else if (r == 2)
		{
			return 0;
		}
		else if (r == 3)
		{
			return 2;
		}
		return 0;
	}
	/// <summary>
	/// Eating has two paths. Seated, with a chair usable at p, hunger rises by 40, or 25 with trait
	/// 3, or 65 with trait 4. Mood comes from the carried item's edible value and possibly the
	/// room. Standing, it costs 10 carried food, gives 30 hunger and a mood penalty. Both paths end
	/// by clearing inAction and gettingNeed, which lets getNeed run again.
	/// </summary>
	IEnumerator eatYourFood ()
    {
		Track("EATING");
		reAlignPosition();
		inAction = true;
		bool canSit = canSitAndEat(p);
		if (dead)
        {
			yield break;
        }
		if (canSit)
        {
			// The seat is recorded for the meal and replaced with a default cord at the end.
			currentSeat = new cord(p);
			// The rotation of the item at the meeple's own cell (arrays are indexed z, x, y) sets
			// the facing for the sit animations.
			int r = convertRotationToDirection(playerBuilder.itemRotation[p.z, p.x, p.y]);
			lastDirection = r;
			PlayAnim("sit", r);
			yield return new WaitForSeconds(0.2f);
            if (dead)
            {
                yield break;
            }
            PlayAnim("siteat", r, true);
			PlaySound("Meeple/eating");
			// Trait 3 is tested before trait 4, so a meeple with both gets the trait-3 amounts
			// here and in the mood step below.
			if (miscTraits.Contains(3))
            {
				hunger += 25;
			}
			else if (miscTraits.Contains(4))
			{
				hunger += 65;
			}
			else
            {
				hunger += 40;
			}
			starving = 0;
			newLog("Ate " + inventory.resNames[carriedFoodItem]);
			// The two rolls are chained. Mood 14 has a 1/4 chance. Mood 15 is rolled only if that
			// fails, giving 3/4 × 1/4 = 3/16 overall.
			if (Random.Range(0, 4) == 0)
            {
				newMood(14);
            }
			else if (Random.Range(0, 4) == 0)
            {
				newMood(15);
            }
			if (miscTraits.Contains(3))
            {
				// The edible value is found at the position of carriedFoodItem in edibleResources.
				// Trait 3 adds 2, trait 4 subtracts 1, and otherwise only a positive value changes
				// mood.
				mood(inventory.edibleValue[inventory.edibleResources.IndexOf(carriedFoodItem)] + 2, "Dined enthusiastically");
			}
			else if (miscTraits.Contains(4))
			{
				mood(inventory.edibleValue[inventory.edibleResources.IndexOf(carriedFoodItem)] - 1, "Tolerated a meal");
			}
			else
            {
				if (inventory.edibleValue[inventory.edibleResources.IndexOf(carriedFoodItem)] > 0)
				{
					mood(inventory.edibleValue[inventory.edibleResources.IndexOf(carriedFoodItem)], "Enjoyed a meal");
				}
            }
			// One meal in three rates the room by getRoomValue. For example, 12 falls in the <15
			// band and gives mood 0, "Adequate dining area". A value of 80 or more matches no band
			// and adds no entry.
			if (Random.Range(0, 3) == 0)
			{
				int diningQuality = playerBuilder.getRoomValue(playerBuilder.getAreaID(p));
				if (diningQuality < 5)
				{
					mood(-2, "Lousy dining area");
				}
				else if (diningQuality < 10)
				{
					mood(-1, "Boring dining area");
				}
				else if (diningQuality < 15)
				{
					mood(0, "Adequate dining area");
				}
				else if (diningQuality < 25)
				{
					mood(1, "Decent dining area");
				}
				else if (diningQuality < 35)
				{
					mood(2, "Comfortable dining area");
				}
				else if (diningQuality < 40)
				{
					mood(3, "Pleasant dining area");
				}
				else if (diningQuality < 50)
				{
					mood(4, "Great dining area");
				}
				else if (diningQuality < 60)
				{
					mood(5, "Luxurious dining area");
				}
				else if (diningQuality < 70)
				{
					mood(6, "Splendid dining area");
				}
				else if (diningQuality < 80)
				{
					mood(7, "Legendary dining area");
				}

			}
			// The item is cleared and station food production lowered before the 8 s wait, so
			// death during the wait does not undo the meal.
			carriedFoodItem = -1;
			playerBuilder.self.foodProduction--;
			if (dead)
			{
				yield break;
			}
			yield return new WaitForSeconds(8);
            if (dead)
            {
                yield break;
            }
            // After the meal, a role-7 meeple whose quarters area differs from the current area
            // gets mood 9 and a -5 penalty.
            if (quartersID() != areaID() && role == 7)
			{
				newMood(9);
				mood(-5, "Used public dining");
			}
		}
		else
		{
            if (dead)
            {
                yield break;
            }
            PlayAnim("standeat", lastDirection, true);
			PlaySound("Meeple/eating");
			// Standing meals take 10 from both carriedFood and the station's foodProduction. Role
			// 7 takes a -10 mood penalty and other roles -5.
			carriedFood -= 10;
			playerBuilder.self.foodProduction -= 10;
			hunger += 30;
			if (role == 7)
			{
				mood(-10, "Ate standing up");
			}
			else
			{
				mood(-5, "Ate standing up");
			}
			yield return new WaitForSeconds(4);
            if (dead)
            {
                yield break;
            }
            PlayAnim("idle", lastDirection);
		}
		// The same reset runs on both paths. The meeple then moves away with move(4) and starts
		// the poop coroutine after a random 0.1 to 2.1 s delay.
		inAction = false;
		gettingNeed = false;
		currentSeat = new cord();
		move(4);
		StartCoroutine(poop(Random.Range(0.1f, 2.1f)));
		Track("IDLE");
	}
	/// <summary>
	/// Acts only when alliance 0 is not allied with other's alliance. Roles 9 and 7 take the mob as
	/// their target. Every other meeple in the same area reacts too. Non-role-9 meeples drop their
	/// job and, if idle, walk to a random free tile. Role-9 meeples without a target adopt this
	/// one.
	/// </summary>
	public void alert (mob other)
	{
		if (!mob.alliances[0, other.alliance])
		{
			if (role == 9 || role == 7)
            {
				target = other;
				if (!inAction)
				{
					findSomethingToDo();
				}
			}
			for (int i = 0; i < meeps.Count; i ++)
			{
				// Area membership is compared through the areaID grid at both meeples' current
				// cells.
				if (playerBuilder.areaID[meeps[i].p.z, meeps[i].p.x, meeps[i].p.y] == playerBuilder.areaID[p.z, p.x, p.y])
				{
					if (meeps[i] != this)
					{
						if (meeps[i].role != 9)
						{
							if (meeps[i].currentJob != null)
							{
								meeps[i].dropTask("dangerous environment");
							}
							if (!meeps[i].inAction && !meeps[i].performingTask && !meeps[i].gettingNeed)
							{
								meeps[i].goToCell(playerBuilder.getRandomFreeTile(), false, true);
							}
						}
						else
						{
							if (meeps[i].target == null)
							{
								meeps[i].target = other;
								meeps[i].findSomethingToDo();
							}
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// Returns true at the first adjacent cell that is in range, not walled off from p, and holds
	/// an item whose ID is in types.
	/// </summary>
	bool hasAdjacentType(List<int> types)
	{
		bool has = false;
		cord[] adjacents = playerBuilder.self.GetAdjacentCords(p, false);
		for (int i = 0; i < adjacents.Length; i++)
		{
			if (playerBuilder.cellInRange(adjacents[i]))
			{
				if (!pathfinding.checkCellWalled(p, adjacents[i]))
				{
					if (types.Contains(playerBuilder.itemID[adjacents[i].z, adjacents[i].x, adjacents[i].y]))
					{
						has = true;
						break;
					}
				}
			}
		}
		return has;
	}
	/// <summary>
	/// Returns the first adjacent cell holding an item in types, tested by item ID only, or the
	/// sentinel (-1,-1,-1). Callers detect a miss through x == -1.
	/// </summary>
	cord getAdjacentType(List<int> types)
    {
		cord score = new cord(-1, -1, -1);
		cord[] adjacents = playerBuilder.self.GetAdjacentCords(p, false);
		for (int i = 0; i < adjacents.Length; i++)
		{
			if (types.Contains(playerBuilder.itemID[adjacents[i].z, adjacents[i].x, adjacents[i].y]))
			{
				return adjacents[i];
			}
		}
		return score;
	}
	/// <summary>
	/// Medicine stock is read from inventory entry 35.
	/// </summary>
	bool stationHasMedicine()
    {
		return (inventory.inv[35] > 0);
    }
	/// <summary>
	/// Needs station medicine and an adjacent supply item, otherwise it exits silently. It removes
	/// one unit of inventory entry 35, plays "get" facing the supply, and after 0.3 s adds 5 to
	/// medicalSupplies.
	/// </summary>
	IEnumerator getMedicalSupply ()
    {
		if (!stationHasMedicine())
        {
			yield break;
        }
		Track("GETTING MEDICINE");
		cord pos = getAdjacentType(builderUI.medicalSupply);
		if (pos.x == -1)
		{
			yield break;
		}
		inAction = true;
		int d = getDirectionOfNextCell(p, pos);
		inventory.editItem(35, -1);
		PlayAnim("get", d);
		yield return new WaitForSeconds(0.3f);
		medicalSupplies += 5;
		inAction = false;
	}
	/// <summary>
	/// Each run performs at most one step of currentJob. It decides which side of the hull the job
	/// must be worked from, reaches that side and cell, then tries to advance progress. After that
	/// it waits 0.2 s and restarts itself while a job remains. performingTask is set during a run,
	/// so an overlapping call only plays an idle animation.
	/// </summary>
	IEnumerator performTask ()
    {
		Track("DOING WORK ORDER");
		if (!performingTask)
        {
			if (!isValidID(currentJob))
            {
				dropTask("Job cancelled");
				yield break;
            }
			// The job is checked again after the 0.3 s delay, because it may have been cancelled
			// or another run may have started meanwhile.
			yield return new WaitForSeconds(0.3f);
			if (!isValidID(currentJob) || performingTask)
			{
				newMood(23);
				yield break;
			}
			performingTask = true;
			// While busy, dead or unconscious, nothing happens this run, and the code only waits
			// and loops.
			if (!inAction && !gettingNeed && !dead && !unconscious)
			{
				job j = getJob(currentJob);
				cord pos = j.pos;
				// Patient jobs target the patient's current cell, and a dead patient cancels the
				// job and sends the meeple to find other work.
				if (j.patient != null)
                {
					pos = j.patient.p;
					if (j.patient.dead)
                    {
						cancelTask(currentJob);
						currentJob = null;
						performingTask = false;
						inAction = false;
						findSomethingToDo();
						yield break;
                    }
                }
				bool needSuit = false;
				// needSuit is later compared with indoors. Work proceeds only when they are equal.
				// Job roles above 2 always set it. Otherwise it depends on newCellType. Type 0
				// sets it on walkable cells. Type 2 sets it when a non-outdoor item is present.
				// Type 1 depends on the furniture class. Types 4 and 5 set it. Types 6 and 7 set
				// it on interior tiles. Types 8 and 9, and any other type, leave it false.
				if (j.role > 2)
                {
					needSuit = true;
                }
				else if (getJob(currentJob).newCellType == 0)
				{
					if (pathfinding.checkCellWalkable(pos))
                    {
						needSuit = true;
					}
					else
					{
						needSuit = false;
					}
				}
				else if (j.newCellType == 2)
				{
					if (
                         playerBuilder.itemID[pos.z, pos.x, pos.y] != 0
                         && !builderUI.outdoorFurniture.Contains(playerBuilder.itemID[pos.z, pos.x, pos.y])
                        )
					{
						needSuit = true;
					}
					else
                    {
						needSuit = false;
					}
				}
				else if (j.newCellType == 1)
                {
					if (builderUI.outdoorFurniture.Contains(j.newCell))
                    {
						needSuit = false;
                    }
					else if (builderUI.indoorAndOutdoorFurniture.Contains(j.newCell))
                    {
						// Furniture allowed both inside and outside copies indoors, so whichever
						// side the meeple is on passes the later check.
						needSuit = indoors;
                    }
					else
					{
						needSuit = true;
					}
				}
				else if (j.newCellType == 4 || j.newCellType == 5)
				{
					needSuit = true;
				}
				else if (j.newCellType == 6 || j.newCellType == 7) // Planting or removing plants
                {
					if (builderUI.interiorTiles.Contains(playerBuilder.cellID[pos.z, pos.x, pos.y]))
                    {
						needSuit = true;
					}
					else
                    {
						needSuit = false;
                    }
                }
				else if (j.newCellType == 8 || j.newCellType == 9)
                {
					needSuit = false;
				}
				// A role-10 meeple may only take patient jobs or jobs making a doctor-made
				// resource. For a patient it first makes sure it holds supplies, by fetching from
				// an adjacent supply item, walking to medicine, or raising an alert when the
				// station has none.
				if (role == 10)
                {
					if (j.patient == null && !inventory.doctorMadeResources.Contains(j.newCell))
                    {
						cancelTask(currentJob);
						currentJob = null;
						performingTask = false;
						inAction = false;
						findSomethingToDo();
						yield break;
					}
					if (medicalSupplies < 1 && j.patient != null)
                    {
						if (stationHasMedicine())
                        {
							if (hasAdjacentType(builderUI.medicalSupply))
							{
								StartCoroutine(getMedicalSupply());
							}
							else
							{
								getMedicine(true);
							}
                        }
						else
                        {
							tipHandler.addAlert("No Medicine", 
								"You haven't got any medicine. " +
								"Your doctors will need it to treat wounded meeple, " +
								"otherwise their injuries may become infected."
								);
                        }
					}
					else if (j.patient != null)
					{
						// Jobs are stored as jobs[role][pos][index]. This writes the patient's
						// latest cell back into the stored job so it follows the patient.
						jobs[currentJob.role][currentJob.pos][currentJob.index].pos = j.patient.p;
						// A patient standing on cell ID 0 suspends the job with code 6 and drops
						// it as unreachable.
						if (playerBuilder.getCellID(pos) == 0)
						{
							suspendTask(currentJob, 6);
							dropTask("patient unreachable");
							currentJob = null;
							performingTask = false;
							inAction = false;
							findSomethingToDo();
							yield break;
						}
					}
				}
				bool needSpacesuit = false;
				if (needSuit)
				{
					// Only role 2 works out needSpacesuit. Here the local p is the room's cell
					// count, not the position field. Oxygen per cell uses integer division before
					// dividing by 10. For example, 1500 / 100 = 15, then 1.5, truncated to 1,
					// which is below 2 and needs a suit. An empty room keeps 100.
					if (role == 2)
					{
						int area = playerBuilder.roomID[pos.z, pos.x, pos.y];
						int o = playerBuilder.roomOxygen[area];
						int p = playerBuilder.rooms[area].Count;
						int oa = 100;
						if (p > 0)
						{
							oa = (int)(o / p / 10f);
						}
						if (oa < 2)
						{
							needSpacesuit = true;
						}
						else
						{
							// With enough air but no suits listed on the station, a meeple already
							// suited keeps its suit.
							if (playerBuilder.suits.Count == 0)
							{
								if (suited)
								{
									needSpacesuit = true;
								}
							}
						}
					}
				}
				// The calls above can remove the job, so it is validated before moving on.
				if (!isValidID(currentJob))
				{
					performingTask = false;
					inAction = false;
					findSomethingToDo();
					yield break;
				}
				// adj starts as the job cell and becomes the matched neighbour when the meeple
				// stands beside an extra work cell. It is used only to pick the facing direction.
				cord adj = new cord(pos);
				bool right = false;
				cord[] directcords = getImmediateAdjacents(pos);
				// The meeple is in place when p is an immediate neighbour of the job cell. When
				// that neighbour is on another level while indoors, the item under the meeple must
				// be climbable.
				if (indoors == needSuit)
                {
					for (int i2 = 0; i2 < directcords.Length; i2++)
                    {
						if (p.z == directcords[i2].z && p.x == directcords[i2].x && p.y == directcords[i2].y)
                        {
							if (p.z != pos.z && indoors)
                            {
								if (builderUI.climableTiles.Contains(playerBuilder.getItemID(p)))
								{
									right = true;
									break;
								}
							}
							else
                            {
								right = true;
								break;
							}
						}
					}
					if (!right)
					{
						List<cord> adjCords = new List<cord>();
						adjCords.AddRange(j.adjacents);
						// Role-2 jobs of type 4 or 5 also accept the cell one step along y, for
						// rotation 1, or along x otherwise. The same extra cell is added to the
						// path targets below.
						if (currentJob.role == 2)
						{
							if (j.newCellType == 4 || j.newCellType == 5)
							{
								if (j.rotation == 1)
								{
									adjCords.Add(new cord(pos, 0, 1, 0));
								}
								else
								{
									adjCords.Add(new cord(pos, 1, 0, 0));
								}
							}
						}
						if (adjCords.Count > 0)
						{
							for (int i2 = 0; i2 < adjCords.Count; i2++)
							{
								cord[] cellscore = getImmediateAdjacents(adjCords[i2]);
								for (int i3 = 0; i3 < cellscore.Length; i3++)
								{
									if (p.z == cellscore[i3].z && p.x == cellscore[i3].x && p.y == cellscore[i3].y)
									{
										right = true;
										adj = new cord(cellscore[i3]);
										break;
									}
								}
								if (right)
								{
									break;
								}
							}
						}
					}
				}
				// When not in place on the correct side, the meeple first fixes its suit state if
				// indoors, then paths to the job cell or any of its adjacents. When on the wrong
				// side, it suits up and exits through an airlock, or enters through one.
				if (!right)
                {
					if (indoors == needSuit)
                    {
						if (suited != needSpacesuit && indoors)
                        {
							bool suitable = checkCellSuitable(p);
							if (suitable)
							{
								if (needSpacesuit == true)
								{
									StartCoroutine(getSuited());
								}
								else
								{
									StartCoroutine(getUnsuited());
								}
							}
							else
							{
								findSuit(true);
							}
						}
						else
                        {
							List<cord> f = new List<cord>();
							f.Add(pos);
							f.AddRange(j.adjacents);
							if (currentJob.role == 2)
							{
								if (j.newCellType == 4 || j.newCellType == 5)
								{
									if (j.rotation == 1)
									{
										f.Add(new cord(pos, 0, 1, 0));
									}
									else
									{
										f.Add(new cord(pos, 1, 0, 0));
									}
								}
							}
							cord[] c = f.ToArray();
							// inAction is cleared before pathing so the movement code is not
							// blocked.
							inAction = false;
							if (c.Length == 1)
                            {
								goToCell(c[0], true);
							}
							else
                            {
								goToCells(c, true);
							}
						}
					}
					else
                    {
						if (indoors && !needSuit)
						{
							if (suited)
                            {
								bool airlocked = checkCellAirlock(p);
								if (airlocked)
								{
									// Trait 18 gives an even chance of abandoning the job at the
									// airlock, logging "Panicked at airlock".
									if (miscTraits.Contains(18))
                                    {
										if (Random.Range(0, 2) == 0)
                                        {
											inAction = false;
											dropTask("Panicked");
											move(4);
											mood(0, "Panicked at airlock");
											yield break;
										}
										else
                                        {
											StartCoroutine(useAirlock());
										}
                                    }
									else
                                    {
										StartCoroutine(useAirlock());
									}
								}
								else
								{
									findAirlock(true);
								}
							}
							else
                            {
								bool suitable = checkCellSuitable(p);
								if (suitable)
								{
									StartCoroutine(getSuited());
								}
								else
								{
									findSuit(true);
								}
							}
						}
						else if (!indoors && needSuit)
						{
							bool airlocked = checkCellAirlock(p);
							if (airlocked)
							{
								StartCoroutine(useAirlock());
							}
							else
							{
								findAirlock(true);
							}
						}
					}
				}
				// When the job is gone or the meeple is unconscious, it stops looping, plays an
				// idle animation matching its suit state, and looks for other work.
				if (currentJob == null || unconscious)
                {
					performingTask = false;
					inAction = false;
					findSomethingToDo();
					if (!dead && !unconscious)
					{
						if (!suited)
						{
							PlayAnim("idle", lastDirection);
						}
						else
						{
							PlayAnim("flyidle", lastDirection);
						}
					}
					newMood(23);
					yield break;
				}
				if (right && currentJob != null)
				{
					// Powered work uses channel 1 at the job cell. With a channel ID above 0 and
					// an amount above 1, one unit is consumed per step. For example, 2 drops to 1
					// and the next step fails. Otherwise the job is suspended with code 0 and its
					// assigned count decremented.
					if (currentJob.role == 3 || currentJob.role == 11 || (role == 8 && getJob(currentJob).newCellType == 2))
                    {
						int id = playerBuilder.channelID[currentJob.pos.z, currentJob.pos.x, currentJob.pos.y, 1];
						if (id > 0 && playerBuilder.channelAmount[1][id] > 1)
                        {
							playerBuilder.channelAmount[1][id] --;
						}
						else
                        {
							jobs[currentJob.role][currentJob.pos][currentJob.index].assigned --;
							suspendTask(currentJob, 0);
							currentJob = null;
							performingTask = false;
							inAction = false;
							if (!dead && !unconscious)
							{
								if (!suited)
								{
									PlayAnim("idle", lastDirection);
								}
								else
								{
									PlayAnim("flyidle", lastDirection);
								}
							}
							runTimeLog.self.log("Task dropped: workshop has no power", p);
							newMood(23);
							yield break;
						}
					}
					// Progress drops by one when Random.Range(0, chance) < 5. For example,
					// affinity 5 gives chance 15, and two completed upgrades make it 13, so 5 of
					// the 13 rolls 0–12 succeed. Trait 8 on role 4 adds 5, making progress rarer.
					int chance = (20 - roleAffinity(-1));
					if (role == 4 && miscTraits.Contains(8)) //Hardy
                    {
						chance += 5;
                    }
					if (builderUI.isResearchComplete(27)) //Decent upgrade
					{
						chance -= 1;
					}
					if (builderUI.isResearchComplete(28)) //Good upgrade
					{
						chance -= 1;
					}
					if (builderUI.isResearchComplete(29)) //Great upgrade
					{
						chance -= 1;
					}
					if (builderUI.isResearchComplete(30)) //Excellent upgrade
					{
						chance -= 1;
					}
					if (builderUI.isResearchComplete(31)) //Perfect upgrade
					{
						chance -= 1;
					}
					if (role == 2) //Spacesuit engineer
                    {
						if (j.newCellType == 6 || j.newCellType == 7)
                        {
							chance = 0;
						}
					}
					if (Random.Range(0, chance) < 5)
					{
						jobs[currentJob.role][currentJob.pos][currentJob.index].progress --;
						// With trait 14 or 16, a doctor treating a patient has a 1-in-10 chance
						// per successful step to give the patient a new injury.
						if (miscTraits.Contains(14) || miscTraits.Contains(16))
                        {
							if (role == 10 && j.patient != null && Random.Range(0, 10) == 0)
							{
								tipHandler.addAlert("Malpractice", meepName + " " + locHandler.getMeeptranslation("accidentally injured a patient due to their incompetence"));
								runTimeLog.self.log(meepName + " " + locHandler.getMeeptranslation("accidentally injured patient") + " (" + getJob(currentJob).patient.meepName + ")");
								j.patient.newInjury(-1, -1, -1, -1);
							}
						}
						// Miners with jobLevels[1] below 2 risk a drill injury at 1 in 100 per
						// successful step, below 6 at 1 in 1000, and none at higher levels.
						if (role == 1)
                        {
							if (jobLevels[1] < 2)
                            {
								if (Random.Range(0, 100) == 0)
                                {
									newInjuryType(12, -1, -1); // Drill malfunction
								}
							}
							else if (jobLevels[1] < 6)
							{
								if (Random.Range(0, 1000) == 0)
								{
									newInjuryType(12, -1, -1); // Drill malfunction
								}
							}
						}
					}
					// Experience is added on every step that gets here, whether or not the
					// progress roll succeeded.
					addExp(role, 5);
					playerBuilder.self.updateJobCell(currentJob.pos.x, currentJob.pos.y, currentJob.pos.z);
					// Values below 4 are horizontal facings and replace lastDirection. The mining
					// branch plays up and down animations for 4 and 5.
					int directionID = getDirectionOfNextCell(p, adj);
					if (directionID < 4)
                    {
						lastDirection = directionID;
					}
					// Once progress reaches 0 the job is completed. Every role except 3 first
					// resets startedTask and returns to idle.
					if (j.progress <= 0)
                    {
						if (role != 3)
                        {
							startedTask = false;
							if (!suited)
							{
								if (directionID < 4)
								{
									PlayAnim("idle", directionID);
								}
								else
								{
									PlayAnim("idle", lastDirection);
								}
							}
							else
							{
								if (directionID < 4)
								{
									PlayAnim("flyidle", directionID);
								}
								else
								{
									PlayAnim("flyidle", lastDirection);
								}
							}
						}
						completeTask();
					}
					else
                    {
						// The animation is chosen by job role. The first step of other roles plays
						// a one-shot start animation, and later steps, with startedTask set, play
						// looping ones.
						if (currentJob.role == 6)
						{
							if (j.newCell > 22)
							{
								if (directionID < 4)
								{
									PlayAnim("get", directionID, true, false);
								}
								else
								{
									PlayAnim("get", lastDirection, true, false);
								}
							}
							else
							{
								if (directionID < 4)
								{
									PlayAnim("unique", directionID, true, false);
								}
								else
								{
									PlayAnim("unique", lastDirection, true, false);
								}
							}
						}
						else if (currentJob.role == 4)
						{
							if (directionID < 4)
							{
								PlayAnim("unique", directionID, true, false);
							}
							else
							{
								PlayAnim("unique", lastDirection, true, false);
							}
						}
						else if (startedTask)
						{
							if (currentJob.role == 5)
							{
								if (j.newCell == 52)
								{
									if (directionID < 4)
									{
										PlayAnim("get", directionID, true, false);
									}
									else
									{
										PlayAnim("get", lastDirection, true, false);
									}
								}
								else
                                {
									if (directionID < 4)
									{
										PlayAnim("unique", directionID, true, false);
									}
									else
									{
										PlayAnim("unique", lastDirection, true, false);
									}
									PlaySound("Meeple/mopping");
								}
							}
							else if (currentJob.role == 8)
							{
								if (directionID < 4)
								{
									PlayAnim("unique", directionID, true, false);
								}
								else
								{
									PlayAnim("unique", lastDirection, true, false);
								}
								PlaySound("Meeple/vacuuming");
							}
							else
							{
								if (!suited)
								{
									if (currentJob.role == 2) // Spacesuit engineer
                                    {
										if (directionID != 4)
                                        {
											if (directionID == 5)
                                            {
												PlayAnim("unique", lastDirection, true, false);
											}
											else
											{
												PlayAnim("unique", directionID, true, false);
											}
										}
										else
                                        {
											if (directionID == 5)
											{
												lastDirection = 2;
											}
											PlayAnim("uniqueup", lastDirection, true, false);
										}
										if (!aud.isPlaying)
										{
											PlaySound("Meeple/welding");
										}
									}
									else
                                    {
										if (directionID < 4)
										{
											PlayAnim("unique", directionID, true, false);
										}
										else
										{
											PlayAnim("unique", lastDirection, true, false);
										}
										if (!aud.isPlaying && currentJob.role == 3)
										{
											PlaySound("Meeple/welding");
										}
									}
								}
								else
								{
									if (currentJob.role == 2) // Spacesuit
									{
										if (directionID != 4)
										{
											if (directionID == 5)
											{
												PlayAnim("suitunique", lastDirection, true, false);
											}
											else
											{
												PlayAnim("suitunique", directionID, true, false);
											}
										}
										else
										{
											PlayAnim("suituniqueup", -1, true, false);
										}
										if (!aud.isPlaying)
										{
											PlaySound("Meeple/welding");
										}
									}
									else if (currentJob.role == 1) // Mining
									{
										if (directionID < 4)
										{
											PlayAnim("mine", directionID, true, false);
										}
										else if (directionID == 4)
										{
											PlayAnim("mineup", -1, true, false);
										}
										else if (directionID == 5)
										{
											PlayAnim("minedown", -1, true, false);
										}
										// The mining clip is loaded and set to loop, and is
										// started only when the audio source is idle.
										if (!aud.isPlaying)
										{
											aud.clip = (AudioClip)Resources.Load("Audio/Meeple/mining1");
											aud.loop = true;
											aud.Play();
										}
									}
								}
							}

						}
						else
                        {
							// startedTask marks that the start animation has played, so later
							// steps take the looping branch above.
							startedTask = true;
							if (!suited)
							{
								if (role == 5 && j.newCell == 52)
								{
									if (directionID < 4)
									{
										PlayAnim("get", directionID);
									}
									else
									{
										PlayAnim("get", lastDirection);
									}
								}
								else
                                {
									if (directionID < 4)
									{
										PlayAnim("uniquestart", directionID);
									}
									else
									{
										PlayAnim("uniquestart", lastDirection);
									}
								}
							}
							else
							{
								if (currentJob.role == 2) //Spacesuit
								{
									if (directionID < 4)
									{
										PlayAnim("suituniquestart", directionID);
									}
									else
									{
										PlayAnim("suituniquestart", lastDirection);
									}
								}
								else if (currentJob.role == 1) // Mining
								{
									if (directionID < 4)
									{
										PlayAnim("minestart", directionID);
									}
									else
									{
										PlayAnim("minestart", lastDirection);
									}
								}
							}
						}
					}
				}
			}
			// performingTask is cleared only after the pause, which keeps overlapping calls out
			// during the wait.
			yield return new WaitForSeconds(0.2f);
			performingTask = false;
			if (currentJob != null)
            {
				StartCoroutine(performTask());
			}
			else
            {
				if (!dead && !unconscious)
				{
					if (!suited)
					{
						PlayAnim("idle", lastDirection, false, false);
					}
					else
					{
						PlayAnim("flyidle", lastDirection, false, false);
					}
				}
			}
		}
		else
        {
			// Reached when another run already holds performingTask, and it only refreshes the
			// idle pose.
			if (!dead && !unconscious)
			{
				if (!suited)
				{
					PlayAnim("idle", lastDirection, false, false);
				}
				else
				{
					PlayAnim("flyidle", lastDirection, false, false);
				}
			}
		}
	}
	/// <summary>
	/// Boards the first ship whose dock equals pos, hands this meeple to it as crew and destroys
	/// this object. If no ship matches, it logs an error and stays.
	/// </summary>
	void boardShip(cord pos)
    {
		Track("BOARDING SHIP");
		int id = -1;
		for (int i = 0; i < shipHandler.ships.Count; i ++)
        {
			if (cord.same(shipHandler.ships[i].dock, pos))
            {
				id = i;
				break;
            }
        }
		if (id == -1)
        {
			runTimeLog.self.log("!! ERROR !! Could not find docked ship ID to board (" + meepName + ")");
			return;
        }
		shipHandler.ships[id].addcrew(this);
		Destroy(gameObject);
	}
	void forgetJob ()
    {
		if (currentJob != null && isValidID(currentJob))
        {
			jobs[currentJob.role][currentJob.pos][currentJob.index].assigned --;
			playerBuilder.self.updateJobCell(currentJob.pos.x, currentJob.pos.y, currentJob.pos.z);
			currentJob = null;
			performingTask = false;
			newLog("Forgot what I was doing");
			newMood(18);
		}
	}
}
