/*
 * Moves a meeple around its grid for idle wandering, fades it out after death, and fires a pooled
 * laser at a cell. idleWalk picks one random open neighbouring cell and repeats that same step up
 * to a random count. It animates the sprite in sub-steps before updating the grid cord p. Indoors
 * it walks or climbs and reacts to filth; outdoors it flies with a looping jetpack sound. idleWalk
 * holds pathing and inAction, and shootAt holds inAction, and these flags keep other actions from
 * starting meanwhile. fadeAway unregisters the meeple before fading and destroying it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class meeple : MonoBehaviour
{
	/// <summary>
	/// max caps the step count. The chosen direction stays fixed for the whole walk, and each step
	/// re-checks its target cell, so the walk can end early.
	/// </summary>
	private IEnumerator idleWalk(int max)
	{
		// Another action already owns the meeple, so this walk exits at once; pathingCoroutine is
		// still reset so it does not stay set for a routine that did nothing.
		if (inAction || performingTask || pathing)
		{
			Debug.Log("cannot idle walk - " + meepName + " - Pathing = " + pathing.ToString() + " - performingTask = " + performingTask.ToString() + " - inAction = " + inAction.ToString());
			pathingCoroutine = null;
			yield break;
		}
		pathing = true;
		inAction = true;
		// Integer Random.Range excludes its upper bound, so this gives 1..max; for max = 3 the
		// walk is 1, 2 or 3 steps.
		int maxAllowedSteps = Random.Range(1, max + 1);
		List<int> possibleDirections = new List<int>();
		// Direction codes 0–3 are planar moves and 4–5 are vertical; indoors the cells are tested
		// with the walking rules for the meeple's role.
		if (indoors)
		{
			if (pathfinding.checkCellWalkable(p, new cord(p.x - 1, p.y, p.z), role))
			{
				possibleDirections.Add(0);
			}
			if (pathfinding.checkCellWalkable(p, new cord(p.x, p.y + 1, p.z), role))
			{
				possibleDirections.Add(1);
			}
			if (pathfinding.checkCellWalkable(p, new cord(p.x + 1, p.y, p.z), role))
			{
				possibleDirections.Add(2);
			}
			if (pathfinding.checkCellWalkable(p, new cord(p.x, p.y - 1, p.z), role))
			{
				possibleDirections.Add(3);
			}
			if (checkCellWalkable(p.z + 1, p.x, p.y))
			{
				possibleDirections.Add(4);
			}
			if (checkCellWalkable(p.z - 1, p.x, p.y))
			{
				possibleDirections.Add(5);
			}
		}
		else
		{
			// Outdoors the codes map to +x, +y, -y, -x, +z, -z, matching the offsets applied
			// further down.
			if (pathfinding.checkCellFlyable(new cord(p, 1, 0, 0)))
			{
				possibleDirections.Add(0);
			}
			if (pathfinding.checkCellFlyable(new cord(p, 0, 1, 0)))
			{
				possibleDirections.Add(1);
			}
			if (pathfinding.checkCellFlyable(new cord(p, 0, -1, 0)))
			{
				possibleDirections.Add(2);
			}
			if (pathfinding.checkCellFlyable(new cord(p, -1, 0, 0)))
			{
				possibleDirections.Add(3);
			}
			if (pathfinding.checkCellFlyable(new cord(p, 0, 0, 1)))
			{
				possibleDirections.Add(4);
			}
			if (pathfinding.checkCellFlyable(new cord(p, 0, 0, -1)))
			{
				possibleDirections.Add(5);
			}
		}
		int directionToGo = 0;
		// With no open neighbour the walk ends here and releases both flags it just set.
		if (possibleDirections.Count > 0)
		{
			directionToGo = possibleDirections[Random.Range(0, possibleDirections.Count)];
		}
		else
		{
			pathingCoroutine = null;
			pathing = false;
			inAction = false;
			yield break;
		}
		// Only planar directions update the facing, so a climb keeps the meeple facing the way it
		// last walked.
		if (directionToGo < 4)
		{
			lastDirection = directionToGo;
		}
		int xDif = 0;
		int yDif = 0;
		int zDif = 0;
		if (directionToGo == 0)
		{
			xDif++;
		}
		else if (directionToGo == 1)
		{
			yDif++;
		}
		else if (directionToGo == 2)
		{
			yDif--;
		}
		else if (directionToGo == 3)
		{
			xDif--;
		}
		else if (directionToGo == 4)
		{
			zDif++;
		}
		else if (directionToGo == 5)
		{
			zDif--;
		}
		// The jetpack loop plays only for a living, conscious meeple outside, and it is stopped
		// after the step loop.
		if (!indoors && !dead && !unconscious)
		{
			aud.Stop();
			aud.loop = true;
			aud.clip = (AudioClip)Resources.Load("Audio/Meeple/jetpack");
			aud.Play();
		}
		for (int i = 0; i < maxAllowedSteps; i++)
		{
			if (indoors)
			{
				// The cell is re-checked on every step because p moves after each one; a blocked
				// cell ends the walk with the steps taken so far.
				cord cellToCheck = new cord(p, xDif, yDif, zDif);
				bool cellIsWalkable = pathfinding.checkCellWalkable(p, cellToCheck, role);
				if (!cellIsWalkable)
				{
					break;
				}
				// Furniture in the cell being entered is animated as the meeple moves into it.
				if (playerBuilder.itemID[p.z + zDif, p.x + xDif, p.y + yDif] > 0)
				{
					playerBuilder.animateItem(p.x + xDif, p.y + yDif, p.z + zDif);
				}
				Vector3 smoothStep = transform.position;
				// One cell is crossed in 24 sub-steps, each moving xdiff/24 and ydiff/24. The
				// branches below flip the signs per direction, and vertical moves use zdiff along
				// y with no x drift and a single depth shift of ±1.
				float yAD = ydiff / 24f;
				float xAD = xdiff / 24f;
				float zAD = 0f;
				if (directionToGo == 0)
				{
					zAD += 0.01f;
					xAD = xdiff / 24f * -1f;
				}
				else if (directionToGo == 1)
				{
					zAD += 0.01f;
				}
				else if (directionToGo == 2)
				{
					zAD -= 0.01f;
					yAD = ydiff / 24f * -1f;
					xAD = xdiff / 24f * -1f;
				}
				else if (directionToGo == 3)
				{
					zAD -= 0.01f;
					yAD = ydiff / 24f * -1f;
				}
				else if (directionToGo == 4)
				{
					if (!aud.isPlaying)
					{
						PlaySound("Meeple/climbing");
					}
					zAD -= 1f;
					yAD = zdiff / 24f;
					xAD = 0f;
				}
				else if (directionToGo == 5)
				{
					if (!aud.isPlaying)
					{
						PlaySound("Meeple/climbing");
					}
					zAD += 1f;
					yAD = zdiff / 24f * -1f;
					xAD = 0f;
				}
				if (directionToGo < 4)
				{
					if (suited)
					{
						PlayAnim("suitwalk", directionToGo, false, true, 10);
					}
					else
					{
						PlayAnim("walk", directionToGo, false, true, 10);
					}
				}
				else if (suited)
				{
					PlayAnim("suitclimb", directionToGo, false, true, 10);
				}
				else
				{
					PlayAnim("climb", directionToGo, false, true, 10);
				}
				bool movingForward = false;
				// Higher time scales skip sub-steps: mod is timeScale - 1, and each iteration
				// moves timeScale sub-steps' worth. At timeScale 2, x runs 0, 2, …, 22, which is
				// twelve iterations at double distance, so the full cell is still crossed; the
				// sub-step at x = 23 is never scaled.
				for (int x = 0; x < 24; x++)
				{
					int mod = (int)(Time.timeScale - 1f);
					float wt = 0.02f;
					float wMod = xAD;
					float hMod = yAD;
					if (x != 23)
					{
						wMod *= (int)Time.timeScale;
						hMod *= (int)Time.timeScale;
						wt *= Time.timeScale;
					}
					// The depth shift is applied once, partway through the move: a positive zAD at
					// sub-step 13, a negative one as early as sub-step 4.
					if (x >= 13 && zAD > 0f && !movingForward)
					{
						movingForward = true;
						smoothStep.z += zAD;
					}
					else if (x >= 4 && zAD < 0f && !movingForward)
					{
						movingForward = true;
						smoothStep.z += zAD;
					}
					smoothStep.y += hMod;
					smoothStep.x += wMod;
					transform.localPosition = smoothStep;
					if (playerBuilder.self.camFollowID == this)
					{
						playerBuilder.self.camUpdate();
					}
					yield return new WaitForSeconds(wt);
					x += mod;
				}
				// The grid position changes only after the sprite has finished moving. Planar
				// moves then refresh transparency, and vertical moves call reAlignPosition.
				if (directionToGo == 0)
				{
					p.x++;
					setTransparency();
				}
				else if (directionToGo == 1)
				{
					p.y++;
					setTransparency();
				}
				else if (directionToGo == 2)
				{
					p.y--;
					setTransparency();
				}
				else if (directionToGo == 3)
				{
					p.x--;
					setTransparency();
				}
				else if (directionToGo == 4)
				{
					p.z++;
					reAlignPosition();
				}
				else if (directionToGo == 5)
				{
					p.z--;
					reAlignPosition();
				}
				// The filth reaction runs only when unsuited and outside the filthWait cooldown.
				// The progress of getFirstJob(p, 5) on the new cell picks the mood change: trait 6
				// gains mood above 100 and 150, trait 7 loses from above 20, and others lose from
				// above 50. For example, progress 120 gives +1 with trait 6, -20 with trait 7 and
				// -10 otherwise. Each mood change starts filthCooldown.
				if (!suited && !filthWait)
				{
					job filth = getFirstJob(p, 5);
					if (filth != null)
					{
						newMood(11);
						if (miscTraits.Contains(6))
						{
							if (filth.progress > 150)
							{
								mood(5, "Comfortable with the environment");
								StartCoroutine(filthCooldown());
							}
							else if (filth.progress > 100)
							{
								mood(1, "At home with the environment");
								StartCoroutine(filthCooldown());
							}
						}
						else if (miscTraits.Contains(7))
						{
							if (filth.progress > 150)
							{
								mood(-50, "Mortified by the environment");
								StartCoroutine(filthCooldown());
							}
							else if (filth.progress > 100)
							{
								mood(-20, "Repulsed by the environment");
								StartCoroutine(filthCooldown());
							}
							else if (filth.progress > 50)
							{
								mood(-10, "Sickened by the environment");
								StartCoroutine(filthCooldown());
							}
							else if (filth.progress > 20)
							{
								mood(-5, "Irritated from the mess");
								StartCoroutine(filthCooldown());
							}
						}
						else if (filth.progress > 150)
						{
							mood(-20, "Grotesque environment");
							StartCoroutine(filthCooldown());
						}
						else if (filth.progress > 100)
						{
							mood(-10, "Filthy environment");
							StartCoroutine(filthCooldown());
						}
						else if (filth.progress > 50)
						{
							mood(-5, "Dirty environment");
							StartCoroutine(filthCooldown());
						}
					}
				}
			}
			else if (!dead && !unconscious)
			{
				// Flight mirrors the indoor step with 12 sub-steps, depth shifts at sub-steps 8
				// and 3, and no filth check. A dead or unconscious meeple outdoors spends its
				// steps without moving.
				cord cellToCheck = new cord(p, xDif, yDif, zDif);
				bool cellIsFlyable = pathfinding.checkCellFlyable(cellToCheck);
				if (!cellIsFlyable)
				{
					break;
				}
				if (playerBuilder.itemID[p.z + zDif, p.x + xDif, p.y + yDif] > 0)
				{
					playerBuilder.animateItem(p.x + xDif, p.y + yDif, p.z + zDif);
				}
				Vector3 smoothStep = transform.position;
				float yAD = ydiff / 12f;
				float xAD = xdiff / 12f;
				float zAD = 0f;
				if (directionToGo == 0)
				{
					zAD += 0.01f;
					xAD = xdiff / 12f * -1f;
				}
				else if (directionToGo == 1)
				{
					zAD += 0.01f;
				}
				else if (directionToGo == 2)
				{
					zAD -= 0.01f;
					yAD = ydiff / 12f * -1f;
					xAD = xdiff / 12f * -1f;
				}
				else if (directionToGo == 3)
				{
					zAD -= 0.01f;
					yAD = ydiff / 12f * -1f;
				}
				else if (directionToGo == 4)
				{
					zAD -= 1f;
					yAD = zdiff / 12f;
					xAD = 0f;
				}
				else if (directionToGo == 5)
				{
					zAD += 1f;
					yAD = zdiff / 12f * -1f;
					xAD = 0f;
				}
				// Only planar moves switch to the fly clip; vertical moves keep whatever clip is
				// already playing.
				if (directionToGo < 4)
				{
					PlayAnim("fly", directionToGo, false, true, 10);
				}
				bool movingForward = false;
				for (int x = 0; x < 12; x++)
				{
					int mod = (int)(Time.timeScale - 1f);
					float wt = 0.02f;
					float wMod = xAD;
					float hMod = yAD;
					if (x != 11)
					{
						wMod *= (int)Time.timeScale;
						hMod *= (int)Time.timeScale;
						wt *= Time.timeScale;
					}
					if (x >= 8 && zAD > 0f && !movingForward)
					{
						movingForward = true;
						smoothStep.z += zAD;
					}
					else if (x >= 3 && zAD < 0f && !movingForward)
					{
						movingForward = true;
						smoothStep.z += zAD;
					}
					smoothStep.y += hMod;
					smoothStep.x += wMod;
					transform.localPosition = smoothStep;
					if (playerBuilder.self.camFollowID == this)
					{
						playerBuilder.self.camUpdate();
					}
					yield return new WaitForSeconds(wt);
					x += mod;
				}
				if (directionToGo == 0)
				{
					p.x++;
					setTransparency();
				}
				else if (directionToGo == 1)
				{
					p.y++;
					setTransparency();
				}
				else if (directionToGo == 2)
				{
					p.y--;
					setTransparency();
				}
				else if (directionToGo == 3)
				{
					p.x--;
					setTransparency();
				}
				else if (directionToGo == 4)
				{
					p.z++;
					reAlignPosition();
				}
				else if (directionToGo == 5)
				{
					p.z--;
					reAlignPosition();
				}
			}
		}
		// Stops any sound started during the walk and turns looping back off.
		aud.Stop();
		aud.loop = false;
		// The idle faces lastDirection, so after a climb the meeple keeps its earlier facing;
		// suited meeples idle in the flying pose.
		if (!suited)
		{
			if (directionToGo == 0)
			{
				PlayAnim("idle", directionToGo, false, true, 10);
			}
			else
			{
				PlayAnim("idle", lastDirection, false, true, 10);
			}
		}
		else if (directionToGo == 0)
		{
			PlayAnim("flyidle", directionToGo, false, true, 10);
		}
		else
		{
			PlayAnim("flyidle", lastDirection, false, true, 10);
		}
		// The flags are released only after this pause, so nothing new starts on the meeple within
		// 0.2 s of arriving.
		yield return new WaitForSeconds(0.2f);
		inAction = false;
		pathing = false;
		pathingCoroutine = null;
		// A single-step walk has an even chance of chaining into move(4).
		if (max == 1 && Random.Range(0, 2) == 0)
		{
			move(4);
		}
	}

	/// <summary>
	/// Removes and reindexes the meeple before fading, so list lookups stop finding it at once. If
	/// NeedOfficer then reports true, speed is set to 0 and the NewOfficerRequired event loads.
	/// </summary>
	private IEnumerator fadeAway()
	{
		meeps.Remove(this);
		reIndexMeeps();
		if (NeedOfficer())
		{
			builderUI.self.setSpeed(0f);
			EventSystemHandler.LoadEvent("NewOfficerRequired", 0);
		}
		Color fade = Color.white;
		// Alpha drops by 0.01 from the renderer's current value every 0.25 s of scaled time. From
		// full opacity it reaches 0 after 100 iterations (25 s), and the object is destroyed after
		// 300 iterations, about 75 s. Resetting the colour to white each time discards any tint.
		for (int count = 0; count < 300; count++)
		{
			yield return new WaitForSeconds(0.25f);
			fade.a = ren.color.a;
			fade.a -= 0.01f;
			ren.color = fade;
		}
		Destroy(gameObject);
	}

	private IEnumerator shootAt(cord pos)
	{
		Track("SHOOTING");
		// A target out of range, or a dead or unconscious shooter, returns before inAction is set.
		if (cord.distance(pos, p) > range)
		{
			yield break;
		}
		if (dead || unconscious)
		{
			yield break;
		}
		inAction = true;
		// The aim point is the cell position raised by 0.35. If the current target stands on that
		// cell, its own transform is used instead, and the small z offset is applied either way.
		Vector3 targetPos = playerBuilder.getCellPosition(pos.x, pos.y, pos.z);
		targetPos.y += 0.35f;
		if (target != null && cord.same(pos, target.p))
		{
			targetPos = target.transform.position;
		}
		targetPos.z -= 0.006f;
		// Lasers are pooled: the first inactive one is reused, and a new one is instantiated and
		// appended only when all are in use.
		int index = -1;
		for (int b = 0; b < laser.Count; b++)
		{
			if (!laser[b].activeSelf)
			{
				index = b;
				break;
			}
		}
		if (index == -1)
		{
			laser.Add(Instantiate((GameObject)Resources.Load("Prefabs/laser"), targetPos, Quaternion.identity));
			index = laser.Count - 1;
		}
		int direct = convertRotationToDirection(cord.direction(p, pos));
		lastDirection = direct;
		if (!suited)
		{
			PlayAnim("shoot", direct, false, true, 10);
		}
		else
		{
			PlayAnim("suitshoot", direct, false, true, 10);
		}
		// The shot leaves after a 0.2 s wind-up. Inside a pillbox, the furniture sprite at the
		// meeple's cell plays its own shoot clip.
		yield return new WaitForSeconds(0.2f);
		if (inPillbox)
		{
			furnitureAnimator.Animate(playerBuilder.itemRens[p.z, p.x, p.y], "shoot", 112, playerBuilder.rotationToSpriteDirection(direct), false, true);
		}
		PlaySound("Misc/tinyLaser" + Random.Range(0, 2).ToString());
		if (dead || unconscious)
		{
			yield break;
		}
		if (!suited)
		{
			PlayAnim("idle", direct, false, true, 10);
		}
		else
		{
			PlayAnim("flyidle", direct, false, true, 10);
		}
		laser[index].transform.position = transform.position;
		laser[index].SetActive(true);
		// The beam travels in 7 hops of 0.015 s, starting 0.35 above the shooter, and each hop
		// covers one seventh of the shooter-to-aim distance.
		float yd = (targetPos.y - transform.position.y) / 7f;
		float xd = (targetPos.x - transform.position.x) / 7f;
		float zd = (targetPos.z - transform.position.z) / 7f;
		Vector3 beamPos = transform.position;
		beamPos.y += 0.35f;
		for (int o = 0; o < 7; o++)
		{
			beamPos.x += xd;
			beamPos.y += yd;
			beamPos.z += zd;
			laser[index].transform.position = beamPos;
			yield return new WaitForSeconds(0.015f);
		}
		laser[index].SetActive(false);
		// Damage lands only if the target is still on the aimed cell after the beam's flight. It
		// is 1, or 2 once research 49 is complete.
		if (target != null && cord.same(pos, target.p))
		{
			int damage = 1;
			if (builderUI.isResearchComplete(49))
			{
				damage++;
			}
			target.getShot(damage);
			target.alert(this);
			if (target.dead)
			{
				newLog(locHandler.getMeeptranslation("Killed a") + " " + target.mobName);
			}
		}
		// After a short pause the meeple is freed and looks for its next task at once. Role 9
		// shooters also gain 10 experience, and a one-in-three roll lifts mood.
		yield return new WaitForSeconds(0.105f);
		inAction = false;
		findSomethingToDo();
		if (role == 9)
		{
			addExp(role, 10);
		}
		if (Random.Range(0, 3) == 0)
		{
			newMood(6);
			mood(5, "Exciting job");
		}
	}
}
