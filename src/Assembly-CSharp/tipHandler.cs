/*
 * Keeps a static list of tip entries and stacks them downward from this object's position. Each
 * static add method checks that the handler exists, the relevant option is on and no tutorial is
 * running, and rejects duplicates. It then takes a slot from getTip, which returns an inactive
 * entry or a newly instantiated prefab, fills in a colored, translated header and text, and starts
 * the entry's blink. Numbered tips take their text from createTip's table, gated by shown and
 * moreThanOnce. removeTip destroys an entry and refreshTips restacks what remains. Awake must run
 * first, since every add method returns early while self is null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class tipHandler : MonoBehaviour
{
	/// <summary>
	/// Registers the singleton and resets the static state; tips and moreThanOnce are static and
	/// outlive a scene load, so entries from an earlier scene, already destroyed, are dropped here.
	/// </summary>
	private void Awake()
	{
		tipHandler.self = this;
		base.StartCoroutine(this.wikiReminder());
		tipHandler.moreThanOnce = new bool[40];
		this.shown = new bool[40];
		tipHandler.tips.Clear();
	}

	/// <summary>
	/// Posts tip 36 after 30 seconds of scaled game time, then waits 270 more and starts a fresh
	/// copy of itself, a 300-second cycle; because createTip never sets moreThanOnce[36], addTip
	/// drops every post after the first one that was shown.
	/// </summary>
	private IEnumerator wikiReminder()
	{
		yield return new WaitForSeconds(30f);
		tipHandler.addTip(36);
		yield return new WaitForSeconds(270f);
		base.StartCoroutine(this.wikiReminder());
		yield break;
	}

	/// <summary>
	/// Places entry i lineSpace times i below the handler, so with lineSpace 30 the third entry (i
	/// = 2) sits 60 units down. Passing stop as false leaves the existing entries' appearance
	/// running.
	/// </summary>
	private static void refreshTips(bool stop = true)
	{
		if (tipHandler.tips.Count == 0)
		{
			return;
		}
		for (int i = 0; i < tipHandler.tips.Count; i++)
		{
			// Destroyed entries compare equal to null through Unity's object equality; such an
			// entry is removed and the whole pass restarts from index 0, since every later entry
			// shifts up a slot and needs a new position.
			if (tipHandler.tips[i] != null)
			{
				if (stop)
				{
					tipHandler.tips[i].stopAppearance();
				}
				Vector3 pos = tipHandler.self.transform.position;
				pos.y -= tipHandler.lineSpace * (float)i;
				tipHandler.tips[i].transform.position = pos;
			}
			else
			{
				tipHandler.tips.RemoveAt(i);
				tipHandler.refreshTips(true);
				return;
			}
		}
	}

	/// <summary>
	/// Returns an index into tips. An existing inactive entry is reused before a new one is
	/// instantiated from the helpTip prefab under tipList, and either way the campaign flag is
	/// cleared so the slot can be closed by a click.
	/// </summary>
	private static int getTip()
	{
		for (int i = 0; i < tipHandler.tips.Count; i++)
		{
			if (tipHandler.tips[i] != null && !tipHandler.tips[i].gameObject.activeSelf)
			{
				tipHandler.tips[i].campaign = false;
				return i;
			}
		}
		int result = -1;
		GameObject item = UnityEngine.Object.Instantiate<GameObject>((GameObject)Resources.Load("Prefabs/UIprefabs/helpTip"), tipHandler.self.tipList);
		tipHandler.tips.Add(item.GetComponent<tip>());
		result = tipHandler.tips.Count - 1;
		tipHandler.tips[result].campaign = false;
		return result;
	}

	/// <summary>
	/// Shows numbered tip id, which must be below 40 to index shown and moreThanOnce. The call is
	/// skipped when tips are off, a tutorial is running, the tip was shown before and is not
	/// repeatable, or an entry with this id is already listed.
	/// </summary>
	public static void addTip(int id)
	{
		if (tipHandler.self == null || !options.showTips)
		{
			return;
		}
		if (tutorial.doingTutorial)
		{
			return;
		}
		if (tipHandler.self.shown[id] && !tipHandler.moreThanOnce[id])
		{
			return;
		}
		for (int i = 0; i < tipHandler.tips.Count; i++)
		{
			if (tipHandler.tips[i].id == id)
			{
				return;
			}
		}
		// The slot is taken before refreshTips so that a newly instantiated entry is positioned
		// too; createTip then fills in the new entry and starts it.
		int tip = tipHandler.getTip();
		tipHandler.self.shown[id] = true;
		tipHandler.refreshTips(false);
		tipHandler.createTip(tipHandler.tips[tip], id);
	}

	/// <summary>
	/// Shows a red alert built from the given title and message, both passed through the tip
	/// translation lookup. addWarning and addNotification follow the same flow in orange and white.
	/// None of the three is gated by showTips, only by buildGuides.
	/// </summary>
	public static void addAlert(string title, string msg)
	{
		if (tipHandler.self == null || !options.buildGuides)
		{
			return;
		}
		if (tutorial.doingTutorial)
		{
			return;
		}
		// Drops the call when an active entry already carries this title, so a repeated alert does
		// not stack a second copy.
		for (int i = 0; i < tipHandler.tips.Count; i++)
		{
			if (tipHandler.tips[i].gameObject.activeSelf && tipHandler.tips[i].title == title)
			{
				return;
			}
		}
		int tip = tipHandler.getTip();
		tip tip2 = tipHandler.tips[tip];
		tip2.col = "red";
		tip2.title = title;
		tip2.txt = msg;
		tip2.title = locHandler.getTIPtranslation(tip2.title);
		tip2.txt = locHandler.getTIPtranslation(tip2.txt);
		// The header is Unity rich text, for example <color=red>Breach</color>, with col placed
		// inside the color tag as it is.
		tip2.header.text = string.Concat(new string[]
		{
			"<color=",
			tip2.col,
			">",
			tip2.title,
			"</color>"
		});
		// Only non-white entries show the icon; red and orange also tint it, with orange as RGB
		// (1, 0.65, 0).
		if (tip2.col != "white")
		{
			if (tip2.col == "red")
			{
				tip2.icon.color = Color.red;
			}
			else if (tip2.col == "orange")
			{
				tip2.icon.color = new Color(1f, 0.65f, 0f, 1f);
			}
			tip2.icon.gameObject.SetActive(true);
		}
		tip2.startAppearance();
	}

	/// <summary>
	/// Removes the first entry flagged campaign before making the new one. The new entry is flagged
	/// campaign so tip's click handler leaves it open, and its lime header gets a green icon.
	/// </summary>
	public static void addCampaignTip(string title, string msg)
	{
		if (tipHandler.self == null || !options.buildGuides)
		{
			return;
		}
		if (tutorial.doingTutorial)
		{
			return;
		}
		for (int i = 0; i < tipHandler.tips.Count; i++)
		{
			tip tip = tipHandler.tips[i];
			if (tip.campaign)
			{
				// removeTip changes tips, so the loop must stop here rather than read on with
				// shifted indexes.
				tipHandler.self.removeTip(tip);
				break;
			}
		}
		int tip2 = tipHandler.getTip();
		tip tip3 = tipHandler.tips[tip2];
		tip3.campaign = true;
		tip3.col = "lime";
		tip3.title = title;
		tip3.txt = msg;
		tip3.title = locHandler.getTIPtranslation(tip3.title);
		tip3.txt = locHandler.getTIPtranslation(tip3.txt);
		tip3.header.text = string.Concat(new string[]
		{
			"<color=",
			tip3.col,
			">",
			tip3.title,
			"</color>"
		});
		if (tip3.col != "white")
		{
			if (tip3.col == "red")
			{
				tip3.icon.color = Color.red;
			}
			else if (tip3.col == "orange")
			{
				tip3.icon.color = new Color(1f, 0.65f, 0f, 1f);
			}
			else if (tip3.col == "lime")
			{
				tip3.icon.color = Color.green;
			}
			tip3.icon.gameObject.SetActive(true);
		}
		tip3.startAppearance();
	}

	/// <summary>
	/// Same flow as addAlert, with an orange header and icon.
	/// </summary>
	public static void addWarning(string title, string msg)
	{
		if (tipHandler.self == null || !options.buildGuides)
		{
			return;
		}
		if (tutorial.doingTutorial)
		{
			return;
		}
		for (int i = 0; i < tipHandler.tips.Count; i++)
		{
			if (tipHandler.tips[i].gameObject.activeSelf && tipHandler.tips[i].title == title)
			{
				return;
			}
		}
		int tip = tipHandler.getTip();
		tip tip2 = tipHandler.tips[tip];
		tip2.col = "orange";
		tip2.title = title;
		tip2.txt = msg;
		tip2.title = locHandler.getTIPtranslation(tip2.title);
		tip2.txt = locHandler.getTIPtranslation(tip2.txt);
		tip2.header.text = string.Concat(new string[]
		{
			"<color=",
			tip2.col,
			">",
			tip2.title,
			"</color>"
		});
		if (tip2.col != "white")
		{
			if (tip2.col == "red")
			{
				tip2.icon.color = Color.red;
			}
			else if (tip2.col == "orange")
			{
				tip2.icon.color = new Color(1f, 0.65f, 0f, 1f);
			}
			tip2.icon.gameObject.SetActive(true);
		}
		tip2.startAppearance();
	}

	/// <summary>
	/// Same flow as addAlert; white entries skip the icon block entirely.
	/// </summary>
	public static void addNotification(string title, string msg)
	{
		if (tipHandler.self == null || !options.buildGuides)
		{
			return;
		}
		if (tutorial.doingTutorial)
		{
			return;
		}
		for (int i = 0; i < tipHandler.tips.Count; i++)
		{
			if (tipHandler.tips[i].gameObject.activeSelf && tipHandler.tips[i].title == title)
			{
				return;
			}
		}
		int tip = tipHandler.getTip();
		tip tip2 = tipHandler.tips[tip];
		tip2.col = "white";
		tip2.title = title;
		tip2.txt = msg;
		tip2.title = locHandler.getTIPtranslation(tip2.title);
		tip2.txt = locHandler.getTIPtranslation(tip2.txt);
		tip2.header.text = string.Concat(new string[]
		{
			"<color=",
			tip2.col,
			">",
			tip2.title,
			"</color>"
		});
		if (tip2.col != "white")
		{
			if (tip2.col == "red")
			{
				tip2.icon.color = Color.red;
			}
			else if (tip2.col == "orange")
			{
				tip2.icon.color = new Color(1f, 0.65f, 0f, 1f);
			}
			tip2.icon.gameObject.SetActive(true);
		}
		tip2.startAppearance();
	}

	/// <summary>
	/// Takes the entry out of the list before destroying it, so refreshTips restacks only the
	/// remaining entries and stops each one's appearance coroutine as it goes.
	/// </summary>
	public void removeTip(tip removeThis)
	{
		tipHandler.tips.Remove(removeThis);
		UnityEngine.Object.Destroy(removeThis.gameObject);
		tipHandler.refreshTips(true);
	}

	/// <summary>
	/// Hides the video panel and ends all-videos browsing, so nextVid and previousVid fall back to
	/// nextID and previousID.
	/// </summary>
	public void closeVideo()
	{
		this.videoMenu.SetActive(false);
		tipHandler.allViewing = false;
	}

	/// <summary>
	/// While browsing all videos, the step is relative to lastID, so lastID 5 moves to 6; otherwise
	/// the preset nextID is used, which is -1 until something sets it.
	/// </summary>
	public void nextVid()
	{
		if (!tipHandler.allViewing)
		{
			tipHandler.createVideoTip(tipHandler.nextID);
			return;
		}
		tipHandler.createVideoTip(tipHandler.lastID + 1);
	}

	/// <summary>
	/// Mirror of nextVid: lastID 5 steps to 4 when browsing all, otherwise previousID is used.
	/// </summary>
	public void previousVid()
	{
		if (!tipHandler.allViewing)
		{
			tipHandler.createVideoTip(tipHandler.previousID);
			return;
		}
		tipHandler.createVideoTip(tipHandler.lastID - 1);
	}

	public static void forceVideoTip(int id)
	{
	}

	public void showAllVideos()
	{
	}

	private IEnumerator navTipDelay()
	{
		yield return new WaitForSecondsRealtime(5f);
		yield break;
	}

	public static void createVideoTip(int id)
	{
	}

	/// <summary>
	/// Fills entry i with the color, title and text for id, translates them, builds the header and
	/// starts the blink. Ids 0 to 7 also set moreThanOnce, so those warnings can be raised again
	/// after being shown; the rest appear once per handler. An id with no case keeps the entry's
	/// previous col, title and txt.
	/// </summary>
	private static void createTip(tip i, int id)
	{
		i.id = id;
		switch (id)
		{
		case 0:
			tipHandler.moreThanOnce[id] = true;
			i.col = "red";
			i.title = "Oxygen Loss";
			i.txt = "Your station's life support cannot keep up with oxygen usage, this will create unhappiness and may cause death";
			break;
		case 1:
			tipHandler.moreThanOnce[id] = true;
			i.col = "red";
			i.title = "Food shortage";
			i.txt = "You have insufficient food stores, this will slow down work orders and may cause death";
			break;
		case 2:
			tipHandler.moreThanOnce[id] = true;
			i.col = "red";
			i.title = "Breach";
			i.txt = "You have a breached room, you'll need to replace the breached tile or build an adjcent hull segment to fix it (Engineers will use a suit in rooms with no oxygen)";
			break;
		case 3:
			tipHandler.moreThanOnce[id] = true;
			i.col = "red";
			i.title = "Severe Misery";
			i.txt = "A meeple is extremely miserable. Their stress levels will rise quickly. This could lead to them jumping out of an airlock, or making demands if they're an officer (Guards are much more dangerous when unhappy)";
			break;
		case 4:
			tipHandler.moreThanOnce[id] = true;
			i.col = "orange";
			i.title = "Astrophobic Meeple";
			i.txt = "You've assigned an astrophobic meeple to a job that may require going into space, they will likely panick and harbor enormous amounts of stress";
			break;
		case 5:
			tipHandler.moreThanOnce[id] = true;
			i.col = "orange";
			i.title = "Clumsy Meeple";
			i.txt = "Be careful, clumsy engineers will build items incorrectly, and refiners will waste resources";
			break;
		case 6:
			tipHandler.moreThanOnce[id] = true;
			i.col = "orange";
			i.title = "Violent Meeple";
			i.txt = "Officers carry side arms, guards carry rifles, it's probably best not to equip a violent meeple with a weapon";
			break;
		case 7:
			tipHandler.moreThanOnce[id] = true;
			i.col = "orange";
			i.title = "Social Conflict";
			i.txt = "Meeple with very different social traits will often find it difficult to get along. It's recommended they dont work close together";
			break;
		case 8:
			i.col = "white";
			i.title = "Job Affinity";
			i.txt = "The more suited a meeple is to their job the happier they will be and the quicker they will work and increase their skill.";
			break;
		case 9:
			i.col = "white";
			i.title = "Virtuoso";
			i.txt = "Virtuoso meeple have an added measure of affinity to any job, they can be quite useful";
			break;
		case 10:
			i.col = "orange";
			i.title = "Pretentious";
			i.txt = "Pretentious meeple cause more arguments, especially with others who aren't similar to their personality";
			break;
		case 11:
			i.col = "orange";
			i.title = "Loud Snorer";
			i.txt = "Loud snorers will disturb anyone that has to be in the same room as them when sleeping";
			break;
		case 12:
			i.col = "white";
			i.title = "Clean Meeple";
			i.txt = "Clean meeple create a lot less mess, but they also get more irritated by it";
			break;
		case 13:
			i.col = "white";
			i.title = "Messy Meeple";
			i.txt = "Messy meeple create a lot more mess and feel at home in their filthy environment";
			break;
		case 14:
			i.col = "white";
			i.title = "Work Ethic";
			i.txt = "Meeples' work ethic affects how quickly they complete a job, you may not want important jobs left to the slovenly";
			break;
		case 15:
			i.col = "white";
			i.title = "Dominant Trait";
			i.txt = "Dominant meeple have high willpower. They feel suited to leadership roles. However, they also cause more arguments and invade other meeples' privacy.";
			break;
		case 16:
			i.col = "white";
			i.title = "Getting Started";
			i.txt = "You can start by designing your new station. Open the build menu <color=red>(B)</color> and get started placing some hull sections. Make sure to read the checklist in the bottom right corner.";
			break;
		case 17:
			i.col = "white";
			i.title = "Meeple Skills";
			i.txt = "Your first crew should ideally have a Miner, Engineer, Refiner and possibly a Janitor. A Scientist would also be good, but nothing is stopping you from experimenting!";
			break;
		case 18:
			i.col = "white";
			i.title = "Mining";
			i.txt = "You can create mining jobs simply by selecting an asteroid, or by using the salvage order <color=red>(V)</color> and selecting individual chunks";
			break;
		case 19:
			i.col = "white";
			i.title = "Trade Docks";
			i.txt = "If you want to trade resources you should designate a docking clamp for trade. Hover over the docking clamp and select it to bring up the docking menu";
			break;
		case 20:
			i.col = "white";
			i.title = "Trading";
			i.txt = "When a trade ship docks at your station you can click on it to open the trade menu";
			break;
		case 21:
			i.col = "white";
			i.title = "Navigation";
			i.txt = "You can use <color=red>WASD</color> keys or the <color=red>Arrow Keys</color> to move the camera. You can also <color=red>Scroll</color> to zoom in and out (You can also change the sensitivity in options)";
			break;
		case 22:
			i.col = "white";
			i.title = "Layers";
			i.txt = "Your station can have multiple layers, you can navigate them by using the <color=red>Q</color> and <color=red>E</color> keys, or the <color=red>. ,</color> keys";
			break;
		case 23:
			i.col = "white";
			i.title = "Station Building";
			i.txt = "Use your credits to design your station. If you are unsure what to build, follow the checklist on the right, or try loading a random example station with the button in left hand panel (it will overwrite your current setup)";
			break;
		case 24:
			i.col = "white";
			i.title = "New Meeple";
			i.txt = "New meeple will occassionally join your station from docking trade ships. Provided you have a growing reputation, they'll continue to come.";
			break;
		case 25:
			i.col = "white";
			i.title = "Map Navigation";
			i.txt = "You can navigate the map the same way you navigate your camera. <color=red>WASD</color> or the <color=red>Arrow Keys</color> to move around, and <color=red>Scroll</color> to zoom";
			break;
		case 26:
			i.col = "white";
			i.title = "Galactic Map";
			i.txt = "Much of your station's activity will be affected by your surroundings, make sure you choose an ideal place to start";
			break;
		case 27:
			i.col = "white";
			i.title = "Galactic Trading";
			i.txt = "Yellow rings and lines indicate trade routes and nearby stations, they will greatly increase the amount of trade ships that come to your station";
			break;
		case 28:
			i.col = "white";
			i.title = "Resources";
			i.txt = "There are multiple types of resources on the map. It's always a good idea to have ice if you dont already have large stores.";
			break;
		case 29:
			i.col = "white";
			i.title = "Pirates and Hazards";
			i.txt = "Be wary of pirates and other hazards, you could be wiped out quickly by meteors or pirate incursions, do so at your own risk";
			break;
		case 30:
			i.col = "white";
			i.title = "Private Quarters";
			i.txt = "If a meeple doesn't have their own private bed they will try and find a public one. You can assign a private quarter by clicking on a bed, everything in the same room will become a part of their quarter.";
			break;
		case 31:
			i.col = "white";
			i.title = "New Rank";
			i.txt = "As your renown grows you will reach new ranks indicating your station's cosmic status.";
			break;
		case 32:
			i.col = "white";
			i.title = "Available Bedding";
			i.txt = "You need more available bedding if you want to accomodate new Meeple.";
			break;
		case 33:
			i.col = "white";
			i.title = "Station Renown";
			i.txt = "In the top left you can see your amount of renown. As you dock trade ships and construct your station you will gain more";
			break;
		case 34:
			i.col = "white";
			i.title = "Station Rank";
			i.txt = "Next to your renown you can see an icon displaying your rank.";
			break;
		case 35:
			i.col = "white";
			i.title = "Hierarchy";
			i.txt = "You will unlock new officer positions in your hierarchy each time you gain a new rank. Each position offers crucial advantages to your station.";
			break;
		case 36:
			i.col = "white";
			i.title = "Helpful Wiki";
			i.txt = "Remember you can always check the gamepedia wiki to learn more about how the game works. Or join the official discord and talk to the community.";
			break;
		case 37:
			i.col = "white";
			i.title = "Bad odours";
			i.txt = "It seems your bathrooms are overflowing! You'll need to delegate some hazmeeps to clean up the foul odours.";
			break;
		case 38:
			i.col = "white";
			i.title = "Crew Traits";
			i.txt = "Traits can be good or bad, either taking or giving you extra skill points. Some traits can greatly affect a meeple's performance depending on their main job and social attribute.";
			break;
		}
		// The English strings are passed as lookup keys to getTIPtranslation and replaced by its
		// result.
		i.title = locHandler.getTIPtranslation(i.title);
		i.txt = locHandler.getTIPtranslation(i.txt);
		i.header.text = string.Concat(new string[]
		{
			"<color=",
			i.col,
			">",
			i.title,
			"</color>"
		});
		if (i.col != "white")
		{
			if (i.col == "red")
			{
				i.icon.color = Color.red;
			}
			else if (i.col == "orange")
			{
				i.icon.color = new Color(1f, 0.65f, 0f, 1f);
			}
			i.icon.gameObject.SetActive(true);
		}
		i.startAppearance();
	}

	/// <summary>
	/// Set in Awake; every static add method returns early while it is null.
	/// </summary>
	public static tipHandler self;

	/// <summary>
	/// Positions in this list decide the on-screen stacking order.
	/// </summary>
	public static List<tip> tips = new List<tip>();

	[SerializeField]
	private RectTransform videoMenuRect;

	[SerializeField]
	private Transform tipList;

	public GameObject nextButton;

	public GameObject previousButton;

	public GameObject videoMenu;

	public Text vidtext;

	public Text vidtitle;

	public VideoPlayer videoPlayer;

	/// <summary>
	/// Indexed by tip id; the 40 slots cover ids 0 to 38 used by createTip.
	/// </summary>
	public bool[] shown = new bool[40];

	public bool[] shownVid = new bool[40];

	/// <summary>
	/// Marks ids that may show again after being shown; only createTip sets entries, for ids 0 to
	/// 7.
	/// </summary>
	private static bool[] moreThanOnce = new bool[40];

	public static int nextID = -1;

	public static int previousID = -1;

	public static int lastID = 0;

	public static bool allViewing = false;

	private static float lineSpace = 30f;
}
