/*
 * Drives the sprite object shown for a docked ship, either the player's own ship or a trade ship.
 * SetRotation picks one of the rotation children from the item rotation at the airlock cell, then
 * either recolours it from its faction or only applies the floor's layer material. Mouse handlers
 * open the ship menu or the trade menu, and show the matching tooltip. Both require the viewed
 * floor to match the ship's floor, nothing being placed, the pointer off UI, and no menu or map
 * menu open.
 */
using UnityEngine;

public class playerShipObject : MonoBehaviour{
	/// <summary>
	/// renPri, renSec and renLines are indexed by rotation, so each needs at least as many entries
	/// as rotations.
	/// </summary>
	public SpriteRenderer[] renPri;
	public SpriteRenderer[] renSec;
	public SpriteRenderer[] renLines;
	public GameObject[] rotations;

	/// <summary>
	/// Index into shipHandler.ships for a player ship.
	/// </summary>
	public int id;
	/// <summary>
	/// While set, a player ship ignores clicks and shows no tooltip.
	/// </summary>
	public bool transitioning;

	[Header("Trade Ship Stuff")]
	public bool isTradeShip;
	public bool raiding = false;
	public bool dropoff;
	public bool trading = false;
	public int waitingFor = 0;
	public int rotation;
	public bool offside;
	public int tier;
	public int faction;
	/// <summary>
	/// Floor the trade ship sits on; clicks and tooltips only work when the player views this
	/// floor.
	/// </summary>
	public int zlevel;
	public int[] res;
	public int[] price;
	public int[] demand;
	public int credits = 1000;
	public cord airlock;
	public bool canTrade;
	public int progress;

	public void SetRotation(){
		// Airlock rotations 0 and 2 both map to child 1, or to child 2 when offside. Rotations 1
		// and 3 map to child 0, or to child 3. For example, rotation 2 without offside shows
		// rotations[1].
		int setTo = playerBuilder.itemRotation[airlock.z, airlock.x, airlock.y];
		switch (setTo) {
			case 0:
				if (offside) {
					setTo = 2;
				} else {
					setTo = 1;
				}
				break;
			case 1:
				if (offside) {
					setTo = 3;
				} else {
					setTo = 0;
				}
				break;
			case 2:
				if (offside) {
					setTo = 2;
				} else {
					setTo = 1;
				}
				break;
			case 3:
				if (offside) {
					setTo = 3;
				} else {
					setTo = 0;
				}
				break;
		}

		// Exactly one child stays active when setTo is a valid index.
		for (int i = 0; i < rotations.Length; i++) {
			if (i == setTo) {
				rotations[i].SetActive(true);
			}else{
				rotations[i].SetActive(false);
			}
		}

		if (isTradeShip) {
			SetShipColors();
		} else {
			SetMaterials();
		}
	}

	public void SetShipColors(){
		// Colours come from the faction at index faction in FactionHandler.Factions.
		Color pri = FactionHandler.Factions[faction].mainColor;
		Color sec = FactionHandler.Factions[faction].secondaryColor;
		for (int i = 0; i < rotations.Length; i++) {
			renPri[i].color = pri;
			renSec[i].color = sec;
		}
		SetMaterials();
	}

	public void SetShipColors(Color pri, Color sec){
		for (int i = 0; i < rotations.Length; i++) {
			renPri[i].color = pri;
			renSec[i].color = sec;
		}
		SetMaterials();
	}

	public void SetMaterials(){
		for (int i = 0; i < rotations.Length; i++) {
			// All three renderers use the layer material for the airlock's floor.
			renPri[i].material = playerBuilder.layerMaterials[airlock.z];
			renSec[i].material = playerBuilder.layerMaterials[airlock.z];
			renLines[i].material = playerBuilder.layerMaterials[airlock.z];
		}
	}

	public void Omit(bool omit = true){
		if(omit){
			for (int i = 0; i < rotations.Length; i++) {
				rotations[i].SetActive(false);
			}
		}else{
			// Showing again goes through SetRotation, so the active child and colours are rebuilt.
			SetRotation();
		}
	}

	void OnMouseDown(){
		if (!isTradeShip) {
			if (transitioning){
				return;
			}
			if (playerBuilder.self.p.z == shipHandler.ships[id].dock.z && playerBuilder.self.placingNumber == 0 && !builderUI.onUI){
				if (!gameUI.menuOpen && (planetHandler.self == null || !planetHandler.self.mapMenu.activeSelf) ) {
					// The dock index is recorded and currentShip is set before toggleMenu, so the
					// menu opens on this ship.
					builderUI.self.lastSelectedDock = playerBuilder.docks.IndexOf(shipHandler.ships[id].dock);
					shipHandler.self.currentShip = id;
					tutorial.triggerNode(635, 637);
					tutorial.triggerNode(624, 626);
					shipHandler.self.toggleMenu();
					builderUI.self.hideTooltip();
				}
			}
		}else{
			if (canTrade && playerBuilder.self.p.z == zlevel && playerBuilder.self.placingNumber == 0 && !trader.trading && !builderUI.onUI){
				if (!gameUI.menuOpen && (planetHandler.self == null || !planetHandler.self.mapMenu.activeSelf)) {
					builderUI.self.hideTooltip();
					// trader.trading is set before the menu opens, and every trade-ship handler
					// checks it, so further clicks and the tooltip are blocked while trading.
					trader.trading = true;
					builderUI.self.openTradeMenu(this);
				}
			}
		}
	}

	void OnMouseOver(){
		if (!isTradeShip) {
			if (transitioning){
				return;
			}
			if (playerBuilder.self.p.z == shipHandler.ships[id].dock.z && playerBuilder.self.placingNumber == 0 && !builderUI.onUI){
				if (!gameUI.menuOpen && (planetHandler.self == null || !planetHandler.self.mapMenu.activeSelf)) {
					builderUI.self.showTooltip("Manage Ship");
				}
			}
		}else{
			if (canTrade && playerBuilder.self.p.z == zlevel && playerBuilder.self.placingNumber == 0 && !trader.trading && !builderUI.onUI) {
				if (!gameUI.menuOpen && (planetHandler.self == null || !planetHandler.self.mapMenu.activeSelf)) {
					builderUI.self.showTooltip("Trade");
				}
			}
		}
	}

	void OnMouseExit(){
		if (!isTradeShip) {
			// Tooltips are hidden even during a transition, but only when the player views the
			// ship's floor.
			if (playerBuilder.self.p.z == shipHandler.ships[id].dock.z) {
				builderUI.self.hideTooltip();
			}
		} else {
			if(playerBuilder.self.p.z == zlevel){
				builderUI.self.hideTooltip();
			}
		}       
	}
}
