/*
 * Applies finished jobs to the station grid and keeps its visuals, rooms and utility channels in
 * step. changeCell routes each job by newCellType to cell, item, wall, utility-channel, ship or
 * dismantle handling, and asteroid removal pays out resources by region. destroyCell spawns debris
 * and clears the cell and its item; after a meteor hit it also queues a repair job, empties the
 * room's oxygen and throws nearby unsuited meeples out. updateJobCell and updateScaffold create
 * job-indicator and scaffold sprites per cell on first use and pick their frames from job
 * progress. The room, area and channel methods keep membership lists in step with the shared
 * roomID, areaID and channelID arrays, which are indexed [z, x, y] even though the methods take x,
 * y, z.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Linq;
using UnityEngine.SceneManagement;

// This is the co-ordinator between player inputs, the core grid, and structures built upon it
public partial class playerBuilder : MonoBehaviour
{
	/// <summary>
	/// Dispatches on cellJob.newCellType, and a type that matches no branch changes nothing. Type 7
	/// strips a conduit: newCell 0 removes the cell from every channel from index 1 up, since
	/// removeCellFromChannel ignores id 0; any other value removes it from that one channel only.
	/// </summary>
	public void changeCell(job cellJob)
    {
		if (cellJob.newCellType == 0)
        {
			// 0 - cell
			CommissionCellChange(cellJob.pos.x, cellJob.pos.y, cellJob.pos.z, cellJob.newCell);
		}
        else if(cellJob.newCellType == 1)
        {
			// 1 - item
			CommissionItemChange(cellJob.pos.x, cellJob.pos.y, cellJob.pos.z, cellJob.newCell, cellJob.rotation, null);
		}
		else if (cellJob.newCellType == 2)
        {
			// The cell value is read before destroyCell clears it, so the sound choice and the
			// reward lookup still see the asteroid type.
			int cell = cellID[cellJob.pos.z, cellJob.pos.x, cellJob.pos.y];
			// 2 - destroy
			if (builderUI.asteroidTiles.Contains(cell))
            {
				// Called without repair, so no repair job is queued and no meeples are flung.
				destroyCell(cellJob.pos.x, cellJob.pos.y, cellJob.pos.z);

				// This range test depends on the order of the cellValues enum, with every value
				// from magnetic to nonfertile counted as rocky. The integer Random.Range excludes
				// its upper bound, so the sound suffix is 0 to 3.
				if(cell>=(int)cellValues.magnetic && cell <= (int)cellValues.nonfertile)
                {
					AudioHandler.PlaySound("Misc/rocky" + UnityEngine.Random.Range(0, 4).ToString(), getVolume(cellJob.pos.z));
				}
				else if(cell == (int)cellValues.purpleFertile)
                {
					AudioHandler.PlaySound("Misc/glassy" + UnityEngine.Random.Range(0, 4).ToString(), getVolume(cellJob.pos.z));
				}
				else if (cell == (int)cellValues.oilAsteroid)
				{
					AudioHandler.PlaySound("Misc/rocky" + UnityEngine.Random.Range(0, 4).ToString(), getVolume(cellJob.pos.z));
				}
				else if (cell == (int)cellValues.crystalAsteroid)
				{
					AudioHandler.PlaySound("Misc/glassy" + UnityEngine.Random.Range(0, 4).ToString(), getVolume(cellJob.pos.z));
				}

				// > rewards for removing asteroids

				// determine area under asteroid
				int areaID = getArea(cellJob.pos);

				// Each index i pairs asteroidResources[areaID][i] with
				// asteroidRichness[areaID][i]. For example, resources {0, 3} with richness {5, 2}
				// give 5 of item 0 and 2 of item 3, so both lists must have the same length.
				for(int i = 0; i< asteroidResources[areaID].Count; i++)
                {
					// give resource to player
					inventory.editItem(
						asteroidResources[areaID][i],
						asteroidRichness[areaID][i], 
						true);
					// Resource 0 also feeds its amount to the tutorial counter.
					if (asteroidResources[areaID][i] == 0)
						tutorial.editStuff(asteroidRichness[areaID][i], 515, 516, 10);
				}
			} else
            {
				// For a non-asteroid cell, an item is removed first and the floor stays, so
				// clearing both takes two destroy jobs.
				if (itemID[cellJob.pos.z, cellJob.pos.x, cellJob.pos.y] == (int)UniversalConstants.items.none)
				{
					CommissionCellChange(cellJob.pos.x, cellJob.pos.y, cellJob.pos.z, (int)cellValues.none);
				}
				else
				{
					CommissionItemChange(cellJob.pos.x, cellJob.pos.y, cellJob.pos.z, (int)UniversalConstants.items.none, 0, null);
				}
			}
		}
		else if (cellJob.newCellType == 4 || cellJob.newCellType == 5)
        {
			// 4, 5 - wall
			CommissionWallChange(cellJob.pos.x, cellJob.pos.y, cellJob.pos.z, cellJob.newCell, cellJob.rotation);
		}
		else if(cellJob.newCellType == 6)
        {
			// These tutorial nodes are triggered on every conduit build. The position check below
			// only advances node 326 for channel 1 at one of the two fixed tutorial cells.
			tutorial.triggerNode(312, 313);
			tutorial.triggerNode(318, 319);

			if (tutorial.doingTutorial)
            {
				if ((cord.same(cellJob.pos, new cord(39, 34, 16)) || cord.same(cellJob.pos, new cord(38, 35, 16))) && cellJob.newCell == 1)
                {
					tutorial.triggerNode(326, 328);
				}
            }

			// utility conduit
			addToChannel(cellJob.pos, cellJob.newCell);
		} else if(cellJob.newCellType == 7)
        {
			// 7 - utility none
			if (cellJob.newCell == 0)
			{
				// delete cell from ALL channels if this is the material stripper
				for (int i = 1; i < channels.Length; i++)
					removeCellFromChannel(cellJob.pos, i);
			} else
            {
				// otherwise just remove the selected channel
				removeCellFromChannel(cellJob.pos, cellJob.newCell);
			}
		} else if(cellJob.newCellType == 8)
        {
			// 8 - ship construction
			shipHandler.self.newShip(cellJob.pos, cellJob.newCell, cellJob.col1, cellJob.col2, cellJob.text);
			// Building a ship also raises campaign flag 3 and a tutorial node each time.
			Campaign.TriggerFlag(3, 4);
			tutorial.triggerNode(620, 621);
        } else if(cellJob.newCellType == 9)
        {
			// dismtled ship
			if (docks.Contains(cellJob.pos))
			{
				// Dismantling resets a matching dock to none and then refunds shipRecipe[newCell]
				// to the inventory.
				dockStatus[docks.IndexOf(cellJob.pos)] = (int)dockStates.none;
			}

			inventory.addResources(shipHandler.shipRecipe[cellJob.newCell]);
		}
	}

	// Asteroid area used for resource rewards
	public static int getArea(cord pos)
	{
		// Every cell inside the main range counts as area 0. Outside it, x is split into four
		// bands (above 46, 31 to 46, 15 to 30, 14 and below) and y into bands of 16 or 32, giving
		// indices 0 to 11. For example, x 40 and y 20 fall in the x > 30 band with y < 32, so the
		// area is 4. Note that x > 46 with y < 16 also returns 0.
		if (cellInMainRange(pos))
			return 0;

		if (pos.x > 46)
        {
			if (pos.y < 16)
				return 0;
			if (pos.y < 32)
				return 1;
			if (pos.y < 48)
				return 2;
			return 3;
		} else if(pos.x > 30)
        {
			if (pos.y < 32)
				return 4;
			return 5;
		} else if(pos.x > 14)
        {
			if(pos.y < 32)
				return 6;
			return 7;
		} else
        {
			if (pos.y < 16)
				return 8;
			if(pos.y < 32)
				return 9;
			if(pos.y < 48)
				return 10;
			return 11;
		}
	}

	/// <summary>
	/// Only non-void cells are affected. The room or area currently on show is hidden when the hit
	/// cell belongs to it, and then the cell is destroyed in repair mode.
	/// </summary>
	public void meteorHit(cord pos)
	{
		// make sure cells not void
		if (cellID[pos.z, pos.x, pos.y] != (int)cellValues.none)
		{
			// Show/hide rooms involved
			if (currentRoom == getRoomID(pos))
				hideRoom(currentRoom);

			if (currentArea == getAreaID(pos))
				hideArea(currentArea);

			// Uses a fixed volume of -10, unlike the layer-based getVolume used elsewhere.
			AudioHandler.PlaySound("Misc/blast" + UnityEngine.Random.Range(0, 4).ToString(), -10f);
			destroyCell(pos.x, pos.y, pos.z, true);
			builderUI.RattleStation(true);
		}
	}

	/// <summary>
	/// Each of the amount iterations takes a pooled sprite from getPoop and starts its own movement
	/// coroutine, so an amount of zero or less spawns nothing.
	/// </summary>
	public void spawnPoops(cord pos, int rot, int amount)
    {
		for(int i = 0; i< amount; i++)
        {
			int num = getPoop();

			StartCoroutine(flingPoop(num, rot, pos));
		}
    }

	IEnumerator flingPoop(int id, int dir, cord pos)
    {
		SpriteRenderer poop = spawnedPoops[id];

        // The sprite is placed on the cell and then set 5 units from the camera's z. Its sorting
        // order of 507 - z places higher layers lower in the sort.
        poop.transform.position = getCellPosition(pos.x, pos.y, pos.z);
        poop.transform.position = new Vector3(
            poop.transform.position.x,
            poop.transform.position.y,
            ((CameraController.self.mainCamera.transform.position.z) + 5));
        poop.gameObject.SetActive(true);
        poop.sortingOrder = 507 - pos.z;

        // get map
        List<int> map = new List<int>();
        // map[0] scales vertical speed and map[1] horizontal speed, with ranges set per direction;
        // the integer Random.Range excludes its maximum, so "up" gives 4 to 8 vertically and 2 to
        // 3 horizontally. dir must be 0 to 3, because otherwise map stays empty and map[1] throws.
        switch (dir)
        {
            case (0): // up
                map.Add(UnityEngine.Random.Range(4, 9));
                map.Add(UnityEngine.Random.Range(2, 4));
                break;
            case (1): // right
                map.Add(UnityEngine.Random.Range(8, 13));
                map.Add(UnityEngine.Random.Range(6, 8));
                break;
            case (2): // down
                map.Add(UnityEngine.Random.Range(12, 17));
                map.Add(UnityEngine.Random.Range(10, 12));
                break;
            case (3): // left
                map.Add(UnityEngine.Random.Range(15, 20));
                map.Add(UnityEngine.Random.Range(0, 2));
                break;
        }

        // Each frame moves the sprite by 0.22 × deltaTime × a random 0.5 to 1.5 jitter × the map
        // factor, so the path wobbles. The loop has no exit and runs until the coroutine is
        // stopped or this behaviour's object is disabled or destroyed.
        while (true)
        {
            poop.transform.position = new Vector3(
                poop.transform.position.x + (0.22f * Time.deltaTime * UnityEngine.Random.Range(0.5f, 1.5f) * map[1]),
                poop.transform.position.y + (0.22f * Time.deltaTime * UnityEngine.Random.Range(0.5f, 1.5f) * map[0]),
                poop.transform.position.z);
            yield return 0;
        }
    }

	/// <summary>
	/// Returns the index of the first inactive pooled sprite. If none is free, it instantiates a
	/// random prefab under transform.parent, appends its renderer and returns the new last index.
	/// </summary>
	int getPoop()
    {
		for (int i = 0; i < spawnedPoops.Count; i++)
			if (!spawnedPoops[i].gameObject.activeSelf)
				return i;
		int num = -1;
		GameObject newObj = Instantiate(poops[UnityEngine.Random.Range(0,poops.Length)], transform.parent);
		spawnedPoops.Add(newObj.GetComponent<SpriteRenderer>());
		num = spawnedPoops.Count - 1;

		return num;
	}

	/// <summary>
	/// num1, num2 and num3 are x, y and z. Only values above cellValues.none are handled, so void
	/// or negative cells do nothing.
	/// </summary>
	public void destroyCell(int num1, int num2, int num3, bool repair = false)
	{
		// make sure cell isn't void
		if (cellID[num3, num1, num2] > (int)cellValues.none)
		{
			// chunks
			Vector3 spawnPos = getCellPosition(num1, num2, num3);
			// Debris uses the same camera-relative z as flung sprites, and its chunk style (0 to
			// 4) is chosen by cell type, falling back to 0.
			spawnPos.z = (CameraController.self.mainCamera.transform.position.z) + 5;

			if (cellID[num3, num1, num2] == (int)cellValues.ground ||
				cellID[num3, num1, num2] == (int)cellValues.stair)
			{
				// normie chunks
				builderUI.self.spawnChunks(spawnPos, 0, 0);
			}
			else if (cellID[num3, num1, num2] >= (int)cellValues.magnetic && cellID[num3, num1, num2] <= (int)cellValues.nonfertile)
			{
				// asteroid chunks
				builderUI.self.spawnChunks(spawnPos, 1, 0);
			}
			else if (cellID[num3, num1, num2] == (int)cellValues.oilAsteroid)
			{
				// oil chunks
				builderUI.self.spawnChunks(spawnPos, 2, 0);
			}
			else if (cellID[num3, num1, num2] == (int)cellValues.purpleFertile)
			{
				// purple chunks
				builderUI.self.spawnChunks(spawnPos, 3, 0);
			}
			else if (cellID[num3, num1, num2] == (int)cellValues.crystalAsteroid)
			{
				// crystal chunks
				builderUI.self.spawnChunks(spawnPos, 4, 0);
			}
			else
			{
				// normie again
				builderUI.self.spawnChunks(spawnPos, 0, 0);
			}

			cord pos = new cord(num1, num2, num3);
			// oldCell is kept so the repair job can rebuild the same cell type. Meeple tasks on
			// the cell are cancelled only for cell IDs below 5, and the cell is then set to -1.
			int oldCell = getCellID(pos);

			// free up any meeplez on the cell
			if (cellID[num3, num1, num2] < 5)
				meeple.cancelTasks(pos);

			// destroy cell and item on it
			CommissionCellChange(num1, num2, num3, -1);

			// The item is cleared only if one is present, also using -1.
			if (itemID[num3, num1, num2] != (int)UniversalConstants.items.none)
				CommissionItemChange(num1, num2, num3, -1, 0, null);

			// In repair mode a job carrying oldCell is queued, and updateJobCell runs at once so
			// its marker shows without waiting for another refresh.
			if (repair)
			{
				// create job to repair 
				job eject = new job(pos, 2, 5, oldCell, 0, 0);
                meeple.addJob(eject);
				// make sure the new job is visible
				updateJobCell(pos.x, pos.y, pos.z);

				// set oxygen
				int roomID = playerBuilder.roomID[pos.z, pos.x, pos.y];
				// The bounds check keeps the room index inside roomOxygen before the breached
				// room's oxygen is set to zero.
				if (playerBuilder.roomOxygen.Count > roomID)
					playerBuilder.roomOxygen[roomID] = 0;

				// fling not suited away
				for (int i = 0; i < meeple.meeps.Count; i++)
				{
					// Every meeple on the cell or any cell touching it, diagonals included, is
					// affected: unsuited ones are flung into space and suited ones are marked as
					// not indoors.
					if (cord.sameOrAdjacentOrDiagonal(meeple.meeps[i].p, pos))
					{
						if (!meeple.meeps[i].suited)
							meeple.meeps[i].flingIntoSpace(-1);
						else
							meeple.meeps[i].indoors = false;
					}
				}
			}
		}
	}

	// ---------------- Cell Rendition ---------------
	public void clearJobCell(cord pos)
    {
		// Only disables the indicator and scaffold, keeping the objects so updateJobCell and
		// updateScaffold can reuse them.
		if (jobRens[pos.z, pos.x, pos.y] != null)
			jobRens[pos.z, pos.x, pos.y].enabled = false;
		if (scaffold[pos.z, pos.x, pos.y] != null)
			scaffold[pos.z, pos.x, pos.y].SetActive(false);
	}
	/// <summary>
	/// Gathers jobs of three roles at the cell and picks the first one whose role is not
	/// repair_remove. If every job is repair_remove, the last one is used. For example, [repair,
	/// build] selects index 1, and [repair, repair] also selects index 1.
	/// </summary>
	public void updateJobCell(int num1, int num2, int num3, bool unsuspend = false)
	{
		// this function determines what icon / scaffold is present on a cell.
		cord pos = new cord(num1, num2, num3);
		Vector3 thisCellPos = getCellPosition(num1, num2, num3);
		// Indicators sit 0.011 in z from the cell. Non-repair jobs move a further 0.05 when the
		// roof shows, and repair marks are reset to 0.001 further down.
		thisCellPos.z -= 0.011f;

		// GetLength(1), (2) and (0) are the x, y and z sizes of cellID. Out-of-range cells skip
		// all tile work but still reach the item-animator check at the end.
		if(num1 >= 0 && num1 < cellID.GetLength(1) &&
			num2 >= 0 && num2 < cellID.GetLength(2) &&
			num3 >= 0 && num3 < cellID.GetLength(0))
        {
			List<int> types = new List<int>() { (int)jobTypes.complete_remove, (int)jobTypes.complete_build, (int)jobTypes.repair_remove };
			List<job> jobsHere = new List<job>();
			for(int i = 0;i < types.Count; i++)
				jobsHere.AddRange(meeple.getJobs(pos, types[i]));
			bool foundAnyJob = jobsHere.Count > 0;
			int foundIndex = -1;
			for(int i = 0; i < jobsHere.Count; i++)
            {
				foundIndex = i;
				if(jobsHere[i].role != (int)jobTypes.repair_remove)
					break;
			}

			if (showRoof && foundAnyJob && jobsHere[foundIndex].role != (int)jobTypes.repair_remove)
			{
				// bump up the job viewer so it's not hidden underneath the roof
				thisCellPos.z -= 0.05f;
			}

			// The job tile is created once per cell, starts disabled and takes the layer material
			// for its z.
			if (jobTiles[num3,num1,num2] == null)
			{
				// make new job tile
				jobTiles[num3, num1, num2] = Instantiate(jobGridPrefab, thisCellPos, Quaternion.identity, mainObjectParent);
				jobRens[num3, num1, num2] = jobTiles[num3, num1, num2].GetComponent<SpriteRenderer>();
				jobRens[num3, num1, num2].enabled = false;

				jobRens[num3, num1, num2].material = layerMaterials[num3];
			}

			// Unsuspending clears the suspended flag and the noPathID list, so meeples can try the
			// job again.
			if(foundAnyJob && unsuspend)
            {
				jobsHere[foundIndex].suspended = false;
				jobsHere[foundIndex].noPathID.Clear();
			}

			// if cell has no job, or a utility build job
			if (!foundAnyJob || (
				jobsHere[foundIndex].role == (int)jobTypes.complete_build &&
				(jobsHere[foundIndex].newCellType == (int)jobTypes.utilityCell ||
				jobsHere[foundIndex].newCellType == (int)jobTypes.complete_utilityRemove)))
			{
				// remove job indicator, disable scaffold and do nothing else
				jobRens[num3, num1, num2].enabled = false;
				// Utility builds hide the indicator. Their scaffold is only drawn where the cell
				// has a floor and no item.
				if (scaffold[num3, num1, num2] != null)
				{
					scaffoldRens[num3, num1, num2].enabled = false;
				}
				if(foundAnyJob && jobsHere[foundIndex].role == (int)jobTypes.complete_build)
                {
					if(jobsHere[foundIndex].newCellType == (int)jobTypes.utilityCell || jobsHere[foundIndex].newCellType == (int)jobTypes.complete_utilityRemove)
                    {
						if (getItemID(jobsHere[foundIndex].pos) == (int)UniversalConstants.items.none && getCellID(jobsHere[foundIndex].pos) != (int)cellValues.none)
						{
							// update scaffold for this cell
							updateScaffold(num1, num2, num3, foundAnyJob, jobsHere[foundIndex]);
						}
                    }
                }
			}
			else
			{
				// update job indicator
				if (jobsHere[foundIndex].role == (int)jobTypes.repair_remove)
				{
					// Repair marks use a poop sprite chosen by progress: above 30 gives 3, above
					// 20 gives 2, above 10 gives 1, and above 0 gives 0. For example, progress 25
					// shows poops[2], while progress of 0 or less keeps the previous sprite.
					thisCellPos = getCellPosition(num1, num2, num3);
					thisCellPos.z -= 0.001f;
					jobRens[num3, num1, num2].enabled = true;
					if (jobsHere[foundIndex].progress > 30)
						jobRens[num3, num1, num2].sprite = sprites.poops[3];
					else if (jobsHere[foundIndex].progress > 20)
						jobRens[num3, num1, num2].sprite = sprites.poops[2];
					else if (jobsHere[foundIndex].progress > 10)
						jobRens[num3, num1, num2].sprite = sprites.poops[1];
					else if (jobsHere[foundIndex].progress > 0)
						jobRens[num3, num1, num2].sprite = sprites.poops[0];

					// vent damage on top
					if (scaffold[num3, num1, num2] != null)
						scaffold[num3, num1, num2].SetActive(false);
				} else
                {
					// scaffolding... applied below
					if (jobsHere[foundIndex].newCell == (int)cellValues.none &&
					jobsHere[foundIndex].role <= (int)jobTypes.complete_build)
					{
						// if this is to destroy a cell / item, OR, newCell is a removal of a cell / item
						// apply 'scaffolding' indicator to this cell!!!
						int newCellType = jobsHere[foundIndex].newCellType;
						// Only jobs whose newCell is none and whose role is at most complete_build
						// in enum order reach this branch. The colour comes from assigned first,
						// then idle (a lighter tint for cell and item work), then suspended.
						jobRens[num3, num1, num2].enabled = true;
						if (jobsHere[foundIndex].assigned > 0)
						{
							// assigned
							jobRens[num3, num1, num2].color = assignedColor;
						}
						else
						{
							if (!jobsHere[foundIndex].suspended)
							{
								// idle operation
								if (newCellType == (int)jobTypes.cell || newCellType == (int)jobTypes.item)
								{
									// more like construction
									jobRens[num3, num1, num2].color = new Color(1f, 1f, 1f, 0.7f);
								}
								else
								{
									// ground removal etc
									jobRens[num3, num1, num2].color = idleColor;
								}
							}
							else if (jobsHere[foundIndex].suspended)
							{
								// suspended
								jobRens[num3, num1, num2].color = suspendedColor;
							}
						}
						if (newCellType == (int)jobTypes.cell)
						{
							jobRens[num3, num1, num2].sprite = workSelector;
						}
						else if (newCellType == (int)jobTypes.item)
						{
							jobRens[num3, num1, num2].sprite = workSelectorItem;
						} else if(newCellType == (int)jobTypes.removeCell)
                        {
							jobRens[num3, num1, num2].sprite = salvageSelector;
                        } else if(newCellType == (int)jobTypes.wallStrip)
                        {
							// Wall strips pick a left sprite for rotation 0 or 2 and a right one
							// otherwise. After the sprite is set, the indicator is hidden once
							// progress drops below startingProgress, because progress counts down
							// as work is done.
							if (jobsHere[foundIndex].rotation == 0 || jobsHere[foundIndex].rotation == 2)
								jobRens[num3, num1, num2].sprite = salvageWallSelectorLEFT;
							else
								jobRens[num3, num1, num2].sprite = salvageWallSelectorRIGHT;
                        }

						// hide the indicator once work has started
						if (jobsHere[foundIndex].progress < jobsHere[foundIndex].startingProgress)
							jobRens[num3, num1, num2].enabled = false;
					}
				}
				// Scaffold is updated for every non-repair job in this branch, even when no
				// indicator sprite was chosen.
				if (jobsHere[foundIndex].role != (int)jobTypes.repair_remove)
				{
					updateScaffold(num1, num2, num3, foundAnyJob, jobsHere[foundIndex]);
				}
			}
			// The tile is repositioned on every call, so a roof toggle takes effect on the next
			// refresh.
			jobTiles[num3, num1, num2].transform.position = thisCellPos;
		}

		// Items listed in spriteStageItem get setItemAnimator called for this cell on every
		// refresh.
		if (builderUI.spriteStageItem.Contains(getItemID(new cord(num1, num2, num3))))
			setItemAnimator(num1, num2, num3, false);
	}

	public void updateScaffold(int num1, int num2, int num3, bool keep, job jobHere, bool first = true)
    {
		// applies scaffolding icon onto current cell, based on progress
		Vector3 thisCellPos = getCellPosition(num1, num2, num3);
		thisCellPos.z -= 0.005f;
		if (showRoof)
            thisCellPos.z -= 0.05f;
		
		if (scaffold[num3,num1,num2] == null)
        {
			// make new scaffold tile
			scaffold[num3, num1, num2] = Instantiate(furniturePrefab, thisCellPos, Quaternion.identity, mainObjectParent);
			scaffoldRens[num3, num1, num2] = scaffold[num3, num1, num2].GetComponent<SpriteRenderer>();

			scaffoldRens[num3, num1, num2].material = layerMaterials[num3];
		}
		scaffold[num3, num1, num2].transform.position = thisCellPos;

		int toDo = (int)((jobHere.startingProgress - jobHere.progress) / (jobHere.startingProgress / 100f));

		int spriteNum = -1;
		if (jobHere.newCellType == (int)jobTypes.item &&
				builderUI.largeScaffoldFurniture.Contains(jobHere.newCell))
		{
			if (toDo >= 75)
				spriteNum = 3;
			else if (toDo >= 50)
				spriteNum = 2;
			else if (toDo >= 25)
				spriteNum = 1;
			else if (toDo > 05)
				spriteNum = 0;
		}
        else if (jobHere.newCellType == (int)jobTypes.removeCell || jobHere.newCellType == (int)jobTypes.complete_removeCell)
        {
            // Asteroid and fertile tiles get no scaffold. Other removals use frames 6 to 9 in
            // reverse of the build order, so deconstruction looks like construction played
            // backwards, and complete_removeCell always shows at least frame 9.
            int cellBeingRemoved = cellID[num3, num1, num2];
            if (builderUI.asteroidTiles.Contains(cellBeingRemoved))
            {
                // is asteroid or fertile, don't add scaffolding
                spriteNum = -1;
            }
            else
            {
                if (toDo >= 75)
                {
                    spriteNum = 6;
                }
                else if (toDo >= 50)
                {
                    spriteNum = 7;
                }
                else if (toDo >= 25)
                {
                    spriteNum = 8;
                }
                else if (toDo > 05 || (jobHere.newCellType == (int)jobTypes.complete_removeCell))
                {
                    // we want to show scaffolding for deconstruction
                    spriteNum = 9;
                }
            }
        }
        else if(jobHere.newCellType == (int)jobTypes.wallBuild)
        {
			// Wall builds use frame 10 and then 11; rotation 1 or 3 adds 2 to reach the
			// other-facing frames 12 and 13.
			if (toDo >= 50)
				spriteNum = 11;
			else if (toDo > 5)
				spriteNum = 10;

			// correct for wall orientation
			if(jobHere.rotation == 1 || jobHere.rotation == 3)
            {
				if(spriteNum != -1)
					spriteNum += 2;
            }

		} else if(jobHere.newCellType == (int)jobTypes.wallStrip)
        {
			if (toDo >= 50)
				spriteNum = 10;
			else if (toDo > 5)
				spriteNum = 11;

			// correct for wall orientation
			if (jobHere.rotation == 1 || jobHere.rotation == 3)
			{
				// Wall strips reverse the build order (11 and then 10) and apply the same rotation
				// shift.
				spriteNum += 2;
			}
		} else if(jobHere.newCellType == (int)jobTypes.item)
        {
			// Ordinary items use frame 4 and then 5.
			if (toDo >= 50)
				spriteNum = 5;
			else if (toDo > 5)
				spriteNum = 4;
		} else if(jobHere.newCellType == (int)jobTypes.utilityCell || jobHere.newCellType == (int)jobTypes.complete_utilityRemove)
        {
			if (toDo >= 80)
				spriteNum = 2;
			else if (toDo >= 60)
				spriteNum = 1;
			else if (toDo >= 40)
				spriteNum = 0;
			else if (toDo >= 20)
				spriteNum = 1;
			else if (toDo > 01)
				spriteNum = 2;
		} else if(jobHere.newCellType == (int)jobTypes.cell || jobHere.newCellType == (int)jobTypes.shipBuild)
        {
			// Cell and ship builds always get a frame from 6 to 9 and never -1.
			if (toDo >= 75)
				spriteNum = 9;
			else if (toDo >= 50)
				spriteNum = 8;
			else if (toDo >= 25)
				spriteNum = 7;
			else
				spriteNum = 6;
		}

		// With no frame chosen, an item shows a translucent preview of the finished piece in its
		// rotation, and a wall build shows a translucent tile-sheet frame (1 for rotation 0 or 2,
		// 2 otherwise); both are moved 0.05 forward. Any other type clears the sprite.
		if (spriteNum == -1)
		{
			// make transparent or disable
			if (jobHere.newCellType == (int)jobTypes.item)
			{
				scaffoldRens[num3, num1, num2].color = new Color(1f, 1f, 1f, 0.7f);
				scaffoldRens[num3, num1, num2].sprite = furnitureAnimator.spriteSheets[jobHere.newCell][2][rotationToSpriteDirection(jobHere.rotation)];

				thisCellPos.z -= 0.05f;
				scaffold[num3, num1, num2].transform.position = thisCellPos;
			} else if(jobHere.newCellType == (int)jobTypes.wallBuild)
            {
				scaffoldRens[num3, num1, num2].color = new Color(1f, 1f, 1f, 0.7f);
				int dir = (jobHere.rotation == 0 || jobHere.rotation == 2) ? 1 : 2;

				scaffoldRens[num3, num1, num2].sprite = sprites.tilesheet[jobHere.newCell][dir];

				thisCellPos.z -= 0.05f;
				scaffold[num3, num1, num2].transform.position = thisCellPos;
			}
			else
			{
				scaffoldRens[num3, num1, num2].sprite = null;
			}
		}
		else
		{
			if (jobHere.newCellType == (int)jobTypes.utilityCell || jobHere.newCellType == (int)jobTypes.complete_utilityRemove)
			{
				scaffoldRens[num3, num1, num2].sprite = sprites.utilityScaffolding[spriteNum];
				scaffoldRens[num3, num1, num2].color = Color.white;
			}
			else
			{
				scaffoldRens[num3, num1, num2].sprite = sprites.scaffolding[spriteNum];
				scaffoldRens[num3, num1, num2].color = Color.white;
			}
		}

		if (toDo >= 100)
		{
			scaffold[num3, num1, num2].SetActive(false);
			scaffoldRens[num3, num1, num2].enabled = false;
		}
		else
		{
			scaffold[num3, num1, num2].SetActive(true);
			scaffoldRens[num3, num1, num2].enabled = true;
		}

		// process adjacent tiles if this is a large item
		if(jobHere.newCellType == (int)jobTypes.item || jobHere.newCellType == (int)jobTypes.shipBuild ||
			jobHere.newCellType == (int)jobTypes.complete_removeCell)
        {
			// Item, ship and complete_removeCell jobs copy the same frame onto each cord in the
			// job's adjacents, creating missing tiles first.
			List<cord> adjacents = jobHere.adjacents;
			for(int i = 0; i < adjacents.Count; i++)
            {
				if(scaffold[adjacents[i].z, adjacents[i].x, adjacents[i].y] == null)
                {
					// make new scaffold tile
					scaffold[adjacents[i].z, adjacents[i].x, adjacents[i].y] = 
						Instantiate(furniturePrefab, thisCellPos, Quaternion.identity, mainObjectParent);
					scaffoldRens[adjacents[i].z, adjacents[i].x, adjacents[i].y] = 
						scaffold[adjacents[i].z, adjacents[i].x, adjacents[i].y].GetComponent<SpriteRenderer>();

					scaffoldRens[adjacents[i].z, adjacents[i].x, adjacents[i].y].material = layerMaterials[adjacents[i].z];
				}

				// make sure height is correct
				thisCellPos = getCellPosition(adjacents[i].x, adjacents[i].y, adjacents[i].z);
				thisCellPos.z -= 0.005f;
				if (showRoof)
					thisCellPos.z -= 0.05f;
				scaffold[adjacents[i].z, adjacents[i].x, adjacents[i].y].transform.position = thisCellPos;

				if (spriteNum == -1)
				{
					scaffoldRens[adjacents[i].z, adjacents[i].x, adjacents[i].y].sprite = null;
				}
				else
				{
					// make sure not still transparent
					if(scaffoldRens[num3, num1, num2].color.a > 0.5f)
						scaffoldRens[num3, num1, num2].color = Color.white;
					// A leftover 0.7-alpha preview on the main tile passes the 0.5 test and is
					// made opaque again once a real frame is shown.
					scaffoldRens[adjacents[i].z, adjacents[i].x, adjacents[i].y].sprite = sprites.scaffolding[spriteNum];
				}

				if (toDo >= 100)
				{
					scaffold[adjacents[i].z, adjacents[i].x, adjacents[i].y].SetActive(false);
					scaffoldRens[adjacents[i].z, adjacents[i].x, adjacents[i].y].enabled = false;
				}
				else
				{
					scaffold[adjacents[i].z, adjacents[i].x, adjacents[i].y].SetActive(true);
					scaffoldRens[adjacents[i].z, adjacents[i].x, adjacents[i].y].enabled = true;
				}
			}
        }
	}
	// ---------------- Cell Rendition ---------------

	public static void osmosisRooms(int num1, int num2)
	{
		// Empty rooms and exposures to vacuum
		if (num1 == (int)areaSet.void_space || num2 == (int)areaSet.void_space)
		{
			// If either room is void space, the oxygen held by both rooms, apart from index 0, is
			// taken off total production and both are set to zero. Otherwise, when both rooms have
			// cells and their per-cell levels differ, the combined oxygen is spread evenly per
			// cell and clamped to 0 to 100 per cell. For example, rooms of 4 and 2 cells holding
			// 300 and 0 average 50, giving 200 and 100.
			if (num1 != 0)
                self.oxygenProduction -= roomOxygen[num1];
			if (num2 != 0)
				self.oxygenProduction -= roomOxygen[num2];

			roomOxygen[num1] = 0;
			roomOxygen[num2] = 0;
		}
		else
		{
			float osmosisFactor = 0;
			if (rooms[num1].Count > 0 && rooms[num2].Count > 0)
				osmosisFactor = Mathf.Abs(roomOxygen[num1] / rooms[num1].Count - roomOxygen[num2] / rooms[num2].Count);

			if (osmosisFactor != 0)
			{
				float averaging = (roomOxygen[num1] + roomOxygen[num2]) / (rooms[num1].Count + rooms[num2].Count);
				roomOxygen[num1] = (int)((float)rooms[num1].Count * averaging);
				roomOxygen[num2] = (int)((float)rooms[num2].Count * averaging);

				if (roomOxygen[num1] < 0)
					roomOxygen[num1] = 0;
				if (roomOxygen[num1] > rooms[num1].Count * 100)
					roomOxygen[num1] = rooms[num1].Count * 100;
				if (roomOxygen[num2] < 0)
					roomOxygen[num2] = 0;
				if (roomOxygen[num2] > rooms[num2].Count * 100)
					roomOxygen[num2] = rooms[num2].Count * 100;
			}
		}
	}

	// > CELLS - rooms and living support
	public void removeCellFromRoom(cord pos)
    {
		// remove ref from room list
		int num = roomID[pos.z, pos.x, pos.y];
		// Uses the cell's stored roomID to find its list, and leaves that roomID entry unchanged.
		rooms[num].Remove(pos);

		// keep room oxygen from going negative
		if (roomOxygen[num] < 0)
			roomOxygen[num] = 0;
	}

	/// <summary>
	/// Scans every room list, for cells that may sit in a list other than the one roomID points to.
	/// </summary>
	public void removeCellFromRooms(cord pos)
    {
		// remove ref from ALL room lists (useful if target cell may be connected to rooms it is not in!!)
		for(int i = 0; i < rooms.Count; i++)
        {
			rooms[i].Remove(pos);
		}
	}

	// > Callocate cells to rooms
	public void addCellToRoom(cord pos, int num)
    {
		// Make sure cell is in room!
		if (!cellInMainRange(pos))
			return;

		// reset room hover
		hoveringOnRoom = -1;
		
		// add cell
		bool contains = false;
		// A linear scan with cord.same stops duplicates. roomID is only written when the cell is
		// newly added, and cells outside the main range are ignored.
		for(int i = 0; i < rooms[num].Count; i++)
        {
			if (cord.same(pos, rooms[num][i]))
				contains = true;
        }
		if (!contains)
		{
			rooms[num].Add(pos);
			roomID[pos.z, pos.x, pos.y] = num;
		}
	}

	/// <summary>
	/// Works like addCellToRoom but for areas, and also closes the quarters info window and menu.
	/// </summary>
	public void addCellToArea(cord pos, int num)
	{
		// Make sure cell is in room!
		if (!cellInMainRange(pos))
			return;

		// hide quarters info window and menu
		builderUI.self.hideQuartersInfo();
		builderUI.self.hideQuarterMenu();

		// add cell
		bool contains = false;
		for (int i = 0; i < areas[num].Count; i++)
		{
			if (cord.same(pos, areas[num][i]))
				contains = true;
		}
		if (!contains)
		{
			areas[num].Add(pos);
			areaID[pos.z, pos.x, pos.y] = num;
		}
	}

    public void removeCellFromArea(cord pos)
    {
		int num = areaID[pos.z, pos.x, pos.y];

		// remove ref from room list
		areas[num].Remove(pos);
	}

	public void removeCellFromAreas(cord pos)
	{
		for (int i = 0; i < areas.Count; i++)
        {
			areas[i].Remove(pos);
		}
	}

	/// <summary>
	/// pos holds cells on the sides of a new barrier. The room to split comes from pos[0], or else
	/// from the first listed cell whose room is not void. The method stops early if no such room is
	/// found or the room is empty.
	/// </summary>
	public void splitRoom(cord[] pos)
	{
		// reset room hover
		hoveringOnRoom = -1;

		int origRoom = roomID[pos[0].z, pos[0].x, pos[0].y];
		if (origRoom == (int)areaSet.void_space)
		{
			// Space outside mainship, check adjacent cells
			for (int j = 0; j < pos.Length; j++)
            {
				if(roomID[pos[j].z, pos[j].x, pos[j].y] != (int)areaSet.void_space && rooms[origRoom].Count > 0)
				{
					// we'll do this instead
					origRoom = roomID[pos[j].z, pos[j].x, pos[j].y];
					break;
				}
            }

			if (origRoom == (int)areaSet.void_space)
			{
				Debug.Log("splitRoom() - no adjacent rooms found or none found with Count > 0 (possibly changing exterior walls)");
				return;
			}
        }
		// oxyPerc is the room's oxygen as a fraction of its 100-per-cell maximum, e.g. 500 over 10
		// cells gives 0.5. It is taken before the room is cleared, so every piece keeps the same
		// concentration.
		if (rooms[origRoom].Count == 0)
		{
			Debug.Log("room size == 0, returning split method");
			return;
		}

		// get percentage of oxygen for when this room is recollated!
		float oxyPerc = roomOxygen[origRoom] / rooms[origRoom].Count * 0.01f;

		// collate sides that still hold together
		for (int i = 0; i < pos.Length; i++)
        {
			if (roomID[pos[i].z, pos[i].x, pos[i].y] == origRoom)
			{
				// make sure to only empty original room if it was in there
				roomID[pos[i].z, pos[i].x, pos[i].y] = 0;
			}
		}
		// Every cell of the old room gets roomID 0 and the list is emptied. collateRoom from
		// pos[0] then refills the original ID with the cells still connected, and any pos left at
		// 0 is collated as a new room.
		for (int i = 0; i < rooms[origRoom].Count; i++)
        {
			// wipe original room
			roomID[rooms[origRoom][i].z, rooms[origRoom][i].x, rooms[origRoom][i].y] = 0;
		}
		rooms[origRoom].Clear();

		collateRoom(pos[0], origRoom);
		// The part that keeps the original ID gets count × 100 × oxyPerc, e.g. 6 cells at 0.5
		// gives 300, clamped to the room's capacity.
		roomOxygen[origRoom] = (int)((float)rooms[origRoom].Count * 100 * oxyPerc);

		if (roomOxygen[origRoom] < 0)
			roomOxygen[origRoom] = 0;
		if (roomOxygen[origRoom] > rooms[origRoom].Count * 100)
			roomOxygen[origRoom] = rooms[origRoom].Count * 100;

		// make new rooms for sides not collated
		for (int i = 0; i < pos.Length; i++)
        {
			if(roomID[pos[i].z, pos[i].x, pos[i].y] == 0)
            {
				// new room
				collateRoom(pos[i], 0);
            }
        }

		// transfer oxygen
		for (int i = 1; i < pos.Length; i++)
		{
			// Starts from index 1 because pos[0] always stays in the original room; each side that
			// moved to another ID gets its share the same way.
			int newRoomID = roomID[pos[i].z, pos[i].x, pos[i].y];
			if (newRoomID != origRoom)
			{
				roomOxygen[newRoomID] = (int)((float)rooms[newRoomID].Count * 100 * oxyPerc);

				if (roomOxygen[newRoomID] < 0)
					roomOxygen[newRoomID] = 0;
				if (roomOxygen[newRoomID] > rooms[newRoomID].Count * 100)
					roomOxygen[newRoomID] = rooms[newRoomID].Count * 100;
			}
		}

		// trim
		int emptyRooms = 0;
		// Once more than 32 empty room lists have been counted, calibrateRoomAssignment runs once
		// and the scan stops.
		for(int i = 0;i < rooms.Count; i++)
        {
			if (rooms[i].Count == 0)
				emptyRooms += 1;
			if(emptyRooms > 32)
            {
				calibrateRoomAssignment();
				break;
			}
		}
	}

	/// <summary>
	/// Mirrors splitRoom for areas, with no oxygen to carry over.
	/// </summary>
	public void splitArea(cord[] pos)
	{
		int origRoom = areaID[pos[0].z, pos[0].x, pos[0].y];
		if (origRoom == (int)areaSet.void_space)
		{
			// Space outside mainship, check adjacent cells
			for (int j = 0; j < pos.Length; j++)
			{
				if (areaID[pos[j].z, pos[j].x, pos[j].y] != (int)areaSet.void_space && areas[origRoom].Count > 0)
				{
					// we'll do this instead
					origRoom = areaID[pos[j].z, pos[j].x, pos[j].y];
					break;
				}
			}

			if (origRoom == (int)areaSet.void_space)
			{
                Debug.Log("splitArea() - no adjacent areas found or none found with Count > 0");
				return;
			}
		}
		if (areas[origRoom].Count == 0)
		{
            Debug.Log("area size == 0, returning split method");
			return;
		}

		// collate sides that still hold together
		for (int i = 0; i < pos.Length; i++)
		{
			if (areaID[pos[i].z, pos[i].x, pos[i].y] == origRoom)
			{
				// make sure to only empty original room if it was in there
				areaID[pos[i].z, pos[i].x, pos[i].y] = 0;
			}
		}
		for (int i = 0; i < areas[origRoom].Count; i++)
		{
			// wipe original room
			areaID[areas[origRoom][i].z, areas[origRoom][i].x, areas[origRoom][i].y] = 0;
		}
		areas[origRoom].Clear();

		collateArea(pos[0], origRoom);
		for (int i = 0; i < pos.Length; i++)
		{
			if (areaID[pos[i].z, pos[i].x, pos[i].y] == 0)
			{
				// new room
				collateArea(pos[i], 0);
			}
		}

		// trim
		int emptyRooms = 0;
		for (int i = 0; i < areas.Count; i++)
		{
			if (areas[i].Count == 0)
				emptyRooms += 1;
			if (emptyRooms > 32)
			{
				calibrateAreaAssignment();
				break;
			}
		}
	}

	// CHANNELS - utilities
	public void removeCellFromChannel(cord pos, int id)
	{
		// channelID is indexed [z, x, y, channel]. The entire channel list this cell belonged to
		// is emptied, not just this cell, and the cell's ID is reset. Any of the six face
		// neighbours still assigned become seeds for splitChannel to rebuild the pieces; with none
		// left, only that channel's capacity is updated. Utility lines are then redrawn or wiped
		// to match the display toggle.
		int num = channelID[pos.z, pos.x, pos.y, id];

		// No need to remove from deleted channels / non-utility conduits
		if (id == 0)
			return;
		if (num == 0)
			return;

		channels[id][num].Clear();
		channelID[pos.z, pos.x, pos.y, id] = 0;

		// get adjacents
		List<cord> adjacent = new List<cord> {
			new cord(pos, 1, 0, 0),
			new cord(pos, -1, 0, 0),
			new cord(pos, 0, 1, 0),
			new cord(pos, 0, -1, 0),
			new cord(pos, 0, 0, 1),
			new cord(pos, 0, 0, -1)
		};

		// Split remaining cells into their own channels, creeping over the same tiles again to repopulate lists and update tech assignment
		List<cord> splitters = new List<cord>();
		for (int i = 0; i < adjacent.Count; i++)
		{
			if (channelID[adjacent[i].z, adjacent[i].x, adjacent[i].y, id] != 0)
				splitters.Add(adjacent[i]);
		}
		if (splitters.Count > 0)
		{
			// Split into different tech lists, assign IDs again
			splitChannel(splitters, id);
		} else
        {
			// update capacity
			updateChannelCapacity(id, num);
		}

		// update highlighted lines in real time
		if (showingUtilities)
			drawUtilityLines();
		else
			wipeUtilityLines();
	}

	/// <summary>
	/// Only adds a cell in the main range with no ID on this channel yet, and only if it is a
	/// utility item or tile or one of channel c's pieces.
	/// </summary>
	public void addCellToChannel(cord pos, int c)
	{
		// Only add if cell in main room and there is no assignment already
		if (!cellInMainRange(pos) ||
			channelID[pos.z, pos.x, pos.y, c] != 0)
			return;

		// Only add if this is a utility item, tile or utility channel piece
		if (!(
			builderUI.utilityItems.Contains(itemID[pos.z, pos.x, pos.y]) ||
			builderUI.utilityTiles.Contains(cellID[pos.z, pos.x, pos.y]) ||
			builderUI.channelFurniture[c].Contains(itemID[pos.z, pos.x, pos.y]) ||
			builderUI.channelTile[c].Contains(cellID[pos.z, pos.x, pos.y])
			))
			return;

		int adjacentTo = -1;
		List<int> adjacentTos = new List<int>();

		// get adjacents
		List<cord> adjacent = new List<cord>{
			new cord(pos, 1, 0, 0),
			new cord(pos, -1, 0, 0),
			new cord(pos, 0, 1, 0),
			new cord(pos, 0, -1, 0),
			new cord(pos, 0, 0, 1),
			new cord(pos, 0, 0, -1)
		};
		for (int i = 0; i < adjacent.Count; i++)
        {
			// The first assigned face neighbour's channel is adopted for this cell. Neighbours
			// with a different channel ID are gathered and merged into the adopted one.
			if (channelID[adjacent[i].z, adjacent[i].x, adjacent[i].y, c] != 0)
			{
				if (adjacentTo == -1)
				{
					// not adjacent to anything yet - just add!
					adjacentTo = channelID[adjacent[i].z, adjacent[i].x, adjacent[i].y, c];
					channelID[pos.z, pos.x, pos.y, c] = adjacentTo;
					channels[c][adjacentTo].Add(pos);
				}
				else if(channelID[adjacent[i].z, adjacent[i].x, adjacent[i].y, c] != adjacentTo)
                {
					// combine two lists if IDs do not match
					adjacentTos.Add(channelID[adjacent[i].z, adjacent[i].x, adjacent[i].y, c]);
				}
			}
		}

		// combine lists of adjacent cells (cells.Count == 0 if non of the above adjacent ifs worked)
		for (int i = 0; i < adjacentTos.Count; i++)
			mergeChannels(adjacentTo, adjacentTos[i], c);

		// didn't find any adjacents - so make a new list
		if (adjacentTo == -1)
		{
			// Make sure there is at least one list in chan at all
			if (channels[c].Count == 0)
			{
				// ID 0 means unassigned, so an empty channel table first gets a placeholder at
				// index 0, making the first real channel 1. channelAmount and channelMax grow
				// alongside channels to keep the same indices.
				channels[c].Add(new List<cord>());
				channelAmount[c].Add(0);
				channelMax[c].Add(0);
			}

			// expand the list by one
			channels[c].Add(new List<cord>());
			channelAmount[c].Add(0);
			channelMax[c].Add(0);

			// Add current pos to the new list
			adjacentTo = channels[c].Count - 1;
			// A cell with no assigned neighbours starts a new channel at the last index and
			// collates outward from pos. A cell that joined an existing channel instead updates
			// that channel's capacity.
			channelID[pos.z, pos.x, pos.y, c] = adjacentTo;
			collateChannel(pos, c, adjacentTo);
		}
		else
        {
			updateChannelCapacity(c, adjacentTo);
		}
	}
}
