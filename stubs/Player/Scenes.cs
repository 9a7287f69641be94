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
		EngineHost.arrays["locHandler.flags"] = 13; // one flag a language
		EngineHost.arrays["CameraController.backgrounds"] = 1;
		EngineHost.prefabs["changeLogLinePrefab"] = new[] { typeof(changeLogLine) };
		EngineHost.prefabs["keybindsListItemPrefab"] = new[] { typeof(keyBindLine) };
		EngineHost.prefabs["bodyPrefab"] = new[] { typeof(SpriteRenderer), typeof(planetTest), typeof(oscillator) };
		EngineHost.prefabs["infoLinePrefab"] = new[] { typeof(planetInfoLine) };
		EngineHost.prefabs["Prefabs/planets/MapMarker"] = new[] { typeof(SpriteRenderer), typeof(MapMarker), typeof(oscillator) };
		EngineHost.prefabs["loadSlotPrefab"] = new[] { typeof(loadSlot) };
		EngineHost.prefabs["saveSlotPrefab"] = new[] { typeof(saveSlot) };
	}
}
