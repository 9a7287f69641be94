using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class playerShip : MonoBehaviour {
	//defines a player owned ship
	//brings together all the data for it.
	//primarily holds name data, style, and resources carried by the ship
	//besides rendering the sprite.

	public string shipName;
	public string shipClassName;
	public SpriteRenderer ren;

	public cord dock; //defines which dock the ship is in
	/// <summary>
	/// Also the index into the shipHandler tables read in setupNewShip and
	/// AvailableStorageCapacity.
	/// </summary>
	public int type; //type defines which ship type it is, and therefore which sprites to use, as well as how much storage it has
	public int storageCapacity;
	public int crewCapacity;
	/// <summary>
	/// One entry per inventory slot, sized in setupNewShip.
	/// </summary>
	public int[] resources;

	//crew data:
	public List<crewMember> crew; //people assigned on ship (player ship only, not trader ships)

	//fuel data
	public int maxFuel;
	public int fuel;
	public float fuelEfficiency;
	public int speed;
	public bool offside;

	public bool returning;
	public int progress;
	public int distance;
	public int destinationBody; //what body they're going to/are on
	public int destinationLocation; //the id for where they are in the system
	public string destinationSystem; //the system they're going to, but it might not be known currently
	public int homeBody; //store where to go back to
	public int homeLocation; // ^
	public int homeSystem; //^

	public bool transportCargo; //if true, we're carrying a load
	public bool transportCrew; //if true, we're carrying crew
	public bool transitioning; //if true, we're flying through hyperspace

	public int travelState; //0: docked, 1: outbound travel, 2: Working, 3: return travel
	public int objective; //0: cargo transport, 1: Crew transport, 2: Exploration, 3: Make space mirrors, ect
	public blueprintData blueprint; //blueprint of the construction job the ship is working on

	public class crewMember {
		public int uniqueID;
		public string crewName;
		public int role;
		public int skin;

		public int happiness;
		public int hunger;
		public int sleep;
		public int hygiene;

		public List<int> meepKnown = new List<int>();
		/// <summary>
		/// Parallel to meepKnown: entry i is the relation to the meeple whose id is meepKnown[i].
		/// </summary>
		public List<int> meepRelations = new List<int>(); //1: best buddy, 0: well acquainted, -1: knows name, -2: disliked, -999: enemy

		public List<injury> injuries = new List<injury>();

		public List<string> crewLog = new List<string>();
		//Timeline of things that have happened to the crew

		//Actual Info
		public List<int> crewJobLevels = new List<int>();
		/// <summary>
		/// Parallel to crewJobLevels and indexed by role number.
		/// </summary>
		public List<int> crewJobExp = new List<int>();

		public int social;
		public int confidence;
		public int strength;
		public int workEthic;
		public List<int> miscTraits = new List<int>();

	}

	/// <summary>
	/// These defaults hold until setupNewShip fills in the type data. Primary is a blue and
	/// secondary is white.
	/// </summary>
	public playerShip() {
		shipName = string.Empty;
		shipClassName = string.Empty;
		crew = new List<crewMember>();
		primary = new Color(0.1f, 0.3f, 0.7f, 1f);
		secondary = Color.white;
	}

	public void setDestination(Vector3Int pos, int objectiveID) {

		// Travel length is the location difference times 50, plus 40. Going from location 2 to 5
		// gives 190, and staying at the same location still gives 40.
		int dist = Mathf.Abs (dataController.maindata.location - pos.y) * 50 + 40;
		distance = dist;

		//override travel time if in dev tool mode
		if (playerBuilder.devTools) {
			distance = 25;
		}

		progress = 0;
		destinationLocation = pos.y;
		destinationBody = pos.z;
		travelState = 1;
		objective = objectiveID;//0: Cargo Run, 1: People Transport,2: Exploration, 3: Make space mirrors
		// A dock that is not in the docks list has no status entry to clear.
		if (playerBuilder.docks.Contains (dock)) {
			playerBuilder.dockStatus [playerBuilder.docks.IndexOf (dock)] = 0;
		}
		// This must run before currentShip is reset to -1 below, because it is passed currentShip.
		shipHandler.self.animateShipLeaving (shipHandler.self.currentShip, true);
		planetHandler.self.toggleMapMenu ();

		shipHandler.self.menu.SetActive (false);
		shipHandler.self.currentShip = -1;
		// Campaign.stored[4] is set before the flag fires so the name is available when that stage
		// reads it.
		if (this.destinationLocation == planetHandler.systemLocations.Count - 1) {
			Campaign.stored [4] = this.shipName; //store the ship name to inform the plot properly in that stage
			Campaign.TriggerFlag (8, 9);
		}
	}

	public void addExpToAll(int amount) {
		// A role outside crewJobExp throws. The catch logs once, and crew after the failing member
		// get no exp.
		try {
			for (int i = 0; i < crew.Count; i++) {
				crew [i].crewJobExp [crew [i].role] += amount;
			}
		} catch {
			Debug.LogError ("Failed to add exp to crew");
		}
	}

	public void addExpToAll(int amount, int role) {
		try {
			for (int i = 0; i < crew.Count; i++) {
				if (crew [i].role == role) {
					crew [i].crewJobExp [role] += amount;
				}
			}
		} catch {
			Debug.LogError ("Failed to add exp to crew");
		}
	}
		
	/// <summary>
	/// Copies a meeple's state into a crew record. The lists are copied with AddRange, but crewLog
	/// is assigned, so the same log object is shared.
	/// </summary>
	public void addcrew(meeple meep) {
		Debug.Log ("adding crew to ship");
		crewMember crewM = new crewMember ();
		crewM.uniqueID = meep.uniqueID;
		crewM.role = meep.role;
		crewM.skin = meep.skin;
		crewM.crewName = meep.meepName;
		crewM.happiness = meep.happiness;
		crewM.hunger = meep.hunger;
		crewM.hygiene = meep.hygiene;
		crewM.sleep = meep.tiredness;
		crewM.confidence = meep.confidenceTrait;
		crewM.social = meep.socialTrait;
		crewM.workEthic = meep.workEthic;
		crewM.strength = meep.strengthTrait;
		crewM.miscTraits.AddRange (meep.miscTraits);

		crewM.crewLog = meep.meepLog;
		crewM.meepKnown.AddRange (meep.knownMeeple);
		crewM.meepRelations.AddRange (meep.relations);

		// jobExp must be at least as long as jobLevels.
		for (int i = 0; i < meep.jobLevels.Length; i++) {
			crewM.crewJobLevels.Add (meep.jobLevels [i]);
			crewM.crewJobExp.Add (meep.jobExp [i]);
		}
		// Injuries are flattened from three nesting levels. Each keeps its part and placement so
		// spawnCrew can put it back in the same slot.
		for (int i = 0; i < meep.injuries.Length; i++) {
			for (int j = 0; j < meep.injuries [i].Count; j++) {
				for (int k = 0; k < meep.injuries [i] [j].Count; k++) {
					crewM.injuries.Add (meep.injuries [i] [j] [k]);
				}
			}
		}

		crew.Add (crewM);
	}

	/// <summary>
	/// id must not be negative. Only the upper bound is checked here.
	/// </summary>
	public void spawnCrew(int id) {
		//Give a crew member an actual meeple object
		if (id >= crew.Count) {
			return;
		}

		cord hatchPos = trader.getTraderSpawnPoint (dock);
		Vector3 pos = playerBuilder.getCellPosition (hatchPos);
		GameObject meepObj = Instantiate (playerBuilder.self.meeplePrefab, pos, Quaternion.identity);
		meeple newMeeple = meepObj.GetComponent<meeple> ();
		newMeeple.p = hatchPos;
		newMeeple.currentJob = null;
		newMeeple.role = crew [id].role;
		newMeeple.skin = crew [id].skin;
		newMeeple.suited = false;
		newMeeple.indoors = true;
		newMeeple.oxygen = 10;
		newMeeple.hunger = crew [id].hunger;
		newMeeple.tiredness = crew [id].sleep;
		newMeeple.sleepLength = 0;
		newMeeple.happiness = crew [id].happiness;
		newMeeple.hygiene = crew [id].hygiene;
		newMeeple.meepName = crew [id].crewName;
		newMeeple.meepLog = crew [id].crewLog;
		newMeeple.ownedBed = new cord (-1, -1, -1);
		newMeeple.uniqueID = crew [id].uniqueID;
		newMeeple.validateUniqueID ();

		newMeeple.knownMeeple.AddRange (crew [id].meepKnown);
		newMeeple.relations.AddRange (crew [id].meepRelations);

		// Arrays are sized to meeple.roles.Length, so a stored level list longer than that would
		// throw below.
		newMeeple.jobLevels = new int[meeple.roles.Length];
		newMeeple.jobExp = new int[meeple.roles.Length];
		for (int i = 0; i < crew [id].crewJobLevels.Count; i++) {
			newMeeple.jobLevels [i] = crew [id].crewJobLevels [i];
			newMeeple.jobExp [i] = crew [id].crewJobExp [i];
		}

		newMeeple.socialTrait = crew [id].social;
		newMeeple.confidenceTrait = crew [id].confidence;
		newMeeple.strengthTrait = crew [id].strength;
		newMeeple.workEthic = crew [id].workEthic;
		for (int i = 0; i < crew [id].injuries.Count; i++) {
			newMeeple.injuries [crew [id].injuries [i].part] [crew [id].injuries [i].placement].Add (crew [id].injuries [i]);
		}
		for (int i = 0; i < crew [id].miscTraits.Count; i++) {
			newMeeple.miscTraits.Add (crew [id].miscTraits [i]);
		}
		newMeeple.reAlignPosition ();

		// The record is removed after the meeple is built, so later crew entries shift down by one
		// index.
		crew.RemoveAt (id);
		newMeeple.addExp (newMeeple.role, 0);
	}


	/// <summary>
	/// Appends exactly one entry to every meep list in data. Each list needs one Add here so the
	/// same index describes the same meeple across them.
	/// </summary>
	public static gameData addCrewToData(gameData data, crewMember crew) {

		data.meepxcord.Add (-1); //They'll all start in the hatch.
		data.meepycord.Add (-1);
		data.meepzcord.Add (-1);

		string tempString = string.Empty;
		for (int j = 0; j < crew.meepKnown.Count; j++) {
			if (j > 0) {
				tempString += ",";
			}
			tempString += crew.meepKnown [j];
		}
		data.meepKnown.Add (tempString);
		tempString = string.Empty;
		for (int j = 0; j < crew.meepRelations.Count; j++) {
			if (j > 0) {
				tempString += ",";
			}
			tempString += crew.meepRelations [j];
		}
		data.meepRelations.Add (tempString);
		tempString = string.Empty;
		string tempString2 = string.Empty;
		string tempString3 = string.Empty;
		string tempString4 = string.Empty;
		string tempString5 = string.Empty;
		string tempString6 = string.Empty;
		// Injury fields are saved as six parallel comma lists, so two injuries give two values per
		// string. The separator test works because every appended value is non-empty.
		for (int j = 0; j < crew.injuries.Count; j++) {
			if (tempString != string.Empty) {
				tempString += ",";
				tempString2 += ",";
				tempString3 += ",";
				tempString4 += ",";
				tempString5 += ",";
				tempString6 += ",";
			}
			tempString += crew.injuries [j].type;
			tempString2 += crew.injuries [j].placement;
			tempString3 += crew.injuries [j].part;
			tempString4 += crew.injuries [j].progress;
			tempString5 += crew.injuries [j].healing;
			tempString6 += crew.injuries [j].infected;
		}
		data.meepInjuryType.Add (tempString);
		data.meepInjuryPlacement.Add (tempString2);
		data.meepInjuryPart.Add (tempString3);
		data.meepInjuryProgress.Add (tempString4);
		data.meepInjuryHealing.Add (tempString5);
		data.meepInjuryInfected.Add (tempString6);

		System.Text.StringBuilder tempBuilder = new System.Text.StringBuilder ();
		for (int j = 0; j < crew.crewJobLevels.Count; j++) {
			tempBuilder.Append (crew.crewJobLevels [j].ToString ());
			if (j != crew.crewJobLevels.Count - 1) {
				tempBuilder.Append (",");
			}
		}
		data.meepJobLevels.Add (tempBuilder.ToString ());

		System.Text.StringBuilder tempBuilder2 = new System.Text.StringBuilder ();
		for (int j = 0; j < crew.crewJobExp.Count; j++) {
			tempBuilder2.Append (crew.crewJobExp [j].ToString ());
			if (j != crew.crewJobExp.Count - 1) {
				tempBuilder2.Append (",");
			}
		}
		data.meepJobExp.Add (tempBuilder2.ToString ());

		data.meepCarriedMedicals.Add (0);
		data.meepCarriedFood.Add (0);
		data.meepCarriedFoodItem.Add (-1);
		data.meepUniqueID.Add (crew.uniqueID);
		data.meeprole.Add (crew.role);
		data.meepskin.Add (crew.skin);
		data.meepSuited.Add (false);
		data.meepIndoors.Add (true);
		data.meepjobPos.Add (Vector3Int.zero);
		data.meepjobIndex.Add (-1);
		data.meepOxygen.Add (10);
		data.meepSleepLength.Add (0);
		// Tiredness, hygiene and hunger are saved as fixed values rather than the crew's own. Only
		// happiness carries over, as mood.
		data.meepTiredness.Add (150);
		data.meepHygiene.Add (-20);
		data.meepHunger.Add (150);
		data.meepName.Add (crew.crewName);
		data.meepMood.Add (crew.happiness);
		System.Text.StringBuilder tempBuilder3 = new System.Text.StringBuilder ();
		for (int j = 0; j < crew.crewLog.Count; j++) {
			tempBuilder3.Append (crew.crewLog [j]).AppendLine ();
		}
		data.meepLog.Add (tempBuilder3.ToString ());
		data.meepSocial.Add (crew.social);
		data.meepConfidence.Add (crew.confidence);
		data.meepStrength.Add (crew.strength);
		data.meepWorkEthic.Add (crew.workEthic);
		// Only the first two misc traits are kept. A missing trait is saved as -1.
		if (crew.miscTraits.Count > 0) {
			data.meepTrait1.Add (crew.miscTraits [0]);
		} else {
			data.meepTrait1.Add (-1);
		}
		if (crew.miscTraits.Count > 1) {
			data.meepTrait2.Add (crew.miscTraits [1]);
		} else {
			data.meepTrait2.Add (-1);
		}
		data.meepBed.Add (new Vector3Int (-1, -1, -1));

		return data;
	}

	public void setupNewShip(int id, cord pos) {
		//called when a new ship is placed down.
		//defines how much storage the ship has: what crew it has: what its sprite would look like
		type = id;
		dock = pos;
		shipName = shipHandler.shipName [id];
		shipClassName = shipHandler.shipClassName [id];
		storageCapacity = shipHandler.shipStorage [id];
		crewCapacity = shipHandler.shipMaxCrew [id];
		maxFuel = shipHandler.shipMaxFuel [id];
		speed = shipHandler.shipSpeed [id];
		fuelEfficiency = shipHandler.shipFuelEfficiency [id];

		// The int overload of Random.Range excludes its maximum, so this returns 0 or 1 for an
		// even split.
		offside = UnityEngine.Random.Range (0, 2) == 0 ? true : false;

		resources = new int[dataController.data.inventory.Length];
	}

	public int AvailableStorageCapacity() {
		//return how much of the ship is free
		int storageLeft = shipHandler.shipStorage [type] - CurrentStorageCapacity ();
		return storageLeft;
	}

	public int CurrentStorageCapacity() {
		//return how much of the ship is filled
		int currentStorage = 0;
		for (int i = 0; i < resources.Length; i++) {
			// Negative amounts do not reduce the used total.
			if (resources [i] > 0) {
				currentStorage += resources [i];
			}
		}
		return currentStorage;
	}
}
