/*
 * Runs each creature on the station map. Static tables indexed by mobID supply its stats, and the
 * self-restarting needClock coroutine calls doSomething at intervals; doSomething chooses an
 * action by behaviour type: attack a target, wander, eat, raid storage or leave. Movement goes
 * through goTo or findAirlock, which request a path and pass it to UsePath; UsePath stops any
 * running walk and starts followPath, which moves cell by cell, updates p, and then handles
 * airlock use, leaving the map or the next decision. The inAction flag acts as a shared lock: most
 * entry points return while it is set, and followPath, shootAt and getFoodFromAdjacent set and
 * clear it. The static mobs list holds every registered mob and feeds target search, hostile
 * checks and the end-of-assault check.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class mob : MonoBehaviour
{
    /// <summary>
    /// Holds the running followPath enumerator so StopPathing can stop it before a new path starts.
    /// </summary>
    IEnumerator pathingCoroutine;
    /// <summary>
    /// When set, tryToLeave walks to this ship's airlock instead of a map edge, and CheckAssaultEnd
    /// decrements its waitingFor count.
    /// </summary>
    public playerShipObject shipOrigin;

	/// <summary>
	/// Every registered mob; entries are removed on death or when a mob despawns at an edge or
	/// airlock.
	/// </summary>
	public static List<mob> mobs = new List<mob>();
	/// <summary>
	/// Laser pool shared by all mobs: shootAt reuses the first inactive entry and creates a new one
	/// only when all are active.
	/// </summary>
	public static List<GameObject> lasers = new List<GameObject>();
	/// <summary>
	/// All per-creature tables have 16 entries in the same order and are indexed by mobID, so a new
	/// creature must be added at the same position in every table. The behaviour value picks
	/// doSomething's switch case: 0 vermin, 1 jumpy, 5 egg, 6 hostile, 7 clown.
	/// </summary>
	public static List<int>
	mobBehaviours = new List<int>()
	{
	0, //GRUBBLE
	1, //HARRIT
	0, //BRUNDLE
	1, //BARHISSA
	6, //SQUARF
	6, //SQUERM
	6, //SQUUD
	5, //SQUIDNEST
	5, //SQUEEM
	6, //SQUILIUS
	0, //DOGGO
	1, //RHIN
	0, //SQUOOGE
	1, //CATO
	7, //CLOWN
	0, //SQUIENTIST
	}
	,
	//alliances: 0 = colony, 1 = neutral, 2 = local/land, 3 = attacking ship, 4 = pirate
		mobAlliances = new List<int>()
	{
	1, //GRUBBLE
	1, //HARRIT
	1, //BRUNDLE
	1, //BARHISSA
	3, //SQUARF
	3, //SQUERM
	3, //SQUUD
	0, //SQUIDNEST
	0, //SQUEEM
	3, //SQUILIUS
	1, //DOGGO
	1, //RHIN
	1, //SQUOOGE
	1, //CATO
	2, //CLOWN
	0, //SQUIENTIST
	};
	/// <summary>
	/// Flags copied onto each instance by generateMobFromID or generateMobFromName; mobCanAttack is
	/// read directly by mobID in doSomething.
	/// </summary>
	public static List<bool>
	mobRequiresOxygen = new List<bool>()
	{
	false, //GRUBBLE
	false, //HARRIT
	false, //BRUNDLE
	false, //BARHISSA
	true, //SQUARF
	false, //SQUERM
	true, //SQUUD
	true, //SQUIDNEST
	true, //SQUEEM
	true, //SQUILIUS
	false, //DOGGO
	false, //RHIN
	false, //SQUOOGE
	false, //CATO
	false, //CLOWN
	false, //SQUIENTIST
	}
	,
	mobRequiresFood = new List<bool>()
	{
	false, //GRUBBLE
	false, //HARRIT
	false, //BRUNDLE
	false, //BARHISSA
	false, //SQUARF
	false, //SQUERM
	false, //SQUUD
	true, //SQUIDNEST
	true, //SQUEEM
	false, //SQUILIUS
	false, //DOGGO
	false, //RHIN
	false, //SQUOOGE
	false, //CATO
	false, //CLOWN
	false, //SQUIENTIST
	}
	,
	mobCanAttack = new List<bool>()
	{
	false, //GRUBBLE
	false, //HARRIT
	false, //BRUNDLE
	false, //BARHISSA
	true, //SQUARF
	true, //SQUERM
	true, //SQUUD
	false, //SQUIDNEST
	false, //SQUEEM
	true, //SQUILIUS
	false, //DOGGO
	false, //RHIN
	false, //SQUOOGE
	false, //CATO
	false, //CLOWN
	false, //SQUIENTIST
	};
	/// <summary>
	/// Range is in cells and goes to meeple.inFiringRange and to shootAt's distance check;
	/// creatures that cannot attack have 0. mobHealth is the starting health that getShot counts
	/// down.
	/// </summary>
	public static List<int>
	//how far away they can fire
	mobRange = new List<int>()
	{
	0, //GRUBBLE
	0, //HARRIT
	0, //BRUNDLE
	0, //BARHISSA
	4, //SQUARF
	4, //SQUERM
	5, //SQUUD
	0, //SQUIDNEST
	0, //SQUEEM
	4, //SQUILIUS
	0, //DOGGO
	0, //RHIN
	0, //SQUOOGE
	0, //CATO
	0, //CLOWN
	0, //SQUIENTIST
	}
	,
	mobHealth = new List<int>()
	{
	1, //GRUBBLE
	1, //HARRIT
	1, //BRUNDLE
	1, //BARHISSA
	4, //SQUARF
	4, //SQUERM
	5, //SQUUD
	3, //SQUIDNEST
	3, //SQUEEM
	5, //SQUILIUS
	5, //DOGGO
	5, //RHIN
	5, //SQUOOGE
	5, //CATO
	10, //CLOWN
	999, //SQUIENTIST
	};

	/// <summary>
	/// Indexed as [own alliance, other alliance]; false means the other side is treated as an
	/// enemy. Row 1 is all true, so neutral mobs never pick targets, and row 4 is all false, so
	/// alliance 4 attacks everyone. The matrix is not symmetric: row 3 is hostile to 0, and row 0
	/// is also hostile to 2, 3 and 4.
	/// </summary>
	public static bool[,] alliances = new bool[,] {
	{true,	true, 	false, 	false, false},
	{true, 	true, 	true, 	true, 	true},
	{false,	false, 	true, 	false, 	false}, 
	{false,	false, 	false, 	true, 	false}, 
	{false,	false, 	false, 	false, false}
	};

	/// <summary>
	/// Both arrays are indexed by the alliance number 0–4; the names appear in the hover tooltip.
	/// </summary>
	public static Color[] allianceColor = new Color[] {
		Color.green, Color.gray, new Color(1f, 0.5f, 0f, 1f), Color.red, Color.red
	};
	public static string[] allianceNames = new string[] {
		"Friendly", "Neutral", "Wild", "Hostile", "Savage"
	};
	public string mobName;
	public int health = 1;

	/// <summary>
	/// Grid cell of the mob. Grid arrays are indexed [z, x, y]. followPath changes it by one cell
	/// only after each step's animation finishes.
	/// </summary>
	public cord p;
	public int type;
	public int mobID;
	public int alliance;
	public bool needsFood = true;
	public int happiness = 50;
	/// <summary>
	/// needClock lowers this by 1 every 5 seconds when needsFood is set; below 70 it counts as
	/// hungry in checkNeeds, and reaching 0 kills the mob.
	/// </summary>
	public int hunger = 75;
	/// <summary>
	/// Personal oxygen level, kept between 0 and 10 by needClock and reset to 10 while suited.
	/// </summary>
	public int oxygen = 10;
	public bool needsOxygen = true;
	public bool needsSleep = true;
	/// <summary>
	/// Chooses the pathfinder (walk or fly), the animation set and the movement step size. Start
	/// clears it on cells whose cellID is 0, and airlock crossings flip it.
	/// </summary>
	public bool indoors = true;
	public bool dead;
	public bool suited;
	/// <summary>
	/// Lock flag: while set, doSomething, goTo, tryPath and goToRecreation return at once;
	/// StopPathing and die clear it.
	/// </summary>
	public bool inAction;
	/// <summary>
	/// Once set, hostile and egg behaviours head out through tryToLeave, and followPath despawns
	/// the mob at a map edge or beside a docked ship airlock.
	/// </summary>
	public bool leavingMap;
	public int range = 4;
	/// <summary>
	/// Set by findAirlock and checked after each followPath; it stays set until a walk ends on a
	/// cell holding the matching airlock item.
	/// </summary>
	bool goingToAirlock;

	/// <summary>
	/// Facing 0–3 as returned by getDirectionOfNextCell; used when a vertical move (4 or 5) has no
	/// horizontal facing.
	/// </summary>
	int lastDirection = 2;
	/// <summary>
	/// World-space offset of one grid step; followPath splits it into 24 frames when walking and 12
	/// when flying.
	/// </summary>
	float zdiff = 1.3125f;
	float xdiff = 1f;
	float ydiff = 0.5f;
	/// <summary>
	/// Second counters for needClock: _tick wraps at 5 and _second at 2.
	/// </summary>
	int _tick;
	int _second;
	int carriedFood;
	/// <summary>
	/// Food cooldown: raised when food cannot be found or fetched and lowered by 1 every 5 seconds;
	/// checkNeeds reports hunger only while it is 0.
	/// </summary>
	int foodDelay;
	/// <summary>
	/// Inventory index of the food item being carried, or -1 when carrying nothing.
	/// </summary>
	int carriedFoodItem = -1;

	/// <summary>
	/// Shared flag that is true while the cursor is over any mob.
	/// </summary>
	public static bool hoveringOnMob;

	public AudioSource aud;
    public Animator anim;
	public SpriteRenderer ren;
	/// <summary>
	/// Current attack targets, set by checkRoomForEnemies or alert(meeple) and cleared when the
	/// target dies, changes indoor state or leaves the area.
	/// </summary>
	meeple meepTarget;
	mob mobTarget;

	/// <summary>
	/// Registers the mob once so that later code can find it through the static list.
	/// </summary>
	void Awake()
    {
        if (!mobs.Contains(this))
        {
			mobs.Add(this);
        }
    }
    /// <summary>
    /// Copies every stat for id from the tables; id must be a valid index (0–15) in every table.
    /// </summary>
    public void generateMobFromID(int id)
	{
		mobName = mobAnimator.mobNames[id];
		mobID = id;
		type = mobBehaviours[mobID];
		alliance = mobAlliances[mobID];
		needsFood = mobRequiresFood[mobID];
		needsOxygen = mobRequiresOxygen[mobID];
		range = mobRange[mobID];
		health = mobHealth[mobID];
	}
	/// <summary>
	/// An unknown name makes IndexOf return -1, so the table lookups that follow throw
	/// ArgumentOutOfRangeException.
	/// </summary>
	public void generateMobFromName(string msg)
	{
		mobID = mobAnimator.mobNames.IndexOf(msg);
		mobName = msg;
		type = mobBehaviours[mobID];
		alliance = mobAlliances[mobID];
		needsFood = mobRequiresFood[mobID];
		needsOxygen = mobRequiresOxygen[mobID];
		range = mobRange[mobID];
		health = mobHealth[mobID];
	}

	/// <summary>
	/// Unsuited indoors plays the walking idle; suited indoors and all outdoor cases play the
	/// flying idle.
	/// </summary>
	public void idle()
    {
		if (indoors && !suited)
        {
			PlayAnim("idle", lastDirection, false);
        } else if (indoors && suited)
        {
			PlayAnim("flyidle", lastDirection, false);
		} else if (!indoors)
        {
			PlayAnim("flyidle", lastDirection, false);
		}
	}

	/// <summary>
	/// Volume is halved when the player is on a different floor from the mob. Both coroutines
	/// restart themselves, so they are started only once here.
	/// </summary>
	void Start(){
		aud = gameObject.AddComponent<AudioSource>();
		aud.volume = options.soundVolume * options.masterVolume;
		if (playerBuilder.self.p.z != p.z)
        {
			aud.volume = options.soundVolume * options.masterVolume / 2f;
		}
		// cellID 0 is treated as outside, the same test goTo uses (greater than 0 means indoors).
		if (playerBuilder.cellID[p.z, p.x, p.y] == 0)
        {
			indoors = false;
        }
		idle();
		StartCoroutine(needClock());
		StartCoroutine(leaveTimer());
	}

	private void OnMouseDown()
    {
        // Mobs that are almost transparent (alpha below 0.1, for example while fading out) ignore
        // the mouse.
        if (ren.color.a < 0.1f)
        {
			return;
        }
		if (!builderUI.onUI && !trader.trading && !dead && playerBuilder.self.placingNumber == 0 && !planetHandler.self.mapMenu.activeSelf && !gameUI.menuOpen && !builderUI.self.tradeMenu.activeSelf){
		}
    }
	/// <summary>
	/// Tooltip text is the name plus the alliance name coloured lime for 0, grey for 1 and red for
	/// any other value, chosen here independently of allianceColor.
	/// </summary>
	void OnMouseOver()
    {
		if (ren.color.a < 0.1f)
		{
			return;
		}
		hoveringOnMob = true;
		// Shown only when no UI panel, trade, placement or menu is active.
		if (!builderUI.onUI && !trader.trading && playerBuilder.self.placingNumber == 0 && !planetHandler.self.mapMenu.activeSelf && !gameUI.menuOpen && !builderUI.self.tradeMenu.activeSelf)
		{
			StringBuilder strb = new StringBuilder();
			string allyColorString = "red";
			if (alliance == 0)
            {
				allyColorString = "lime";
            } else if (alliance == 1)
            {
				allyColorString = "grey";
			}
			strb.Append(mobName).AppendLine().Append("<color=").Append(allyColorString).Append(">").Append(allianceNames[alliance]).Append("</color>");
			builderUI.self.showTooltip(strb.ToString());
		}
	}
	void OnMouseExit()
    {
		hoveringOnMob = false;
		builderUI.self.hideTooltip();
	}

	/// <summary>
	/// Three exits. A ship-spawned mob walks to its ship's airlock. A mob that can breathe outside
	/// crosses an airlock or flies to a map edge. Any other mob looks for a trader ship whose
	/// progress is strictly between 800 and 897. When already one cell from the relevant airlock,
	/// the mob despawns on the spot.
	/// </summary>
	void tryToLeave()
    {
		if (inAction)
        {
			return;
        }
		cord target = new cord(-1,-1,-1);
		if (shipOrigin != null)
        {
			target = shipOrigin.airlock;
			if (cord.distance(target,p) == 1)
            {
				// The mob is removed from the list before CheckAssaultEnd scans it, so it is not
				// counted as a remaining hostile.
				mobs.Remove(this);
				CheckAssaultEnd();
				Destroy(gameObject);
				return;
			}
			goTo(target, false);
        }
        else
        {
			// Suited or oxygen-free mobs can go outside, so they use an airlock from indoors or
			// fly to an edge from outdoors.
			if (suited || !needsOxygen)
			{
				if (indoors)
				{
					findAirlock();
				}
				else
				{
					goTo(playerBuilder.self.randomEdgeCord(), true);
					leavingMap = true;
				}
				return;
			}
			for (int i = 0; i < trader.ships.Count; i++)
			{
				if (trader.ships[i] != null)
				{
					if (trader.ships[i].progress > 800 && trader.ships[i].progress < 897)
					{
						// The first qualifying ship found becomes the target; the adjacency test
						// still checks every qualifying ship.
						if (target.x == -1)
						{
							target = new cord(trader.ships[i].airlock, 0, 0, 0);
						}
						if (cord.distance(trader.ships[i].airlock, p) == 1)
						{
							mobs.Remove(this);
							CheckAssaultEnd();
							Destroy(gameObject);
							return;
						}
					}
				}
			}
			if (target.x != -1)
			{
				goTo(target, false);
			}
			else
			{
				// With no docked ship to reach, the mob wanders to a random free tile and tries
				// again later.
				goTo(playerBuilder.getRandomFreeTile(), false);
			}
		}
	}
	/// <summary>
	/// Runs every 30 seconds for all mobs except mobID 15. Vermin and jumpy mobs stay put while a
	/// mobID-15 mob exists and fewer than 5 mobs are on the map. Otherwise there is a 1 in 5 chance
	/// (Range(0,5) gives 0–4) to head for an edge when outdoors; indoors, only alliance 0 tries.
	/// </summary>
	IEnumerator leaveTimer()
	{
		yield return new WaitForSeconds(30);
		if (mobID != 15)
        {
			bool keepAround = false;
			if (type == 1 || type == 0)
            {
				if (mobExists(15))
                {
					if (mobs.Count < 5)
                    {
						keepAround = true;
                    }
                }
            }
			if (!keepAround)
			{
				if (!indoors)
				{
					if (UnityEngine.Random.Range(0, 5) == 0)
					{
						goTo(playerBuilder.self.randomEdgeCord(), true);
						leavingMap = true;
					}
				}
				else if (indoors && alliance == 0)
				{
					if (UnityEngine.Random.Range(0, 5) == 0)
					{
						leavingMap = true;
						tryToLeave();
					}
				}
			}
		}
		StartCoroutine(leaveTimer());
	}
	/// <summary>
	/// Two mobs or meeples are in the same room when their cells share an areaID.
	/// </summary>
	bool sameRoomAs(meeple m)
    {
		int myArea = playerBuilder.areaID[p.z, p.x, p.y];
		if (myArea == playerBuilder.areaID[m.p.z, m.p.x, m.p.y])
        {
			return true;
        }
		return false;
    }
	bool sameRoomAs(mob m)
	{
		int myArea = playerBuilder.areaID[p.z, p.x, p.y];
		if (myArea == playerBuilder.areaID[m.p.z, m.p.x, m.p.y])
		{
			return true;
		}
		return false;
	}
	bool mobExists(int checkFor)
    {
		for (int i = 0; i < mobs.Count; i++)
        {
			if (mobs[i].mobID == checkFor)
			{
				return true;
			}
		}
		return false;
    }
	/// <summary>
	/// Returns the first mob with mobID 15, or this mob when there is none; callers test
	/// mobExists(15) first.
	/// </summary>
	mob Squientist()
    {
		for (int i = 0; i < mobs.Count; i++)
        {
			if (mobs[i].mobID == 15)
			{
				return mobs[i];
			}
		}
		return this;
	}
	/// <summary>
	/// Decides one action per call and is called from needClock, from finished walks and shots, and
	/// from alert. It returns at once when locked or dead. Attack-capable mobs handle an existing
	/// target first, then fall through to the behaviour switch.
	/// </summary>
	public async void doSomething()
	{
		if (inAction)
		{
			return;
		}
		if (dead)
		{
			return;
		}

		//attack
		if (mobCanAttack[mobID])
        {
			if (meepTarget != null && !leavingMap)
			{
				// A target is dropped when it is dead, on the other side of the indoor/outdoor
				// boundary, or in a different area.
				if (meepTarget.dead || meepTarget.indoors != indoors)
				{
					meepTarget = null;
				}
				else if (!sameRoomAs(meepTarget))
				{
					meepTarget = null;
				}
				else
				{
					bool inFiringRange = meeple.inFiringRange(p, meepTarget.p, range);
					// Shooting also requires the same floor; otherwise the mob paths toward the
					// target, using the walking pathfinder indoors and the flying one outdoors.
					if (inFiringRange && meepTarget.p.z == p.z)
					{
						StartCoroutine(shootAt(meepTarget.p));
						return;
					}
					else
					{
						cord[] path;
						if (indoors)
						{
							path = await pathfinding.getPath(p, meepTarget.p, indoors, false, 0);
						}
						else
						{
							path = await pathfinding.getLightPath(p, meepTarget.p, indoors, 0);
						}
						// An empty or null path leaves the target set and falls through to the
						// behaviour switch below.
						if (path!=null  && path.Length > 0)
						{
							UsePath(path);
							return;
						}
					}
				}
			}
			if (mobTarget != null && !leavingMap)
			{
				if (mobTarget.dead || mobTarget.indoors != indoors)
				{
					mobTarget = null;
				}
				else if (!sameRoomAs(mobTarget))
				{
					mobTarget = null;
				}
				else{
					bool inFiringRange = meeple.inFiringRange(p, mobTarget.p, range);
					if (inFiringRange && mobTarget.p.z == p.z)
					{
						StartCoroutine(shootAt(mobTarget.p));
						return;
					}
					else
					{
						cord[] path;
						if (indoors)
						{
							path = await pathfinding.getPath(p, mobTarget.p, indoors, false, 0);
						}
						else
                        {
							path = await pathfinding.getLightPath(p, mobTarget.p, indoors, 0);
						}
						// Unlike the meeple branch, this one does not return after starting a
						// path; followPath has already set inAction, so the goTo calls in the
						// switch return at once.
						if (path != null && path.Length > 0)
						{
							UsePath(path);
						}
					}
				}
			}
		}

		switch (type)
        {
			case 0://vermin
				// randClimb takes values 0–7: 0 (1 in 8) heads for an airlock, 1–2 (2 in 8) play
				// the unique animation, and 3–7 (5 in 8) move. Of the moves, 80% go to an indoor
				// mobID-15 mob when one exists.
				if (indoors)
				{
					int randClimb = UnityEngine.Random.Range(0, 8);
					if (randClimb == 0)
					{
						findAirlock();
					}
					else if(randClimb < 3)
                    {
						PlayAnim("unique", -1, false);
					}
					else
					{
						if (mobExists(15) && Squientist().indoors)
						{
							if (UnityEngine.Random.Range(0, 10) < 8)
							{
								goTo(Squientist().p, true);
							}
							else
							{
								goTo(playerBuilder.getRandomFreeTile(), true);
							}
						}
                        else
                        {
							goTo(playerBuilder.getRandomFreeTile(), true);
						}
					}
					// A roll of 3 also gives every meeple on an adjacent in-range cell a +5 mood.
					if (randClimb == 3)
					{
						cord[] adj = playerBuilder.self.GetAdjacentCords(p, false);
						for (int i = 0; i < adj.Length; i++)
						{
							if (playerBuilder.cellInRange(adj[i]))
							{
								for (int j = 0; j < meeple.meeps.Count; j++)
								{
									if (cord.same(meeple.meeps[j].p, adj[i]))
									{
										meeple.meeps[j].mood(5, "likes squid");
									}
								}
							}
						}
					}
				}
                else
                {
					int randFlyClimb = UnityEngine.Random.Range(0, 8);
					if (randFlyClimb == 0)
					{
						findAirlock();
					}
					else
					{
						// Up to 10 tries to pick an outdoor cell. The default is a random x and y
						// in 16–47 and z in 6–8, replaced by a cell within ±2 of an outdoor
						// mobID-15 mob or of the first outdoor meeple. Out-of-range picks fall
						// back to the random box, and only cellID 0 is accepted.
						bool foundPos = false;
						int iterations = 0;
						while (!foundPos)
						{
							cord moveTarget = new cord(UnityEngine.Random.Range(16, 48), UnityEngine.Random.Range(16, 48), UnityEngine.Random.Range(6, 9));
							if (mobExists(15) && !Squientist().indoors)
							{
								mob sq = Squientist();
								moveTarget = new cord(sq.p.x + UnityEngine.Random.Range(-2,3), sq.p.y + UnityEngine.Random.Range(-2, 3), sq.p.z + UnityEngine.Random.Range(-2, 3));
							}
							else
							{
								for (int i = 0; i < meeple.meeps.Count; i++)
								{
									if (!meeple.meeps[i].indoors)
                                    {
										moveTarget = new cord(meeple.meeps[i].p.x + UnityEngine.Random.Range(-2, 3), meeple.meeps[i].p.y + UnityEngine.Random.Range(-2, 3), meeple.meeps[i].p.z + UnityEngine.Random.Range(-2, 3));
										break;
									}
								}
							}

							if (!playerBuilder.cellInRange(moveTarget))
							{
								moveTarget = new cord(UnityEngine.Random.Range(16, 48), UnityEngine.Random.Range(16, 48), UnityEngine.Random.Range(6, 9));
							}
							if (playerBuilder.cellID[moveTarget.z, moveTarget.x, moveTarget.y] == 0)
							{
								goTo(moveTarget, true);
								foundPos = true;
								break;
							}
							iterations++;
							// The counter passes 9 after the tenth failed try, so the mob gives up
							// for this call.
							if (iterations > 9)
                            {
								return;
                            }
						}
					}
				}
				break;
			// Same as vermin except that rolls 1–3 (3 in 8) play the unique animation and no mood
			// bonus is given.
			case 1://jumpy

				if (indoors)
				{
					int rand = UnityEngine.Random.Range(0, 8);
					if (rand == 0)
					{
						findAirlock();
					}
					else if (rand < 4)
					{
						PlayAnim("unique", -1, false);
					}
					else
					{
						if (mobExists(15) && Squientist().indoors)
						{
							if (UnityEngine.Random.Range(0, 10) < 8)
							{
								goTo(Squientist().p, true);
							}
							else
							{
								goTo(playerBuilder.getRandomFreeTile(), true);
							}
						}
						else
						{
							goTo(playerBuilder.getRandomFreeTile(), true);
						}
					}
				}
                else
                {
					int rand = UnityEngine.Random.Range(0, 8);
					if (rand == 0)
					{
						findAirlock();
					}
					else
					{
						bool foundPos = false;
						int iterations = 0;
						while (!foundPos)
						{
							cord moveTarget = new cord(UnityEngine.Random.Range(16, 48), UnityEngine.Random.Range(16, 48), UnityEngine.Random.Range(6, 9));
							if (mobExists(15) && !Squientist().indoors)
							{
								mob sq = Squientist();
								moveTarget = new cord(sq.p.x + UnityEngine.Random.Range(-2, 3), sq.p.y + UnityEngine.Random.Range(-2, 3), sq.p.z + UnityEngine.Random.Range(-2, 3));
							}
							else
							{
								for (int i = 0; i < meeple.meeps.Count; i++)
								{
									if (!meeple.meeps[i].indoors)
									{
										moveTarget = new cord(meeple.meeps[i].p.x + UnityEngine.Random.Range(-2, 3), meeple.meeps[i].p.y + UnityEngine.Random.Range(-2, 3), meeple.meeps[i].p.z + UnityEngine.Random.Range(-2, 3));
										break;
									}
								}
							}

							if (!playerBuilder.cellInRange(moveTarget))
							{
								moveTarget = new cord(UnityEngine.Random.Range(16, 48), UnityEngine.Random.Range(16, 48), UnityEngine.Random.Range(6, 9));
							}
							if (playerBuilder.cellID[moveTarget.z, moveTarget.x, moveTarget.y] == 0)
							{
								goTo(moveTarget, true);
								foundPos = true;
								break;
							}
							iterations++;
							if (iterations > 9)
							{
								return;
							}
						}
					}
				}
				break;

			// Hungry egg mobs eat carried food, take food from an adjacent source, or path to one,
			// in that order. Otherwise, after the leave check, they go to a random tile 1 time in
			// 3 and to a recreation room 2 times in 3.
			case 5://egg

				if (checkNeeds() == 1)
				{
					if (carriedFoodItem != -1)
					{
						eatFood();
						return;
					}
					else if (canGetFoodHere(p))
					{
						StartCoroutine(getFoodFromAdjacent());
						return;
					}
					else
					{
						findFood();
						return;
					}
				}
				else if (leavingMap)
				{
					tryToLeave();
					return;
				}
				else
				{
					if (UnityEngine.Random.Range(0, 3) == 0)
					{
						goTo(playerBuilder.getRandomFreeTile(), true);
					}
					else
					{
						goToRecreation();
					}
				}
				break;

			case 6://hostile
				if (leavingMap)
				{
					tryToLeave();
				}
				else if (indoors)
				{
					// Rescans first, so targets from an earlier room are replaced before deciding.
					checkRoomForEnemies();
					if (mobTarget == null && meepTarget == null)
					{
						int randGo = UnityEngine.Random.Range(0, 10);
						// Only suited raiders have the 1 in 10 chance to leave through an airlock
						// indoors.
						if (randGo == 0 && suited)
						{
							findAirlock();
						}
						else
						{
							if (playerBuilder.crates.Count > 0)
							{
								List<int> storageIDs = new List<int>();
								storageIDs.AddRange(builderUI.smallStorage);
								storageIDs.AddRange(builderUI.largeStorage);
								// Standing next to small or large storage, the mob steals and then
								// switches to leaving; otherwise it paths toward any crate cell.
								if (adjacentToItem(storageIDs))
								{
									stealResources();
									leavingMap = true;
								}
								else
								{
									cord[] crates = playerBuilder.crates.ToArray();
									cord[] path = await pathfinding.getPath(p, crates, true, false, 0);
									if (path.Length > 0)
									{
										tryPath(path);
									}
									else
									{
										goTo(playerBuilder.getRandomFreeTile(), true);
									}
								}
							}
							else
							{
								goTo(playerBuilder.getRandomFreeTile());
							}
						}
					}
				}
				else
				{
					// Outdoors, a raider with no target crosses an airlock 1 time in 5, or drifts
					// up to 5 cells away.
					checkRoomForEnemies();
					if (mobTarget == null && meepTarget == null)
					{
						int randGo = UnityEngine.Random.Range(0, 5);
						if (randGo == 0)
						{
							findAirlock();
						}
						else
						{
							goTo(getRandomNearbyCord(p), true);
						}
					}
				}
				break;
			// The clown's effects happen inside followPath as it walks.
			case 7://clown
				goTo(playerBuilder.getRandomFreeTile(), true);
				break;
		}
	}
	public void alert(mob other)
    {
		if (!alliances[(int)alliance, (int)other.alliance])
        {

        }
	}
	/// <summary>
	/// Only mobs whose alliance row is hostile to alliance 0 react: they take the meeple as target,
	/// interrupt any walk and decide again at once.
	/// </summary>
	public void alert(meeple other)
    {
		if (!alliances[(int)alliance, 0])
		{
			meepTarget = other;
			StopPathing();
			doSomething();
		}
		else
		{

		}
	}

	/// <summary>
	/// inAction is cleared before stopping the coroutine, because the end-of-walk code in
	/// followPath that would clear it never runs once the coroutine is stopped.
	/// </summary>
	void StopPathing()
    {
		inAction = false;
		if (pathingCoroutine != null) { StopCoroutine(pathingCoroutine); }
		idle();
	}

	/// <summary>
	/// Paths to whichever of several target cells the pathfinder returns; the outdoor branch waits
	/// on the task through Result instead of await.
	/// </summary>
	public async void goTo(cord[] pos)
    {
		if (inAction)
        {
			return;
        }
		cord[] path = new cord[0];
		if (indoors)
		{
			path = await pathfinding.getPath(p, pos, indoors, false, 0);
		}
		else
		{
			path = pathfinding.getLightPath(p, pos, indoors, 0).Result;
		}
		if (path.Length > 0)
		{
			UsePath(path);
		}
	}

	/// <summary>
	/// Copies the list into an array and follows the same path rules as the array overload.
	/// </summary>
	public async void goTo(List<cord> cords)
    {
		if (inAction)
		{
			return;
		}
		cord[] targets = new cord[cords.Count];
		for (int i = 0; i < targets.Length; i++)
        {
			targets[i] = cords[i];
        }
		cord[] path = new cord[0];
		if (indoors)
		{
			path = await pathfinding.getPath(p, targets, indoors, false, 0);
		}
		else
		{
			path = pathfinding.getLightPath(p, targets, indoors, 0).Result;
		}
		if (path.Length > 0)
		{
			UsePath(path);
		}
	}
	/// <summary>
	/// Always cancels the previous walk first, so at most one followPath runs for this mob.
	/// toggleIndoors lets followPath step onto cells that fail the walk check and flips indoors
	/// when the walk ends.
	/// </summary>
	void UsePath(cord[] path, bool toggleIndoors = false)
	{
		StopPathing();
		pathingCoroutine = followPath(path, toggleIndoors);
		StartCoroutine(pathingCoroutine);
	}
	/// <summary>
	/// Unlike UsePath, this respects the lock and ignores empty paths.
	/// </summary>
	public void tryPath(cord[] path)
    {
        if (inAction)
        {
			return;
        }
		if (path.Length > 0)
        {
			UsePath(path);
		}
	}

	/// <summary>
	/// Steps one cell out of the airlock in the direction of its rotation: 0 is x−1, 1 is y+1, 2 is
	/// x+1, 3 is y−1. From indoors, indoors is flipped before the step so followPath uses the
	/// flying branch; from outdoors the flip waits until the step ends through toggleIndoors.
	/// Afterwards osmosisRooms runs for the mob's current room.
	/// </summary>
	void useAirlock()
    {
		reAlignPosition();
		int rot = playerBuilder.itemRotation[p.z, p.x, p.y];

		int xd = 0;
		int yd = 0;
		if (rot == 0)
		{
			xd--;
		}
		else if (rot == 1)
		{
			yd++;
		}
		else if (rot == 2)
		{
			xd++;
		}
		else if (rot == 3)
		{
			yd--;
		}
		cord[] path = new cord[1];
		path[0] = new cord(p, xd, yd, 0);
		PlayAnim("fly", getDirectionOfNextCell(p, path[0]), true);
		if (indoors)
		{
			indoors = !indoors;
			UsePath(path);
			
		}
		else
		{
			UsePath(path, true);
		}
		playerBuilder.osmosisRooms(currentRoomID(), 0);
	}
	/// <summary>
	/// Index of the first room whose cell list contains p, or 0 when none does.
	/// </summary>
	int currentRoomID()
    {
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

	/// <summary>
	/// A carried item is consumed for +20 hunger. Without one, the mob goes looking only when the
	/// station has food and it is hungry; an empty station adds 5 to the cooldown. It always ends
	/// by deciding again.
	/// </summary>
	void eatFood()
    {
		if (carriedFoodItem >= 0)
		{
			//plop down and eat
			carriedFoodItem = -1;
			hunger += 20;
			PlayAnim("standeat", lastDirection, true);
		}
		else
		{
			if (stationHasFood())
			{
				if (checkNeeds() == 1)
				{
					//go get food
					findFood();
				}
			}
			else
			{
				foodDelay += 5;
			}
		}
		doSomething();
	}
	/// <summary>
	/// Looks only at the first four neighbours (x±1, y±1), so food sources above or below do not
	/// count.
	/// </summary>
	internal static bool canGetFoodHere(cord pos)
    {
		bool canGet = false;
		cord[] adj = getImmediateAdjacents(pos);
		for (int i = 0; i < 4; i++)
		{
			if (playerBuilder.cellInMainRange(adj[i]) && playerBuilder.foodSources.Contains(adj[i]))
			{
				canGet = true;
				break;
			}
		}
		return canGet;
    }
	/// <summary>
	/// Returns neighbours in the fixed order +x, −x, +y, −y, +z, −z; callers rely on the first four
	/// being the horizontal ones.
	/// </summary>
	internal static cord[] getImmediateAdjacents(cord pos)
    {
		cord[] cords = new cord[6];
		for (int i = 0; i < cords.Length; i++)
		{
			cords[i].x = pos.x;
			cords[i].y = pos.y;
			cords[i].z = pos.z;
			if (!playerBuilder.cellInRange(cords[i]))
			{
				cords[i] = new cord(pos, 0, 0, 0);
			}
		}
		cords[0].x++;
		cords[1].x--;
		cords[2].y++;
		cords[3].y--;
		cords[4].z++;
		cords[5].z--;
		return cords;
	}
	internal static bool stationHasFood()
    {
		bool hasFood = false;
		for (int i = 0; i < inventory.edibleResources.Count; i++)
		{
			if (inventory.inv[inventory.edibleResources[i]] > 0)
			{
				hasFood = true;
				break;
			}
		}
		return hasFood;
	}
	/// <summary>
	/// Holds the lock while fetching. At the first adjacent food source it picks, among edible
	/// items in stock, the one with the highest edibleValue and takes one unit. Example: edible
	/// items a and b with values 2 and 5, both in stock, end with b. No stock unlocks and adds 3 to
	/// foodDelay; no adjacent source unlocks and decides again.
	/// </summary>
	IEnumerator getFoodFromAdjacent()
	{
		inAction = true;
		cord[] adj = getImmediateAdjacents(p);
		for (int i = 0; i < 4; i++)
		{
			if (playerBuilder.cellInMainRange(adj[i]) && playerBuilder.foodSources.Contains(adj[i]))
			{
				//get something here
				for (int j = 0; j < inventory.edibleResources.Count; j++)
				{
					if (inventory.inv[inventory.edibleResources[j]] > 0)
					{
						if (carriedFoodItem == -1)
						{
							carriedFoodItem = inventory.edibleResources[j];
						}
						else
						{
							// edibleValue is indexed by position in edibleResources, so the
							// carried item is mapped back through IndexOf before comparing.
							if (inventory.edibleValue[j] > inventory.edibleValue[inventory.edibleResources.IndexOf(carriedFoodItem)])
							{
								carriedFoodItem = inventory.edibleResources[j];
							}
						}
					}
				}
				if (carriedFoodItem == -1)
				{
					inAction = false;
					foodDelay += 3;
					yield break;
				}
				else
				{
					inventory.editItem(carriedFoodItem, -1, true);
					if (dead)
                    {
						yield break;
					}
					// Neighbour order +x, −x, +y, −y maps to facings 0, 3, 1, 2, matching
					// getDirectionOfNextCell.
					if (i == 0)
					{
						PlayAnim("get", 0, false);
					}
					else if (i == 1)
					{
						PlayAnim("get", 3, false);
					}
					else if (i == 2)
					{
						PlayAnim("get", 1, false);
					}
					else if (i == 3)
					{
						PlayAnim("get", 2, false);
					}
					yield return new WaitForSeconds(0.5f);
					inAction = false;
				}
				yield break;
			}
		}
		inAction = false;
		doSomething();
	}
	/// <summary>
	/// Targets every cell next to any food source and paths to one. Both failure cases add 5 to
	/// foodDelay, which needClock counts down by 1 every 5 seconds, so hunger is ignored for about
	/// 25 seconds.
	/// </summary>
	async void findFood()
    {
		List<cord> target = new List<cord>();
		for (int i = 0; i < playerBuilder.foodSources.Count; i++)
		{
			List<cord> cords = playerBuilder.self.GetAdjacentCordsInList(playerBuilder.foodSources[i], false);
			target.AddRange(cords);
		}
		if (target.Count > 0)
		{
			cord[] path = new cord[0];
			cord[] pos = new cord[0];
			if (path.Length == 0)
			{
				if (target.Count > 0)
				{
					pos = target.ToArray();
					path = await pathfinding.getPath(p, pos, indoors, false, 0);
				}
			}
			if (path.Length == 0)
			{
				foodDelay += 5;
			}
			else
			{
				UsePath(path);
			}
		}
		else
		{
			foodDelay += 5;
		}
	}

	/// <summary>
	/// Outdoors the targets are the airlock cells themselves; indoors each target is shifted one
	/// cell by the airlock's rotation, with the same mapping useAirlock uses. The flag is set even
	/// if no path is found.
	/// </summary>
	void findAirlock()
    {
		List<cord> cords = new List<cord>();
		for (int i = 0; i < playerBuilder.airlocks.Count; i++)
		{
			if (!indoors)
			{
				cords.Add(playerBuilder.airlocks[i]);
			}
            else
			{
				int rot = playerBuilder.itemRotation[playerBuilder.airlocks[i].z, playerBuilder.airlocks[i].x, playerBuilder.airlocks[i].y];
				int xd = 0;
				int yd = 0;
				if (rot == 0)
				{
					xd--;
				}
				else if (rot == 1)
				{
					yd++;
				}
				else if (rot == 2)
				{
					xd++;
				}
				else if (rot == 3)
				{
					yd--;
				}
				cords.Add(new cord(playerBuilder.airlocks[i], xd, yd, 0));
			}
		}
		goingToAirlock = true;
		goTo(cords);
	}
	/// <summary>
	/// Ignored while locked or when the target is off the grid. If the target's indoor state
	/// (cellID above 0) differs from the mob's and useAirlock is true, the mob heads to an airlock
	/// instead and the original target is dropped; for example, an outdoor mob asked to reach an
	/// indoor tile just goes to an airlock.
	/// </summary>
	public async void goTo(cord pos, bool useAirlock = true)
	{
		if (inAction)
		{
			return;
		}
		if (!playerBuilder.cellInRange(pos))
        {
			return;
        }
		bool isCellIndoors = playerBuilder.cellID[pos.z, pos.x, pos.y] > 0;
		if (isCellIndoors != indoors && useAirlock)
		{
			findAirlock();
			return;
		}
		cord[] path = new cord[0];
		if (indoors)
		{
			path = await pathfinding.getPath(p, pos, indoors, false, 0);
		}
		else
		{
			path = await pathfinding.getLightPath(p, pos, indoors, 0);
		}
		if (path.Length > 0)
		{
			UsePath(path);
		}
	}

	/// <summary>
	/// Tests x first, then y, then z, so a diagonal step such as (5,5) to (6,6) gives 0. Values: 0
	/// is +x, 3 is −x, 1 is +y, 2 is −y, 4 is +z, 5 is −z, and an identical cell gives 0.
	/// </summary>
	internal static int getDirectionOfNextCell(cord here, cord there)
    {
		if (there.x > here.x)
		{
			return 0;
		}
		if (there.x < here.x)
		{
			return 3;
		}
		if (there.y > here.y)
		{
			return 1;
		}
		if (there.y < here.y)
		{
			return 2;
		}
		if (there.z > here.z)
		{
			return 4;
		}
		if (there.z < here.z)
		{
			return 5;
		}
		return 0;
	}
	/// <summary>
	/// Uses the material for the mob's floor and copies the alpha of the tile renderer at p so the
	/// mob fades with its tile; with no tile it becomes opaque white.
	/// </summary>
	public void setTransparency()
    {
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

	int roomID()
    {
		return playerBuilder.roomID[p.z, p.x, p.y];
    }

	/// <summary>
	/// Moves along the path one cell at a time, only when not already locked. Each cell is checked
	/// for walkability (indoors) or flyability (outdoors) at the moment of the step, so a blocked
	/// cell ends the walk early; toggleIndoors skips that check.
	/// </summary>
	IEnumerator followPath(cord[] path, bool toggleIndoors = false)
	{
		if (!inAction)
		{
			inAction = true;
			// Snaps to the cell centre so per-frame float steps from earlier walks do not build
			// up.
			reAlignPosition();
			int beforeID = roomID();
			int d = 0;

			if (path.Length > 0)
			{
				int i = 0;
				for (; i < path.Length; i++)
				{
					if (indoors && !dead)
					{
						bool cellWalkable = pathfinding.checkCellWalkable(path[i]);
						d = getDirectionOfNextCell(p, path[i]);
						if (cellWalkable || toggleIndoors)
						{
							if (playerBuilder.itemID[path[i].z, path[i].x, path[i].y] > 0)
							{
								playerBuilder.animateItem(path[i].x, path[i].y, path[i].z);
							}
							// Each clown step adds 3 progress to a type-5 job at its cell while
							// progress is below 50, so it can reach 52, or creates that job.
							if (type == 7)
							{
								bool hasJob = meeple.isJobHere(p, 5);
								if (hasJob)
								{
									job j = meeple.getFirstJob(p, 5);
									if (j.progress < 50)
									{
										j.progress += 3;
									}
								}
								else
								{
									meeple.addJob(new job(p, 5, 3, 5, 5, 0));
								}
								playerBuilder.self.updateJobCell(p.x, p.y, p.z, false);
							}
							// Screen offsets per frame: direction 0 moves −x +y, 1 moves +x +y, 2
							// moves −x −y, 3 moves +x −y, and a climb moves only y by zdiff. The
							// depth change is ±0.01 for flat steps and ±1 for climbs.
							Vector3 pos = transform.position;
							float ydif = this.ydiff / 24;
							float xdif = this.xdiff / 24;
							float zdif = 0f;
							if (d == 0)
							{
								zdif += 0.01f;
								xdif = this.xdiff / 24 * -1;
							}
							else if (d == 1)
							{
								zdif += 0.01f;
							}
							else if (d == 2)
							{
								zdif -= 0.01f;
								ydif = this.ydiff / 24 * -1;
								xdif = this.xdiff / 24 * -1;
							}
							else if (d == 3)
							{
								zdif -= 0.01f;
								ydif = this.ydiff / 24 * -1;
							}
							else if (d == 4)
							{
								zdif -= 1;
								ydif = this.zdiff / 24 * 1;
								xdif = 0;
							}
							else if (d == 5)
							{
								zdif += 1;
								ydif = this.zdiff / 24 * -1;
								xdif = 0;
							}
							if (d < 4)
							{
								if (!suited)
								{
									PlayAnim("walk", d, true);
								} else
								{
									PlayAnim("suitwalk", d, true);
								}
								
							}
							else
							{
								if (!aud.isPlaying)
								{
									aud.PlayOneShot((AudioClip)Resources.Load("Audio/Meeple/climbing"));
								}
								if (!suited)
								{
									PlayAnim("climb", -1, true);
								}
								else
								{
									PlayAnim("suitclimb", -1, true);
								}
							}
							bool halfway = false;
							// At timeScale 2, tsInt is 1, so j runs 0, 2, …, 22: 12 iterations of
							// double distance, still covering 24 frames in total. The float-to-int
							// cast drops any fractional part of timeScale.
							for (int j = 0; j < 24; j++)
							{
								int tsInt = (int)Time.timeScale - 1;
								float time = 0.02f;
								float xdif2 = xdif;
								float ydif2 = ydif;
								if (j != 23)
								{
									xdif2 = xdif2 * (int)Time.timeScale;
									ydif2 = ydif2 * (int)Time.timeScale;
									time *= Time.timeScale;
								}
								// The depth offset is applied once per step: at frame 12 when
								// depth increases and at frame 4 when it decreases.
								if (j >= 12 && zdif > 0)
								{
									if (!halfway)
									{
										halfway = true;
										pos.z += zdif;
									}
								}
								else if (j >= 4 && zdif < 0)
								{
									if (!halfway)
									{
										halfway = true;
										pos.z += zdif;
									}
								}
								pos.y += ydif2;
								pos.x += xdif2;
								transform.position = pos;
								yield return new WaitForSeconds(time);
								j += tsInt;
							}
							// p changes only after the sprite has finished moving, so during a
							// step p still holds the old cell.
							if (d == 0)
							{
								p.x += 1;
								setTransparency();
							}
							else if (d == 1)
							{
								p.y += 1;
								setTransparency();
							}
							else if (d == 2)
							{
								p.y -= 1;
								setTransparency();
							}
							else if (d == 3)
							{
								p.x -= 1;
								setTransparency();
							}
							else if (d == 4)
							{
								p.z += 1;
								setTransparency();
							}
							else if (d == 5)
							{
								p.z -= 1;
								setTransparency();
							}
						}
						else
						{
							break;
						}
						// When a clown enters a new room, meeples there with misc trait 19 lose
						// mood, get a new mood value and panic.
						if (roomID() != beforeID && type == 7 && indoors)
						{
							for (int j = 0; j < meeple.meeps.Count; j++)
							{
								if (meeple.meeps[j].roomID() == roomID() && meeple.meeps[j].miscTraits.Contains(19))
								{
									meeple.meeps[j].mood(-1, "Frightened by a Clown");
									meeple.meeps[j].newMood(25);
									meeple.meeps[j].panicMove();
								}
							}
						}
						beforeID = roomID();
					}
					else if (!indoors && !dead)
					{
						// The flying branch mirrors the walking one with 12 frames per step and
						// depth changes at frames 8 and 3.
						bool cellWalkable = pathfinding.checkCellFlyable(path[i]);
						d = getDirectionOfNextCell(p, path[i]);
						if (cellWalkable || toggleIndoors)
						{
							if (playerBuilder.itemID[path[i].z, path[i].x, path[i].y] > 0)
							{
								playerBuilder.animateItem(path[i].x, path[i].y, path[i].z);
							}
							Vector3 pos = transform.position;
							float ydif = this.ydiff / 12;
							float xdif = this.xdiff / 12;
							float hexdif = 0f;
							if (d == 0)
							{
								hexdif += 0.01f;
								xdif = this.xdiff / 12 * -1;
							}
							else if (d == 1)
							{
								hexdif += 0.01f;
							}
							else if (d == 2)
							{
								hexdif -= 0.01f;
								ydif = this.ydiff / 12 * -1;
								xdif = this.xdiff / 12 * -1;
							}
							else if (d == 3)
							{
								hexdif -= 0.01f;
								ydif = this.ydiff / 12 * -1;
							}
							else if (d == 4)
							{
								hexdif -= 1;
								ydif = this.zdiff / 12 * 1;
								xdif = 0;
							}
							else if (d == 5)
							{
								hexdif += 1;
								ydif = this.zdiff / 12 * -1;
								xdif = 0;
							}

							if (d < 4)
							{
								PlayAnim("fly", d, true);
							}
							else
							{
								PlayAnim("fly", lastDirection, true);
							}
							bool halfway = false;
							for (int j = 0; j < 12; j++)
							{
								int tsInt = (int)Time.timeScale - 1;
								float time = 0.02f;
								float xdif2 = xdif;
								float ydif2 = ydif;
								if (j != 11)
								{
									xdif2 = xdif2 * (int)Time.timeScale;
									ydif2 = ydif2 * (int)Time.timeScale;
									time *= Time.timeScale;
								}
								if (j >= 8 && hexdif > 0)
								{
									if (!halfway)
									{
										halfway = true;
										pos.z += hexdif;
									}
								}
								else if (j >= 3 && hexdif < 0)
								{
									if (!halfway)
									{
										halfway = true;
										pos.z += hexdif;
									}
								}
								pos.y += ydif2;
								pos.x += xdif2;
								transform.position = pos;
								yield return new WaitForSeconds(time);
								j += tsInt;
							}
							if (d == 0)
							{
								p.x += 1;
								setTransparency();
							}
							else if (d == 1)
							{
								p.y += 1;
								setTransparency();
							}
							else if (d == 2)
							{
								p.y -= 1;
								setTransparency();
							}
							else if (d == 3)
							{
								p.x -= 1;
								setTransparency();
							}
							else if (d == 4)
							{
								p.z += 1;
								setTransparency();
							}
							else if (d == 5)
							{
								p.z -= 1;
								setTransparency();
							}
						}
						else
						{
							break;
						}
					}
					// After each step, a mob without a target rescans the room; one whose target
					// is on the same floor and in range stops walking so the next decision can
					// shoot.
					lastDirection = d;
					if (mobTarget == null && meepTarget == null)
					{
						checkRoomForEnemies();
					}
					else if (meepTarget != null && meepTarget.p.z == p.z)
					{
						bool inRange = meeple.inFiringRange(p, meepTarget.p, range);
						if (inRange)
						{
							break;
						}
					}
					else if (mobTarget != null && mobTarget.p.z == p.z)
					{
						bool inRange = meeple.inFiringRange(p, mobTarget.p, range);
						if (inRange)
						{
							break;
						}
					}
				}

				// The flip runs even when the loop ended early on a blocked cell.
				if (toggleIndoors)
				{
					indoors = !indoors;
				}

				aud.Stop();
				aud.loop = false;


				if (!dead)
				{
					if (indoors)
					{
						if (!suited)
						{
							if (d < 4)
							{
								PlayAnim("idle", d, false);
							}
							else
							{
								PlayAnim("idle", lastDirection, false);
							}
						}
						else
						{
							if (d < 4)
							{
								PlayAnim("flyidle", d, false);
							}
							else
							{
								PlayAnim("flyidle", lastDirection, false);
							}
						}
					}
					else
					{
						if (d < 4)
						{
							PlayAnim("flyidle", d, false);
						}
						else
						{
							PlayAnim("flyidle", lastDirection, false);
						}
					}
				}
			}
			// Waits one frame, releases the lock, and decides again when there is a target, an
			// unmet need, or the mob is a clown; other mobs wait for needClock.
			yield return null;
			inAction = false;
			if (meepTarget != null || mobTarget != null || checkNeeds() > 0 || type == 7)
			{
				doSomething();
			}
		}
		// These checks run after every followPath call, including calls that skipped the walk
		// because the mob was already locked. Item 2 indoors and item 3 outdoors trigger the
		// crossing.
		if (goingToAirlock)
        {
			if (indoors)
            {
				if (playerBuilder.itemID[p.z, p.x, p.y] == 2)
                {
					goingToAirlock = false;
					useAirlock();
				}
            } else
            {
				if (playerBuilder.itemID[p.z, p.x, p.y] == 3)
				{
					goingToAirlock = false;
					useAirlock();
				}
			}
        }
		// A leaving mob despawns at the border of the 64×64 grid (x or y equal to 0 or 63) or one
		// cell from a docked trader airlock.
		if (leavingMap)
        {
			bool removeMob = false;
			if (p.x == 0 || p.y == 0 || p.x == 63 || p.y == 63)
            {
				removeMob = true;
			}
			if (!removeMob)
            {
				for (int i = 0; i < trader.ships.Count; i++)
				{
					if (trader.ships[i] != null)
					{
						if (trader.ships[i].progress > 800 && trader.ships[i].progress < 897)
						{
							if (cord.distance(trader.ships[i].airlock, p)==1)
							{
								removeMob = true;
								break;
							}
						}
					}
				}
			}
			if (removeMob)
            {
				mobs.Remove(this);
				CheckAssaultEnd();
				Destroy(gameObject);
			}
        }
	}

	/// <summary>
	/// Clears both targets, then picks the first meeple (only when hostile to alliance 0) and
	/// otherwise the first enemy mob that is in the same area and fewer than 8 cells away; list
	/// order decides ties.
	/// </summary>
	void checkRoomForEnemies()
    {
		meepTarget = null;
		mobTarget = null;
		int myArea = playerBuilder.areaID[p.z,p.x,p.y];
		if (!alliances[alliance, 0])
        {
			for (int i = 0; i < meeple.meeps.Count; i++)
			{
				if (playerBuilder.areaID[meeple.meeps[i].p.z, meeple.meeps[i].p.x, meeple.meeps[i].p.y] == myArea && cord.distance(p, meeple.meeps[i].p) < 8)
				{
					meepTarget = meeple.meeps[i];
					return;
				}
			}
		}

		for (int i = 0; i < mobs.Count; i++)
        {
			if (!alliances[alliance, (int)mobs[i].alliance])
			{
				if (playerBuilder.areaID[mobs[i].p.z, mobs[i].p.x, mobs[i].p.y] == myArea && mobs[i] != this && cord.distance(p, mobs[i].p) < 8)
				{
					mobTarget = mobs[i];
					return;
				}
			}
		}

	}

	/// <summary>
	/// True while any listed mob has alliance 2, 3 or 4.
	/// </summary>
	public static bool HostilesOnScene()
	{
		for (int i = 0; i < mobs.Count; i++)
		{
			if (mobs[i].alliance > 1)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Offsets up to ±5 in x and y and ±2 in z (the integer Range maximum is exclusive); an
	/// off-grid result returns pos unchanged.
	/// </summary>
	public cord getRandomNearbyCord(cord pos)
    {
		cord target = new cord(pos, UnityEngine.Random.Range(-5, 6), UnityEngine.Random.Range(-5, 6), UnityEngine.Random.Range(-2, 3));
		if (playerBuilder.cellInRange(target))
        {
			return target;
        }
		return pos;
    }

	/// <summary>
	/// Candidate rooms are those holding seating (without repeats), or otherwise every room from
	/// index 1 on. A random cell of a random room is kept if it is walkable with itemID 0 or 21;
	/// otherwise a random qualifying cell from that room is used. With no qualifying cell, the
	/// first pick is still the destination.
	/// </summary>
	void goToRecreation()
    {
		if (inAction)
        {
			return;
        }
		List<int> roomIDs = new List<int>();
		for (int i = 0; i < playerBuilder.seating.Count; i++)
	    {
			if (!roomIDs.Contains(playerBuilder.roomID[playerBuilder.seating[i].z, playerBuilder.seating[i].x, playerBuilder.seating[i].y]))
			{
				roomIDs.Add(playerBuilder.roomID[playerBuilder.seating[i].z, playerBuilder.seating[i].x, playerBuilder.seating[i].y]);
			}
		}
		if (roomIDs.Count == 0)
        {
			for (int i = 1; i < playerBuilder.rooms.Count; i++)
			{
				roomIDs.Add(i);
			}
		}
		if (roomIDs.Count > 0)
		{
			int r = roomIDs[UnityEngine.Random.Range(0, roomIDs.Count - 1)];
			cord goto1 = new cord(playerBuilder.rooms[r][UnityEngine.Random.Range(0, playerBuilder.rooms[r].Count - 1)],0,0,0);
            bool picked = false;
            if (builderUI.walkableTiles.Contains(playerBuilder.cellID[goto1.z, goto1.x, goto1.y]))
            {
                if (playerBuilder.itemID[goto1.z, goto1.x, goto1.y] == 0 || playerBuilder.itemID[goto1.z, goto1.x, goto1.y] == 21)
                {
                    picked = true;
                }
            }
            if (!picked)
            {
				List<int> roomSpaces = new List<int>();
				for (int i = 0; i < playerBuilder.rooms[r].Count; i++)
				{
					if (builderUI.walkableTiles.Contains(playerBuilder.cellID[playerBuilder.rooms[r][i].z, playerBuilder.rooms[r][i].x, playerBuilder.rooms[r][i].y]))
					{
						if (playerBuilder.itemID[playerBuilder.rooms[r][i].z, playerBuilder.rooms[r][i].x, playerBuilder.rooms[r][i].y] == 0 || playerBuilder.itemID[playerBuilder.rooms[r][i].z, playerBuilder.rooms[r][i].x, playerBuilder.rooms[r][i].y] == 21)
						{
							roomSpaces.Add(i);
						}
					}
				}
				if (roomSpaces.Count > 0)
				{
					goto1 = new cord(playerBuilder.rooms[r][roomSpaces[UnityEngine.Random.Range(0, roomSpaces.Count - 1)]], 0, 0, 0);
				}
			}
			goTo(goto1);
		}
	}

	/// <summary>
	/// die sets dead before the incinerate clip plays, and PlayAnim lets that clip through for dead
	/// mobs. A surviving type-6 mob flees with chance (4 − health) × 10%: a health-4 mob hit once
	/// drops to 3 and has 10%, at health 1 it has 30%, and health 4 or more gives no chance.
	/// </summary>
	public void getShot(int dmg = 1)
    {
		health -= dmg;
		if (health < 1)
        {
			die();
			PlayAnim("incinerate", -1, false);
		}
		if (!dead && type == 6)
        {
			int threshold = 4 - health;
			int rand = UnityEngine.Random.Range(0, 100);
			if (rand < threshold * 10)
            {
				leavingMap = true;
				meepTarget = null;
			}
		
		}
	}
	/// <summary>
	/// Fires one shot at a cell within range while holding the lock: 0.2 s wind-up animation, then
	/// a pooled laser moves in 7 steps of 0.015 s from the mob to the cell, then a 0.105 s pause.
	/// Damage lands only if the target still stands on that cell, and the victim is alerted. The
	/// sound clip is tinyLaser0 or tinyLaser1.
	/// </summary>
	IEnumerator shootAt(cord pos)
    {
		if (cord.distance(pos, p) > range)
        {
			yield break;
        }
		if (dead)
        {
			yield break;
        }
		inAction = true;
		Vector3 worldTarget = playerBuilder.getCellPosition(pos.x, pos.y, pos.z);
		// The target point is raised by 0.35 and pulled slightly forward in depth, matching the
		// laser's start height above the mob.
		worldTarget.z -= 0.006f;
		worldTarget.y += 0.35f;
		int o = -1;
		for (int i = 0; i < lasers.Count; i++)
		{
			if (!lasers[i].activeSelf)
			{
				o = i;
				break;
			}
		}
		if (o == -1)
		{
			lasers.Add(Instantiate((GameObject)Resources.Load("Prefabs/greenLaser"), worldTarget, Quaternion.identity));
			o = lasers.Count - 1;
		}

		int d = meeple.convertRotationToDirection(cord.direction(p,pos));
        if (!suited)
        {
			PlayAnim("shoot", d, false);
		} else
        {
			PlayAnim("suitshoot", d, false);
		}
		lastDirection = d;
		aud.PlayOneShot((AudioClip)Resources.Load("Audio/Misc/tinyLaser" + UnityEngine.Random.Range(0, 2)));
		yield return new WaitForSeconds(0.2f);
		if (dead)
        {
			yield break;
        }
		if (!suited)
		{
			PlayAnim("idle", d, false);
		}
		else
		{
			PlayAnim("flyidle", d, false);
		}
		lasers[o].transform.position = transform.position;
		lasers[o].SetActive(true);
		float xdif = (worldTarget.x - transform.position.x) / 7;
		float ydif = (worldTarget.y - transform.position.y) / 7;
		float zdif = (worldTarget.z - transform.position.z) / 7;
		Vector3 lPos = transform.position;
		lPos.y += 0.35f;
		for (int i = 0; i < 7; i++)
		{
			lPos.x += xdif;
			lPos.y += ydif;
			lPos.z += zdif;
			lasers[o].transform.position = lPos;
			yield return new WaitForSeconds(0.015f);
		}
		lasers[o].SetActive(false);
		if (mobTarget != null && cord.same(pos, mobTarget.p))
        {
			mobTarget.getShot(1);
			mobTarget.alert(this);
		}
		else if (meepTarget != null && cord.same(pos, meepTarget.p))
		{
			meepTarget.getShot();
			meepTarget.alert(this);
		}
		yield return new WaitForSeconds(0.105f);

		inAction = false;
		doSomething();
	}
	IEnumerator moveIdly()
	{
		yield return null;
	}
	/// <summary>
	/// Runs once per second. Every 5 s it lowers hunger and foodDelay and lets types other than 6
	/// and 7 decide; every 2 s types 6 and 7 decide after a 0.1–0.25 s random delay. Oxygen is
	/// handled each second, and the coroutine restarts itself until the mob dies.
	/// </summary>
	IEnumerator needClock()
    {
		yield return new WaitForSeconds(1f);
		_second++;
		_tick++;
		if (_tick == 5)
		{
			_tick = 0;
			if (needsFood)
			{
				hunger--;
				if (foodDelay > 0)
				{
					foodDelay--;
				}
				if (hunger == 0)
				{
					PlayAnim("starve", -1, false);
					die();
				}
			}
			if (!inAction && type != 6 && type != 7)
            {
				doSomething();
			}
		}
		if (_second == 2)
        {
			_second = 0;
			if (type == 6 || type == 7)
            {
				yield return new WaitForSeconds(UnityEngine.Random.Range(0.1f, 0.25f));
				doSomething();
			}
		}
		if (needsOxygen)
        {
			if (!suited)
            {
				bool print = false;
				int roomID = playerBuilder.roomID[p.z, p.x, p.y];
				int ox = playerBuilder.roomOxygen[roomID];
				int size = playerBuilder.rooms[roomID].Count;
				// This reduces to the room's average oxygen per tile, truncated: 450 oxygen over
				// 50 cells gives 450 / 0.5 = 900, then 900 / 100 = 9. The exchange below runs only
				// when the average is under 10.
				int needed = (int)(((float)ox / ((float)size / 100)) / 100);
				if (needed < 10)
				{
					//^^oxygen between 0 and 10 per tile equally distributed
					if (oxygen <= needed)
					{
						if (playerBuilder.roomOxygen[roomID] > 0)
						{
							playerBuilder.roomOxygen[roomID]--;
						}
						if (oxygen < needed && oxygen < 10)
						{
							oxygen++;
						}
					}
					else if (oxygen > needed && oxygen > -1)
					{
						oxygen--;
						print = true;
					}
				}
                // Penalties apply only when oxygen lands on specific levels (7, 5, 4, 2, 1);
                // reaching 0 kills and logs the death.
                if (print)
                {
					if (oxygen == 7)
					{
						happiness--;
					}
					else if (oxygen == 5)
					{
						happiness -= 2;
					}
					else if (oxygen == 4)
					{
						happiness -= 5;
					}
					else if (oxygen == 2)
					{
						happiness -= 10;
					}
					else if (oxygen == 1)
					{
						happiness -= 20;
					}
					else if (oxygen == 0)
					{
						happiness -= 100;
						PlayAnim("suffocate", -1, false);
						die();
						runTimeLog.self.log(mobName + " died of asphyxiation", p);
					}
				}
				else
                {
					// When oxygen did not fall, the room loses one more unit here, on top of any
					// unit taken above.
					playerBuilder.roomOxygen[roomID]--;
				}
			}
            else
            {
				oxygen = 10;
            }

		}
		// Type 1 mobs add 5 × their table health (not current health) to their room each second
		// while it is below size × 10 − 5; room 0 is skipped. A HARRIT adds 5 per second.
		if (type == 1)
		{
			int rm = playerBuilder.roomID[p.z, p.x, p.y];
			if (rm != 0)
			{
				if (playerBuilder.roomOxygen[rm] < (playerBuilder.rooms[rm].Count * 10) - 5)
                {
					playerBuilder.roomOxygen[rm] += 5 * mobHealth[mobID];
				}
			}
		}
		if (!dead)
        {
			StartCoroutine(needClock());
		}
	}
	/// <summary>
	/// Returns 1 only when needsFood is set, hunger is below 70 and foodDelay has run out;
	/// otherwise 0.
	/// </summary>
	int checkNeeds()
	{
		int need = 0;
		if (hunger < 70)
		{
			if (foodDelay == 0 && needsFood)
			{
				need = 1;
			}
		}
		return need;
	}
	bool adjacentToItem(List<int> checks)
    {
		cord[] adj = cord.adjacentsInArray(p, false);
		for (int i = 0; i < adj.Length; i++)
		{
			if (checks.Contains(playerBuilder.getItemID(adj[i])))
			{
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Removes 10 units in total, taking from the highest inventory index downward and skipping
	/// index 32. Example: inv[40] = 3 and inv[39] = 20 become 0 and 13.
	/// </summary>
	void stealResources()
    {
		int amount = 10;
		tipHandler.addAlert("Thievery", "Some of your resources were stolen!");
		for (int i = inventory.inv.Length - 1; i >= 0; i--)
		{
			if (i == 32)
			{
				continue;
			}
			if (inventory.inv[i] > 0)
			{
				if (inventory.inv[i] < amount)
				{
					amount -= inventory.inv[i];
					inventory.inv[i] = 0;
				}
				else
                {
					inventory.inv[i] -= amount;
					amount = 0;
				}
			}
			if (amount < 1)
            {
				break;
            }
		}
	}
	public void suffocate()
    {
		if (!suited)
		{
			PlayAnim("suffocate", -1, false);
			die();
		}
	}
	/// <summary>
	/// Puts the sprite exactly on its cell, slightly in front in depth, and refreshes transparency.
	/// </summary>
	void reAlignPosition()
    {
		Vector3 pos = playerBuilder.getCellPosition(p.x, p.y, p.z);
		pos.z -= 0.005f;
		gameObject.transform.position = pos;
		setTransparency();
	}
	/// <summary>
	/// When a type-6 mob dies, every other type-6 mob starts leaving. dead is set before the list
	/// removal, so later PlayAnim calls only accept death clips.
	/// </summary>
	public void die()
    {
		if (type == 6)
		{
			for (int i = 0; i < mobs.Count; i++)
			{
				if (mobs[i] != this)
				{
					if (mobs[i].type == 6)
					{
						mobs[i].leavingMap = true;
					}
				}
			}
		}

		dead = true;
		inAction = false;
		mobs.Remove(this);
		StartCoroutine(fadeOut());
		CheckAssaultEnd();
	}
	/// <summary>
	/// Decrements the ship's waiting count, then fires tutorial and campaign triggers once no
	/// living mob with alliance above 1 remains.
	/// </summary>
	void CheckAssaultEnd()
    {
		if (shipOrigin != null)
        {
			shipOrigin.waitingFor--;
        }
		bool clear = true;
		for (int i = 0; i < mobs.Count; i++)
        {
			if (mobs[i].alliance > 1 && !mobs[i].dead)
            {
				clear = false;
				break;
            }
        }
        if (clear)
        {
            if (tutorial.doingTutorial)
			{
				tutorial.triggerNode(606,607);
			}
			if (Campaign.doingCampaign)
            {
				Campaign.TriggerFlag(103, 104);
				Campaign.TriggerFlag(105, 106);
				Campaign.TriggerFlag(107, 108);
			}
		}
    }


	/// <summary>
	/// Alpha drops by 0.01 every 0.25 s, so a fully opaque mob reaches 0 after 100 steps (25 s);
	/// the object is destroyed after all 300 steps (75 s).
	/// </summary>
	IEnumerator fadeOut()
    {
		Color c = Color.white;
		for (int i = 0; i<300; i++)
        {
			c.a = ren.color.a;
			c.a -= 0.01f;
			ren.color = c;
			yield return new WaitForSeconds(0.25f);
        }
		Destroy(gameObject);
    }

	/// <summary>
	/// Dead mobs accept only the death and spin clips, so a late walk or idle call cannot overwrite
	/// the death animation.
	/// </summary>
	void PlayAnim(string clipName, int d, bool loop, bool interrupt = true)
	{
		if (dead)
        {
            if (clipName != "incinerate" && clipName != "starve" && clipName != "starvefly" && clipName != "starvesuit" && clipName != "suffocate" && clipName != "spin")
            {
				return;
            }
		}
		mobAnimator.Animate(ren, clipName, mobID, d, loop, interrupt);
	}
}
