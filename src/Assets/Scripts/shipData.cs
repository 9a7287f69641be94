/*
 * Holds ships as one list per attribute, from shipType through resources. A second set of lists,
 * from crewShipIndex through injuryInfected, holds crew entries, and blueprints is a list of
 * blueprintData objects. Within each set, entries line up only if every list is changed at the
 * same index. Nothing in the class ties the two sets' lengths together.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

using UncertIN;

[System.Serializable]
public class shipData{
	
	public List<int> shipType = new List<int>();
	public List<string> shipName = new List<string>();
	
	public List<int> homeSystem  = new List<int>();
	public List<int> homeLocation  = new List<int>();
	public List<int> homeBody  = new List<int>();
	public List<int> fuel  = new List<int>();
	public List<Vector3Int> dock = new List<Vector3Int>();

	/// <summary>
	/// destinationSystem is a string, while homeSystem and the location and body fields are ints,
	/// so the two cannot be compared without conversion.
	/// </summary>
	public List<string> destinationSystem = new List<string>();
	public List<int> destinationLocation  = new List<int>();
	public List<int> destinationBody  = new List<int>();
	
	public List<int> progress  = new List<int>();
	public List<int> distance  = new List<int>();
	public List<int> objective  = new List<int>();
	public List<int> travelState  = new List<int>();
	
	public List<bool> transportCargo  = new List<bool>();
	public List<bool> transportCrew  = new List<bool>();
	public List<bool> offside  = new List<bool>();
	
	public List<Color> primary  = new List<Color>();
	public List<Color> secondary  = new List<Color>();
	/// <summary>
	/// One Vector3Int per entry, so each entry carries exactly three int values.
	/// </summary>
	public List<Vector3Int> resources  = new List<Vector3Int>();
	
	/// <summary>
	/// The crew set is sized by its own entries, not by the ship lists, so its lists can be longer
	/// or shorter than shipType.
	/// </summary>
	public List<int> crewShipIndex  = new List<int>();
	public List<int> uniqueID  = new List<int>();
	public List<string> crewName = new List<string>();
	public List<int> role  = new List<int>();
	public List<int> skin  = new List<int>();
	public List<int> happiness  = new List<int>();
	public List<int> hunger  = new List<int>();
	public List<int> sleep  = new List<int>();
	public List<int> hygiene  = new List<int>();
	public List<string> levels = new List<string>();
	public List<string> exp = new List<string>();
	public List<string> meepKnown = new List<string>();
	public List<string> meepRelations = new List<string>();
	public List<string> crewLog = new List<string>();
	public List<int> social  = new List<int>();
	public List<int> confidence  = new List<int>();
	public List<int> strength  = new List<int>();
	public List<int> workEthic  = new List<int>();
	public List<int> miscTrait1  = new List<int>();
	public List<int> miscTrait2  = new List<int>();
	/// <summary>
	/// These six string lists match gameData's meepInjury fields in type, one string per crew
	/// entry.
	/// </summary>
	public List<string> injuryType = new List<string>();
	public List<string> injuryPlacement = new List<string>();
	public List<string> injuryPart = new List<string>();
	public List<string> injuryProgress = new List<string>();
	public List<string> injuryHealing = new List<string>();
	public List<string> injuryInfected = new List<string>();
	
	public List<blueprintData> blueprints = new List<blueprintData>();
}
