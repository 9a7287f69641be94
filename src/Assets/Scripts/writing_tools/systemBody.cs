/*
 * Data for one body in a star system: name, type, debris index (-1 for none), occupant code and
 * name, size, surface and texture settings, mineral pairs, and orbit or ring parameters. MapMarker
 * reads debris, size, occupant and occupantName from it.
 */
using System.Collections.Generic;
using UnityEngine;

public class systemBody : MonoBehaviour {
	public GameObject worldObject;
	public GameObject debrisObject;

	public bool scouted;
	public bool meteors;


	public string bodyName = string.Empty;
	public int location;

	public int bodyType;
	public int debris=-1;
	public float mass;

	public int occupant;
	public string occupantName = string.Empty;

	public int distance;

	public int size;

	public int surfaceType;
	public int texID;
	public float rotationSpeed;
	public float textureZrotation;
	public bool gasGiant;

	public List<Vector2Int> minerals = new List<Vector2Int>();

	//sat/ring stuff.
	public float speed; 
	public float width, height, tilt, startOffset;
	public float thickness;
	public int density;

	public systemBody(int type) {
		bodyType = type;
	}



}
