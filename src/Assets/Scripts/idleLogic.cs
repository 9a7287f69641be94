/*
 * Holds a smaller set of station values as serializable fields: counts, production figures,
 * storage, deadMeeple ids and minerals as Vector2Int pairs.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

using UncertIN;

[System.Serializable]
public class idleLogic {
	public string stationName = "Station";
	public string filePath = string.Empty;
	
	/// <summary>
	/// roles, like resources, has no initializer. Both are null on a new instance and must be
	/// assigned before any element is read.
	/// </summary>
	public int[] roles;
	public int totalMeeple = 0;
	public int oxygen = 100;

	public List<int> deadMeeple = new List<int>();

	public int[] resources;
	public int lifeSupport;
	public int rockCrusher;
	public int smelter;
	public int refinery;
	public int kitchen;
	public int fishProduction;
	public int vegProduction;
	public int fruitProduction;
	public int maxStorage;
	public int storage;
	
	public List<Vector2Int> minerals = new List<Vector2Int>();
}
