/*
 * Shows a half-transparent preview of a blueprint's items, floor cells and left and right walls as
 * pooled sprites under one parent object, then replays them as build actions. renderBlueprintGhost
 * fills the pool and records, for each ghost, its kind and ID, a rotation and an offset from the
 * blueprint's origin cell. updateGhostPosition moves the parent, submitBlueprint places every
 * active ghost at a given cell plus its offset, and stopRender hides them all. getGhostID reuses
 * hidden sprites before creating new ones.
 */
using System.Collections.Generic;
using UnityEngine;

public class blueprintGhoster : MonoBehaviour {
	public static blueprintGhoster self = null;
	[SerializeField] GameObject ghostPrefab;

	/// <summary>
	/// These four lists are parallel and indexed by ghost id. getGhostID grows all of them
	/// together, so their counts stay equal.
	/// </summary>
	List<SpriteRenderer> ghosts = new List<SpriteRenderer>();
	List<cord> cords = new List<cord>();
	/// <summary>
	/// x is the kind passed to tryMouseDown (0 for a cell, 1 for an item, 4 for a wall) and y is
	/// the ID of that kind.
	/// </summary>
	List<Vector2Int> ghostType = new List<Vector2Int>();
	List<int> rotation = new List<int>();
	GameObject mainParent;
	cord origin;

	public static bool rendering = false;

	void Awake(){
		self = this;
		mainParent = new GameObject ("blueprintGhostParent");
		mainParent.transform.position = transform.position;
	}

	/// <summary>
	/// Ghosts are only deactivated, not destroyed, so getGhostID can hand them out again.
	/// </summary>
	void hideGhosts(){
		for (int i = 0; i < ghosts.Count; i++) {
			ghosts [i].gameObject.SetActive (false);
		}
	}

	public void stopRender(){
		hideGhosts ();
		mainParent.SetActive (false);
		rendering = false;
	}

	public void renderBlueprintGhost(blueprintData data){
		// The origin is the first cell, else the first item, else the player's cell, and stored
		// offsets are relative to it.
		origin = new cord (0, 0, 0);
		if (data.cells.Count > 0) {
			origin = new cord (data.cells [0]);
		} else if (data.items.Count > 0) {
			origin = new cord (data.items [0]);
		} else {
			origin = playerBuilder.self.p;
		}
		mainParent.transform.position = playerBuilder.getCellPosition (origin);
		for (int i = 0; i < data.itemID.Count; i++) {
			bool foundReq = false;
			// An item gets a ghost only if its ID appears with type 1 in one of the four builderUI
			// categories. Other items are skipped and never placed.
			for(int c = 0; c < builderUI.cat1type.Count; c++){
				if (builderUI.cat1type [c] == 1 && builderUI.category1 [c] == data.itemID [i]) {
					foundReq = true;
					break;
				}
			}
			if (!foundReq) {
				for(int c = 0; c < builderUI.cat2type.Count; c++){
					if (builderUI.cat2type [c] == 1 && builderUI.category2 [c] == data.itemID [i]) {
						foundReq = true;
						break;
					}
				}
			}
			if (!foundReq) {
				for(int c = 0; c < builderUI.cat3type.Count; c++){
					if (builderUI.cat3type [c] == 1 && builderUI.category3 [c] == data.itemID [i]) {
						foundReq = true;
						break;
					}
				}
			}
			if (!foundReq) {
				for(int c = 0; c < builderUI.cat4type.Count; c++){
					if (builderUI.cat4type [c] == 1 && builderUI.category4 [c] == data.itemID [i]) {
						foundReq = true;
						break;
					}
				}
			}
			if (!foundReq) {
				continue;
			}
			// rotation keeps the value from the slot's last use for cells, because only items and
			// walls set it.
			int ghostId = getGhostID ();
			ghostType [ghostId] = new Vector2Int (1, data.itemID [i]);
			rotation [ghostId] = data.itemRotation [i];
			cords [ghostId] = cord.getDifference (origin, new cord(data.items[i]));
			ghosts [ghostId].gameObject.transform.position = playerBuilder.getCellPositionForItem (new cord(data.items[i]), data.itemID [i]);
			ghosts [ghostId].sprite = furnitureAnimator.spriteSheets[data.itemID[i]][(int)furnitureAnimator.animState.front][playerBuilder.rotationToSpriteDirection(data.itemRotation[i])];
			ghosts [ghostId].gameObject.SetActive (true);
		}
		for (int i = 0; i < data.cellID.Count; i++) {
			if (data.cellID [i] == 0) {
				continue;
			}
			int ghostId = getGhostID ();
			ghostType [ghostId] = new Vector2Int (0, data.cellID [i]);
			cords [ghostId] = cord.getDifference (origin, new cord(data.cells[i]));
			ghosts [ghostId].gameObject.transform.position = playerBuilder.getCellPosition (new cord(data.cells [i]));
			ghosts [ghostId].sprite = sprites.tilesheet [data.cellID [i]] [tileData.variation.baseTile];
			ghosts [ghostId].gameObject.SetActive (true);
		}
		// Walls are positioned from data.cells[i], so leftID and rightID must line up with cells.
		// Left walls use rotation 2 and right walls use rotation 1.
		for (int i = 0; i < data.leftID.Count; i++) {
			if (data.leftID [i] == 0) {
				continue;
			}
			int ghostId = getGhostID ();
			ghostType [ghostId] = new Vector2Int (4, data.leftID [i]);
			rotation [ghostId] = 2;
			cords [ghostId] = cord.getDifference (origin, new cord(data.cells[i]));
			ghosts [ghostId].gameObject.transform.position = playerBuilder.getCellPosition (new cord(data.cells [i]));
			ghosts [ghostId].sprite = sprites.tilesheet [data.leftID [i]] [tileData.variation.buildingWallLeftOuter];
			ghosts [ghostId].gameObject.SetActive (true);
		}
		for (int i = 0; i < data.rightID.Count; i++) {
			if (data.rightID [i] == 0) {
				continue;
			}
			int ghostId = getGhostID ();
			ghostType [ghostId] = new Vector2Int (4, data.rightID [i]);
			rotation [ghostId] = 1;
			cords [ghostId] = cord.getDifference (origin, new cord(data.cells[i]));
			ghosts [ghostId].gameObject.transform.position = playerBuilder.getCellPosition (new cord(data.cells [i]));
			ghosts [ghostId].sprite = sprites.tilesheet [data.rightID [i]] [tileData.variation.buildingWallRightOuter];
			ghosts [ghostId].gameObject.SetActive (true);
		}
		rendering = true;
		mainParent.transform.position = playerBuilder.getCellPosition (playerBuilder.self.p);
		mainParent.SetActive (true);
	}

	public void updateGhostPosition(cord pos){
		origin = pos;
		mainParent.transform.position = playerBuilder.getCellPosition (pos);
	}

	/// <summary>
	/// Two passes run every cell action (kind 0) before any item or wall action. Targets outside
	/// the main range are skipped.
	/// </summary>
	public void submitBlueprint(cord pos){
		for (int i = 0; i < ghosts.Count; i++) {
			if(ghosts[i].gameObject.activeSelf){
				if (ghostType [i].x == 0) {
					cord actualCell = cord.add (pos, cords [i]);
					if (playerBuilder.cellInMainRange (actualCell)) {
						playerBuilder.self.tryMouseDown (actualCell, ghostType [i].x, ghostType [i].y, rotation [i], false);
					}
				}
			}
		}
		for (int i = 0; i < ghosts.Count; i++) {
			if(ghosts[i].gameObject.activeSelf){
				if (ghostType [i].x != 0) {
					cord actualCell = cord.add (pos, cords [i]);
					if (playerBuilder.cellInMainRange (actualCell)) {
						playerBuilder.self.tryMouseDown (actualCell, ghostType [i].x, ghostType [i].y, rotation [i], false);
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns the first inactive slot, so the caller must activate it or the same index comes
	/// back. For example, with three active ghosts a fourth is instantiated at index 3 with alpha
	/// 0.5.
	/// </summary>
	int getGhostID(){
		for (int i = 0; i < ghosts.Count; i++) {
			if (!ghosts [i].gameObject.activeSelf) {
				return i;
			}
		}
		int result = -1;
		GameObject creat = (GameObject)Instantiate (ghostPrefab, mainParent.transform);
		ghosts.Add (creat.GetComponent<SpriteRenderer> ());
		cords.Add (new cord (0, 0, 0));
		rotation.Add (0);
		ghostType.Add (new Vector2Int (0, 0));
		result = ghosts.Count - 1;
		ghosts [result].color = new Color (1, 1, 1, 0.5f);
		return result;
	}

}
