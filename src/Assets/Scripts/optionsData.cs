/*
 * Holds player settings: audio volumes, camera and zoom sensitivity, autosave and UI toggles, key
 * bindings and screen resolution. Movement and layer changes each have a primary and a secondary
 * KeyCode. Unlike gameData, the class carries no [System.Serializable] attribute.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

using UncertIN;

public class optionsData {
// Data only
	public float masterVolume;
	public float soundVolume;
	public float musicVolume;

	public float cameraSensitivity;
	public float zoomSensitivity = 5f;
	public bool autosaving = true;
	public bool showTips = true;
	public int autosaveInterval = 5;
	public bool autozoom = true;
	public bool mousescroll = true;
	public bool buildGuides = true;
	
	public float UIscale;
		
	public KeyCode moveLeft = KeyCode.A;
	public KeyCode moveRight = KeyCode.D;
	public KeyCode moveUp = KeyCode.W;
	public KeyCode moveDown = KeyCode.S;
	
	/// <summary>
	/// Second binding for each direction, defaulting to the arrow keys while the primary set uses
	/// W, A, S and D.
	/// </summary>
	public KeyCode secondarymoveLeft = KeyCode.LeftArrow;
	public KeyCode secondarymoveRight = KeyCode.RightArrow;
	public KeyCode secondarymoveUp = KeyCode.UpArrow;
	public KeyCode secondarymoveDown = KeyCode.DownArrow;
		
	public KeyCode zoom = KeyCode.Z;
	
	public KeyCode downLayer = KeyCode.Period;
	public KeyCode upLayer = KeyCode.Comma;
	public KeyCode secondarydownLayer = KeyCode.Greater;
	public KeyCode secondaryupLayer = KeyCode.Less;
	
	public KeyCode homeKey = KeyCode.H;
	public KeyCode pause = KeyCode.Space;
	public KeyCode speedup = KeyCode.Equals;
	public KeyCode slowdown = KeyCode.Minus;
	
	public KeyCode buildkey = KeyCode.B;
	public KeyCode salvagekey = KeyCode.V;
	public KeyCode cancelkey = KeyCode.X;
	public KeyCode rotateKey = KeyCode.R;
	public KeyCode toggleTradeAirlock = KeyCode.T;
	public KeyCode refinerykey = KeyCode.I;
	public KeyCode researchkey = KeyCode.F;
	public KeyCode mapkey = KeyCode.L;
	public KeyCode meepKey = KeyCode.M;
	public KeyCode hierarchykey = KeyCode.P;
	public KeyCode blueprintKey = KeyCode.Y;
	public KeyCode shipmenuKey = KeyCode.O;

	/// <summary>
	/// lastResolution starts at (0,0). customWidth and customHeight default to 2464 by 1536,
	/// independently of it.
	/// </summary>
	public Vector2Int lastResolution;
	public int customHeight = 1536;
	public int customWidth = 2464;
	public int vsync = 0;
	public bool fullscreen = false;
	
	public bool simplePaths = false;
}
