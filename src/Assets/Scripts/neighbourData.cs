/*
 * Keeps another station's summary plus a roster held as one list per attribute. removeMeep, the
 * only method, removes one entry at the same index from all eight roster lists, so they stay
 * aligned. It leaves resources alone.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

using UncertIN;

[System.Serializable]
public class neighbourData{

	public int renown;
	
	public int system;
	public int systemLocation;
	public int systemBody;
	public int meepleGrowth;
	public int factionNumber;
	public string stationName = "Weevil Station";
	public string systemName = "Vacarro";
	public List<int> resources = new List<int>();
	
	public List<string> meepName = new List<string>();
	public List<int> meepSocial  = new List<int>();
	public List<int> meepConfidence  = new List<int>();
	public List<int> meepStrength  = new List<int>();
	public List<int> meepWorkEthic  = new List<int>();
	public List<int> meepTrait1  = new List<int>();
	public List<int> meepTrait2  = new List<int>();
	public List<string> meepJobLevels = new List<string>();
	
	/// <summary>
	/// The default id of -1 picks a random entry. Random.Range(int,int) excludes its upper bound,
	/// so with 5 names it returns 0 to 4. On an empty roster, Range(0,0) returns 0, which fails the
	/// check below, and the method returns without change.
	/// </summary>
	public void removeMeep(int id = -1) {
		if (id == -1) {
			id  = UnityEngine.Random.Range(0,meepName.Count);
		}
		// Only meepName's length is checked. The other seven lists must hold at least as many
		// entries, or their RemoveAt throws ArgumentOutOfRangeException partway through.
		if (id >= meepName.Count) {
			return;
		}
		meepName.RemoveAt(id);
		meepSocial.RemoveAt(id);
		meepConfidence.RemoveAt(id);
		meepStrength.RemoveAt(id);
		meepWorkEthic.RemoveAt(id);
		meepTrait1.RemoveAt(id);
		meepTrait2.RemoveAt(id);
		meepJobLevels.RemoveAt(id);
	}
}
