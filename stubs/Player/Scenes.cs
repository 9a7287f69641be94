// The host's part (stands in for the Unity player's scene and prefab files): for each scene the game
// loads, the game's root components it creates; for each prefab a job instantiates, its components.
using System;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
	public static void Register()
	{
		EngineHost.scenes["title"] = new[] { typeof(AudioHandler), typeof(SoundLibrary), typeof(dataController), typeof(options),
			typeof(locHandler), typeof(titleUI), typeof(TitleMenuController), typeof(changeLogLoader), typeof(saveAndLoad),
			typeof(CameraController), typeof(planetHandler), typeof(achievements), typeof(NetworkController) };
		EngineHost.scenes["singleplayer"] = new[] { typeof(AudioHandler), typeof(SoundLibrary), typeof(dataController), typeof(options),
			typeof(locHandler), typeof(sprites), typeof(playerBuilder), typeof(builderUI), typeof(furnitureAnimator), typeof(pathfinding),
			typeof(inventory), typeof(tipHandler), typeof(trader), typeof(FactionHandler), typeof(Campaign), typeof(tutorial), typeof(gameUI),
			typeof(runTimeLog), typeof(EventSystemHandler), typeof(blueprints), typeof(blueprintGhoster), typeof(shipHandler), typeof(checklist),
			typeof(meepleAnimator), typeof(mobAnimator), typeof(terrainGenerator), typeof(bomberHandler), typeof(weaponHandler),
			typeof(itemComponentHandler), typeof(techTreeLocations), typeof(CameraController), typeof(planetHandler),
			typeof(achievements), typeof(saveAndLoad) };
		EngineHost.scenes["Intro"] = new[] { typeof(IntroCutscene) };
		EngineHost.scenes["Outro"] = new[] { typeof(OutroCutscene) };
		EngineHost.arrays["locHandler.flags"] = 13; // one flag a language
		// furnitureAnimator's object is not at the scene's root, so its DontDestroyOnLoad keeps nothing: each
		// "singleplayer" load (a loaded save, another station) gets a new one that loads the assets and the station.
		EngineHost.nested.Add(typeof(furnitureAnimator));
		EngineHost.arrays["CameraController.backgrounds"] = 1;
		foreach (string pool in new[] { "meteors", "largeLasers", "shieldEffects" }) EngineHost.arrays["builderUI." + pool] = 1; // copied as more are needed
		EngineHost.arrays["RGBPicker.SliderValues"] = EngineHost.arrays["RGBPicker.SliderTextValues"] = 6; // r,g,b of two colours
		EngineHost.arrays["RGBPicker.HexInput"] = 2;
		EngineHost.inside["shipHandler.RGBmain"] = "menu"; // the ship page's colour picker
		EngineHost.inside["builderUI.constructionColorPicker"] = "dockingConstructionMenu"; // the new ship's colours
		EngineHost.wiring[typeof(RGBPicker)] = c => { InputField[] hex = (InputField[])typeof(RGBPicker).GetField("HexInput", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(c);
			for (int i = 0; i < hex.Length; i++) { int n = i; hex[n].onValueChanged.AddListener(_ => ((RGBPicker)c).EditValueFromInput(n)); } }; // a colour's hex field reads what is typed
		EngineHost.arrays["checklist.checks"] = 14; // the starting station's 14 ticks
		EngineHost.arrays["playerBuilder.loadedtracks"] = 2; // the game's soundtrack (blank clips; Start plays one and queues the next)
		EngineHost.arrays["playerBuilder.screenshotHideUI"] = 2; // the UI that right shift + backslash hides for a screenshot
		EngineHost.arrays["playerBuilder.hideUIgroup"] = 2; // the UI that the dev tools' hide key toggles
		EngineHost.arrays["tutorial.arrows"] = 24; // the tutorials' pointing arrows 0-23
		EngineHost.inside["tutorial.menubtn"] = "menu"; // the tutorial dialog's button, labelled with its answer, shown with the dialog
		EngineHost.wiring[typeof(tutorial)] = c => ((tutorial)c).menubtn.gameObject.AddComponent<Button>().onClick.AddListener(((tutorial)c).close);
		EngineHost.arrays["builderUI.clockState"] = 4; // the speed buttons: pause, 1, 2 and 3
		EngineHost.shown.Add("builderUI.tradeMenuContent"); // the trade menu's rows are made under it
		EngineHost.wiring[typeof(runTimeLog)] = c => ((runTimeLog)c).commandLine.onEndEdit.AddListener(((runTimeLog)c).sendCommand); // Enter sends the console line
		EngineHost.wiring[typeof(builderUI)] = c => ((InputField)typeof(builderUI).GetField("meepSetupName", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(c)).onEndEdit.AddListener(((builderUI)c).editSetupMeepName); // the crew set-up's name field
		EngineHost.empty.Add("playerBuilder.camFollowID"); // the followed meeple: none until one is chosen
		EngineHost.empty.Add("meeple.target"); // a meeple's enemy: none until it finds one
		EngineHost.sceneObjects["highlighter"] = new[] { typeof(SpriteRenderer) };
		EngineHost.prefabs["changeLogLinePrefab"] = new[] { typeof(changeLogLine) };
		EngineHost.prefabs["keybindsListItemPrefab"] = new[] { typeof(keyBindLine) };
		EngineHost.prefabs["bodyPrefab"] = new[] { typeof(SpriteRenderer), typeof(planetTest), typeof(oscillator) };
		EngineHost.prefabs["infoLinePrefab"] = new[] { typeof(planetInfoLine) };
		EngineHost.prefabs["Prefabs/planets/MapMarker"] = new[] { typeof(SpriteRenderer), typeof(MapMarker), typeof(oscillator) };
		EngineHost.prefabs["loadSlotPrefab"] = new[] { typeof(loadSlot) };
		EngineHost.prefabs["saveSlotPrefab"] = new[] { typeof(saveSlot) };
		EngineHost.prefabs["ServerLinePrefab"] = new[] { typeof(NetworkServerLine), typeof(Image) };
		EngineHost.prefabs["playerPrefab"] = new[] { typeof(player) };
		// game scene
		EngineHost.prefabs["tilePrefabs"] = new[] { typeof(tileObject) };
		EngineHost.prefabs["furniturePrefab"] = new[] { typeof(SpriteRenderer), typeof(SoundLibrary) };
		EngineHost.prefabs["meeplePrefab"] = new[] { typeof(SpriteRenderer), typeof(meeple) };
		EngineHost.prefabs["mobPrefab"] = new[] { typeof(SpriteRenderer), typeof(mob) };
		EngineHost.prefabs["bomberPrefab"] = new[] { typeof(SpriteRenderer) };
		EngineHost.prefabs["ghostCell"] = new[] { typeof(SpriteRenderer) };
		EngineHost.prefabs["ghostPrefab"] = new[] { typeof(SpriteRenderer) }; // blueprintGhoster
		EngineHost.prefabs["lanewayGhostPrefab"] = new[] { typeof(SpriteRenderer) };
		EngineHost.prefabs["jobGridPrefab"] = new[] { typeof(SpriteRenderer) };
		EngineHost.prefabs["creditIconPrefab"] = new[] { typeof(SpriteRenderer) };
		EngineHost.prefabs["cellPointerPrefab"] = new[] { typeof(SpriteRenderer) };
		EngineHost.prefabs["whitePlane"] = new[] { typeof(Image) };
		EngineHost.prefabs["btn"] = new[] { typeof(EventSystemButton) };
		EngineHost.prefabs["largeBtn"] = new[] { typeof(EventSystemButton) };
		EngineHost.prefabs["Prefabs/utilityLine"] = new[] { typeof(LineRenderer) };
		EngineHost.prefabs["Prefabs/utilityNode"] = new[] { typeof(SpriteRenderer) };
		EngineHost.prefabs["Prefabs/laser"] = new[] { typeof(LineRenderer) };
		EngineHost.prefabs["Prefabs/greenLaser"] = new[] { typeof(LineRenderer) };
		for (int i = 1; i <= 6; i++) EngineHost.prefabs["Prefabs/poop" + i] = new[] { typeof(SpriteRenderer) };
		for (int i = 0; i < 8; i++) EngineHost.prefabs["Prefabs/ships/ShipType_" + i] = new[] { typeof(SpriteRenderer), typeof(playerShipObject) };
		EngineHost.prefabs["Prefabs/gas"] = new[] { typeof(SpriteRenderer), typeof(gas) };
		EngineHost.prefabs["Prefabs/stench"] = new[] { typeof(SpriteRenderer), typeof(gas) };
		EngineHost.prefabValues["Prefabs/stench"] = go => go.GetComponent<gas>().type = 1; // a stench cloud, not deadly gas
		EngineHost.prefabs["gasPrefab"] = new[] { typeof(SpriteRenderer), typeof(gas) };
		EngineHost.prefabs["Prefabs/UIprefabs/helpTip"] = new[] { typeof(tip) };
		// UI rows
		EngineHost.prefabs["inventory.linePrefab"] = new[] { typeof(blueprintTallyLine), typeof(Button) };
		EngineHost.prefabs["runTimeLog.linePrefab"] = new[] { typeof(loggedLine) };
		EngineHost.prefabs["achievements.slotPrefab"] = new[] { typeof(achievementSlot) };
		EngineHost.prefabs["blueprints.slotPrefab"] = new[] { typeof(blueprintSlot) };
		EngineHost.prefabs["tallyLinePrefab"] = new[] { typeof(blueprintTallyLine) };
		EngineHost.prefabs["materialLinePrefab"] = new[] { typeof(blueprintTallyLine) };
		EngineHost.prefabs["blueprintFolderPrefab"] = new[] { typeof(blueprintFolderLine) };
		EngineHost.prefabs["proInfoPrefab"] = new[] { typeof(productionInfoListItem) };
		EngineHost.prefabs["meepListLinePrefab"] = new[] { typeof(meepleSlot) };
		EngineHost.prefabs["meepJobSlotPrefab"] = new[] { typeof(meepJobSlot) };
		EngineHost.prefabs["meepSkillLinePrefab"] = new[] { typeof(skillViewListItem) };
		EngineHost.prefabs["meepTraitLinePrefab"] = new[] { typeof(traitLine) };
		EngineHost.prefabs["meepSetupTraitLinePrefab"] = new[] { typeof(setupTraitListItem) };
		EngineHost.prefabs["meepSetupSkillLinePrefab"] = new[] { typeof(setupSkillListItem) };
		EngineHost.prefabs["tooltipImageLinePrefab"] = new[] { typeof(tooltipImgLine) };
		EngineHost.prefabs["tooltipRecipeLinePrefab"] = new[] { typeof(tooltipRecipeLine) };
		EngineHost.prefabs["researchButtonPrefab"] = new[] { typeof(researchButton) };
		EngineHost.prefabs["clearanceSlotPrefab"] = new[] { typeof(clearanceSlot) };
		EngineHost.prefabs["commsPanelListItemPrefab"] = new[] { typeof(commsPanelListItem) };
		EngineHost.prefabs["traderListItemPrefab"] = new[] { typeof(traderListItem) };
		EngineHost.prefabs["cargoListItemPrefab"] = new[] { typeof(cargoListItem) };
		EngineHost.prefabs["crewListItemPrefab"] = new[] { typeof(crewListItem) };
		EngineHost.prefabs["shipLinePrefab"] = new[] { typeof(shipListItem) };
		EngineHost.prefabs["ShipConstructionShipListPrefab"] = new[] { typeof(ShipClassListItem) };
		EngineHost.prefabs["ShipConstructionResourceListPrefab"] = new[] { typeof(Text) };
	}
}

// "Intro" and "Outro" hold only a cutscene (art and sound: blank here) that ends in the next scene: titleUI.startGame
// has set the campaign's first station up for "singleplayer"; after the campaign's ending the title menu comes back.
public class IntroCutscene : MonoBehaviour { void Start() => UnityEngine.SceneManagement.SceneManager.LoadScene("singleplayer"); }
public class OutroCutscene : MonoBehaviour { void Start() => UnityEngine.SceneManagement.SceneManager.LoadScene("title"); }
