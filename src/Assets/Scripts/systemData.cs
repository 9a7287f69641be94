/*
 * Describes one system as a name, a nebula flag and per-body attributes, one list per attribute. A
 * body's data lines up only if every list is added to and removed from at the same index.
 * numberOfLocations is a separate int, not taken from any list's Count, so nothing here keeps it
 * equal to the lists' lengths.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

using UncertIN;

public class systemData{

	public int numberOfLocations;
	public bool nebula;
	public string systemName = "Vacarro";
	public List<int> location  = new List<int>();
	public List<string> bodyName = new List<string>();
	public List<Vector3Int> bodies = new List<Vector3Int>();
	public List<bool> meteors  = new List<bool>();
	public List<int> debris  = new List<int>();
	public List<int> distance  = new List<int>();
	public List<int> surface  = new List<int>();
	public List<int> occupant  = new List<int>();
	public List<bool> scouted  = new List<bool>();
	
	/// <summary>
	/// Vector2, Vector3, float and Color values are kept per entry in their own lists, and Unity's
	/// serializer handles those types directly.
	/// </summary>
	public List<string> occupantName = new List<string>();
	public List<Vector2> texture  = new List<Vector2>();
	public List<Vector3> movement  = new List<Vector3>();
	public List<Vector2> speed  = new List<Vector2>();
	public List<Vector3> rotation  = new List<Vector3>();
	public List<Vector3> parentRotation  = new List<Vector3>();
	public List<float> thickness  = new List<float>();
	public List<int> density  = new List<int>();
	public List<Color> color1  = new List<Color>();
	public List<Color> color2  = new List<Color>();
	
	public List<Vector3Int> minerals = new List<Vector3Int>();
}
