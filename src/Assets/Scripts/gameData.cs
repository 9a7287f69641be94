/*
 * Holds the state of a game as plain public fields, with no methods. Because the class is marked
 * [System.Serializable], Unity's serializer stores its public fields, including one-dimensional
 * List<T> and arrays. It would not store dictionaries or multidimensional arrays, so everything
 * here is scalars, fixed-size arrays, strings and flat lists. Related values are spread over lists
 * that share a prefix: cell, item, channel, meep, mob, job, ship, marker, bomber and dockShip.
 * Nothing in the class keeps a group's lists the same length, so whatever code fills or trims them
 * has to change every list in the group at the same index.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

using UncertIN;

[System.Serializable]
public class gameData{

	[SerializeField]
	public bool hyperCharging;
	public int hyperCharge;
	public int shieldCharge;

	public bool campaign;
	public int campaignFlag;
	public int campaignFlagTimer;
	public int[] campaignCustom = new int[256]; //as Campaign.custom/stored start: a new game's data is copied into them
	/// <summary>
	/// Fixed at 64 slots from construction, like gameFlags. Unlike the lists, arrays do not grow,
	/// so writing at index 64 or above throws IndexOutOfRangeException.
	/// </summary>
	public string[] campaignStored = new string[64];

	public string stationName = "First Station";
	public string stationFileName = "0";
	public string systemName = "Vacarro"; 
	public int[] gameFlags = new int[64];

	public int system;
	public int systemLocation;
	public int systemBody;
	
	/// <summary>
	/// A new instance starts with a white background and bgSprite at -1 rather than 0, so code
	/// reading bgSprite gets -1 until something assigns it.
	/// </summary>
	public Color bgColor = Color.white;
	public int bgSprite = -1;
	
	/// <summary>
	/// Each cell attribute is its own list, not a list of objects. For entries to line up, one
	/// index has to mean the same cell in all eight lists. An insert or RemoveAt on one list
	/// without the others shifts every later entry out of step.
	/// </summary>
	public List<int> cellxcord = new List<int>();
	public List<int> cellycord = new List<int>();
	public List<int> cellzcord = new List<int>();
	public List<int> cellID = new List<int>();
	public List<int> LwallID = new List<int>();
	public List<int> RwallID = new List<int>();
	public List<int> CwallID = new List<int>();
	public List<bool> cellbreached = new List<bool>();

	/// <summary>
	/// The item group follows the same rule across its five lists, with the three coordinates kept
	/// as separate int lists.
	/// </summary>
	public List<int> itemxcord = new List<int>();
	public List<int> itemycord = new List<int>();
	public List<int> itemzcord = new List<int>();
	public List<int> itemID = new List<int>();
	public List<int> itemRotation = new List<int>();

	/// <summary>
	/// The channel, bulkhead and later groups store positions as one Vector3Int per entry, while
	/// cells, items and meeps split x, y and z into three int lists. Code moving data between them
	/// has to convert between the two forms.
	/// </summary>
	public List<Vector3Int> channel  = new List<Vector3Int>();
	public List<int> channelID  = new List<int>();
	public List<int> channelGroupID   = new List<int>();
	
	public List<Vector2Int> areaMinerals  = new List<Vector2Int>();
	public List<Vector2Int> areaRichness  = new List<Vector2Int>();

	public List<Vector3Int> bulkhead  = new List<Vector3Int>();
	public List<string> clearances  = new List<string>();

	public List<string> usedMods = new List<string>();

	/// <summary>
	/// This is the largest group, about forty lists, so an entry added or removed in only some of
	/// them misaligns everything after it. The string-typed values, such as the injury fields,
	/// meepJobLevels and meepJobExp, are only stored as text here. Their layout is set by the code
	/// that writes them.
	/// </summary>
	public List<string> meepKnown = new List<string>();
	public List<string> meepRelations = new List<string>();
	public List<int> meepxcord  = new List<int>();
	public List<int> meepycord  = new List<int>();
	public List<int> meepzcord  = new List<int>();
	public List<int> meepUniqueID  = new List<int>();
	public List<string> meepInjuryType = new List<string>();
	public List<string> meepInjuryPlacement = new List<string>();
	public List<string> meepInjuryPart = new List<string>();
	public List<string> meepInjuryProgress = new List<string>();
	public List<string> meepInjuryHealing = new List<string>();
	public List<string> meepInjuryInfected = new List<string>();
	public List<int> meepCarriedFood  = new List<int>();
	public List<int> meepCarriedFoodItem  = new List<int>();
	public List<int> meepCarriedMedicals  = new List<int>();
	public List<string> meepName = new List<string>();
	public List<int> meeprole  = new List<int>();
	public List<int> meepskin  = new List<int>();
	public List<Vector3Int> meepjobPos  = new List<Vector3Int>();
	public List<int> meepjobIndex  = new List<int>();
	public List<int> meepStress  = new List<int>();
	public List<int> meepOxygen  = new List<int>();
	public List<int> meepHunger   = new List<int>();
	public List<int> meepTiredness   = new List<int>();
	public List<int> meepSleepLength   = new List<int>();
	public List<int> meepHygiene   = new List<int>();
	public List<int> meepMood  = new List<int>();
	public List<bool> meepSuited  = new List<bool>();
	public List<int> meepRoom = new List<int>();
	public List<bool> meepIndoors  = new List<bool>();
	public List<string> meepLog = new List<string>();
	public List<int> meepSocial  = new List<int>();
	public List<int> meepConfidence  = new List<int>();
	public List<int> meepStrength  = new List<int>();
	public List<int> meepWorkEthic  = new List<int>();
	public List<int> meepTrait1  = new List<int>();
	public List<int> meepTrait2  = new List<int>();
	public List<string> meepJobLevels = new List<string>();
	public List<string> meepJobExp = new List<string>();
	public List<Vector3Int> meepBed = new List<Vector3Int>();
	
	/// <summary>
	/// Mob positions are a single Vector3Int list, mobcord, while the mob's other attributes are
	/// separate lists that must stay index-aligned with it.
	/// </summary>
	public List<int> mobID  = new List<int>();
	public List<Vector3Int> mobcord = new List<Vector3Int>();
	public List<bool> mobSuited  = new List<bool>();
	public List<int> mobOxygen  = new List<int>();
	public List<int> mobHunger   = new List<int>();
	public List<int> mobType  = new List<int>();
	public List<int> mobMood  = new List<int>();
	public List<int> mobHealth  = new List<int>();
	public List<int> mobAlliance  = new List<int>();
	
	public List<Vector3Int> jobcord = new List<Vector3Int>();
	public List<int> jobStartingProgress = new List<int>();
	public List<int> jobProgress = new List<int>();
	public List<int> jobAssigned = new List<int>();
	public List<int> jobRole = new List<int>();
	public List<int> jobNewCell = new List<int>();
	public List<int> jobCellType = new List<int>();
	public List<int> jobRotation = new List<int>();
	public List<int> jobPatient = new List<int>();
	public List<string> jobText = new List<string>();
	public List<bool> jobSuspended = new List<bool>();
	public List<Color> jobCol1 = new List<Color>();
	public List<Color> jobCol2 = new List<Color>();

	public List<int> roomOxygen = new List<int>();
	public List<CordGroup> jobAdjacents = new List<CordGroup>();

	public List<string> channelAmounts = new List<string>();

	/// <summary>
	/// inventory and the three manufacture arrays all have 36 slots, so an index that is valid in
	/// one is valid in the other three.
	/// </summary>
	public int[] inventory = new int[36];
	public int[] manufactureMode = new int[36];
	public int[] manufactureRequests = new int[36];
	public int[] manufactureMinimums = new int[36];

	public int credits;
	public int renown;
	public List<int> researchProgress = new List<int>();
	/// <summary>
	/// Starts at -1 rather than 0, while researchProgress starts as an empty list.
	/// </summary>
	public int researchAssigned = -1;

	public int meteorTimer;
	public int pirateDanger;
	public int climateDanger;

	public List<Vector3Int> docks = new List<Vector3Int>();
	public List<int> dockStatus = new List<int>();

	public List<Vector3Int> shipPos = new List<Vector3Int>();
	public List<int> shipSprite = new List<int>();
	public List<int> shipRotation = new List<int>();
	public List<bool> shipOffside = new List<bool>();
	public List<int> shipCredits = new List<int>();
	public List<int> shipDemand = new List<int>();
	public List<int> shipPrice = new List<int>();
	public List<int> shipResources = new List<int>();
	public List<int> shipProgress = new List<int>();
	public List<int> shipFaction = new List<int>();
	public List<bool> shipIsRaiding = new List<bool>();
	public List<bool> shipIsDropoff = new List<bool>();
	public List<int> shipIsWaitingFor  = new List<int>();

	public int minutesPlayed;
	public int difficulty;
	public int lastLayer = 15;
	
	public bool doingTutorial = false;
	public int tutorialProgress = 0;
	
	public int tradeBonus;
	public int eventClock;
	
	/// <summary>
	/// Seven slots, fixed when the instance is created. mapRadius, like lastLayer above, has a
	/// non-zero default of 64.
	/// </summary>
	public int[] mapResources = new int[7];
	public int mapRadius = 64;
	public int actualTimestamp;
	public Vector2 playerPosition;
	
	public List<Vector2> markers = new List<Vector2>();
	public List<int> markerRes = new List<int>();
	public List<int> markerType = new List<int>();
	public List<int> markerTrade = new List<int>();
	public List<int> markerRichness = new List<int>();
	public List<int> markerDanger = new List<int>();
	public List<int> markerPirates = new List<int>();
	public List<bool> markerAsteroid = new List<bool>();
	public List<bool> markerNebula = new List<bool>();
	public List<bool> markerStation = new List<bool>();
	public List<bool> markerPirate = new List<bool>();
	public List<bool> markerMystery = new List<bool>();

	/// <summary>
	/// numberOfBombers is a separate int, not derived from bomberHealth.Count, and nothing here
	/// keeps the two equal.
	/// </summary>
	public int numberOfBombers;
	public List<int> bomberHealth = new List<int>();
	public List<int> bomberTimer = new List<int>();
	public List<int> bomberDirection = new List<int>();

	public List<Vector3Int> gasses = new List<Vector3Int>();
	public List<int> gasType = new List<int>();

	/// <summary>
	/// Kept as a string, empty by default, not as a DateTime. The dockShip lists that follow form
	/// another index-aligned group.
	/// </summary>
	public string dateTime = string.Empty;
	public List<int> dockShipType  = new List<int>();
	public List<int> dockShipState  = new List<int>();
	public List<int> dockShipProgress  = new List<int>();
	public List<int> dockShipStartProgress  = new List<int>();
}
