using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts a scene through the Player's scene table, in a fresh data folder, and runs frames.
public static class Game
{
	/// <summary>
	/// Tests share static game state, so the assembly runs them one at a time and each run starts
	/// from EngineHost.Reset.
	/// </summary>
	public static string Start(string scene, int frames = 5)
	{
		// Each call gets its own GUID-named folder, so no test reads another's saves or mods.
		string data = Path.Combine(Path.GetTempPath(), "meeple-tests", Guid.NewGuid().ToString("N"));
		// The data folder is set before the reset and the scene load that follow.
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", data);
		EngineHost.Reset();
		builderUI.onUI = false; // the pointer's "over the UI" flag (a tutorial message sets it; in play the pointer leaving the UI clears it)
		Scenes.Register();
		EngineHost.LoadScene(scene);
		Frames(frames);
		return data;
	}

	/// A new sandbox game from the title menu, launched with its starting crew (titleUI.startGame, then
	/// the setup screen's launch button: playerBuilder.startGame).
	public static string NewGame(int difficulty = 0)
	{
		string data = Start("title", 5);
		titleUI.self.startGame(difficulty);
		Frames(60);
		// At most 600 frames are spent waiting on the setup screen. A timeout falls through
		// instead of failing here.
		for (int i = 0; i < 600 && playerBuilder.self.loading; i++) EngineHost.Frame();
		playerBuilder.self.startGame();
		// Launching counts as done once loading has ended and at least one meeple exists.
		for (int i = 0; i < 600 && (playerBuilder.self.loading || meeple.meeps.Count == 0); i++) EngineHost.Frame();
		return data;
	}

	public static void Frames(int n) { for (int i = 0; i < n; i++) EngineHost.Frame(); }

	/// A private field of an object, as the scene set it.
	public static T Field<T>(object target, string name) =>
		(T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);
}
