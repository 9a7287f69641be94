/*
 * Drives the game from its title scene through launch, the save and load menus, the console, the
 * escape menu, menu and speed keys, and the multiplayer lobby, checking the game's static state
 * after each step. Launch seeds the random generator, starts a new game, lays out the default
 * blueprint and starts play, waiting on the loading flag between each step through Loaded. After a
 * load, LoadedCrew also waits for the crew to return. Station condenses the station into one
 * string so a state before a save can be compared with the state after a load. The network tests
 * reach private lobby members by reflection.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Multiplayer, save and load, the console, the pause menu, speed, return to title, hiding the UI.
public class SaveNetTests
{
	// A new game with the default blueprint laid out, launched with its crew.
	static void Launch()
	{
		Random.InitState(7); // a station whose layout the tests can repeat
		Game.Start("title", 5);
		titleUI.self.startGame(0);
		// Each launch step waits for the previous one's load to finish, so the blueprint and the
		// start never run while a load is still under way.
		Loaded(120);
		blueprints.self.loadDefaultBlueprint();
		Loaded(300);
		playerBuilder.self.startGame();
		Loaded(300);
	}

	// Runs frames until a loaded game has its crew of four back.
	static void LoadedCrew()
	{
		Game.Frames(5);
		// The loop stops when loading is off and at least four meeples exist, or after 1000
		// frames; it never fails by itself, so a stuck load only shows in later asserts.
		for (int i = 0; i < 1000 && (playerBuilder.self.loading || meeple.meeps.Count < 4); i++) Game.Frames(1);
		Game.Frames(2);
	}

	// Runs frames until the game has loaded, at least n.
	static void Loaded(int n)
	{
		Game.Frames(n);
		// As in LoadedCrew, the 1000-frame cap ends the wait silently.
		for (int i = 0; i < 1000 && playerBuilder.self.loading; i++) Game.Frames(1);
	}

	/// <summary>
	/// Cast&lt;int&gt;() flattens the multi-dimensional grids in row order, and the parts are
	/// joined with "|", so a change in any cell, item, stock count, credit, meeple, dock count,
	/// asteroid resource or manufacturing request makes two fingerprints differ; a null asteroid
	/// entry is written as "none" so it still takes up a place.
	/// </summary>
	static string Station() =>
		string.Join(",", playerBuilder.cellID.Cast<int>()) + "|" + string.Join(",", playerBuilder.itemID.Cast<int>()) + "|" + string.Join(",", inventory.inv)
		+ "|" + builderUI.credits + "|" + string.Join(";", meeple.meeps.Select(m => m.meepName + m.role + cord.msg(m.p) + m.skin)) + "|" + playerBuilder.docks.Count
		+ "|" + string.Join(";", playerBuilder.self.asteroidResources.Select(a => a == null ? "none" : string.Join(",", a))) + "|" + string.Join(",", inventory.manufacturingRequest);

	// Names a save in the save menu's field and presses its save button.
	static void Save(string name)
	{
		// The name goes in through editSaveName before the button acts, the same order as typing
		// into the field and then clicking.
		saveAndLoad.self.saveField.text = name;
		saveAndLoad.self.editSaveName();
		saveAndLoad.self.saveButton();
	}

	/// <summary>
	/// For example, Slot("Alpha") is the folder "[SAVE]Alpha" under the save directory.
	/// </summary>
	static string Slot(string name) => Path.Combine(saveAndLoad.mainDirectory, "[SAVE]" + name);

	static void Key(KeyCode k, params KeyCode[] held)
	{
		// Modifiers go down first and come up last, so the game sees the key while they are held;
		// the final frame lets it see everything released.
		foreach (KeyCode h in held) EngineHost.SetKey(h, true);
		EngineHost.SetKey(k, true); Game.Frames(1); EngineHost.SetKey(k, false);
		foreach (KeyCode h in held) EngineHost.SetKey(h, false);
		Game.Frames(1);
	}

	[Fact]
	public void SavedStationLoadsBackTheSame()
	{
		Launch();
		// Credits and one item's stock are changed from launch values, so the fingerprint compare
		// shows that these edits survive the load and are not just rebuilt defaults.
		builderUI.credits = 12345;
		inventory.editItem(3, 7);
		gameUI.self.toggleMenu();
		saveAndLoad.self.toggleSaveMenu(gameUI.self.escMenu);
		Save("Alpha");
		string saved = Station();
		Assert.False(saveAndLoad.self.saveMenu.activeSelf);
		Assert.True(File.Exists(Path.Combine(Slot("Alpha"), "[STATION]0.json")));
		// Sixty frames run between save and load, so the state drifts and only a real load brings
		// the saved fingerprint back.
		Game.Frames(60);
		gameUI.self.toggleMenu();
		saveAndLoad.self.toggleLoadMenuInGame();
		saveAndLoad.self.selectSlot("Alpha");
		saveAndLoad.self.loadGameButtonInGame();
		// The load only happens once it is confirmed.
		saveAndLoad.self.confirmLoad();
		LoadedCrew();
		Assert.Equal(saved, Station());
		Assert.Equal(4, meeple.meeps.Count);
	}

	// A loaded officer holds their post at once: a Scientist (under post 2) is allowed with the hierarchy menu never opened
	[Fact]
	public void LoadedOfficerPostAllowsItsRolesAtOnce()
	{
		Launch();
		// Post 2's position change is begun and given to list entry 0, so the save holds that post
		// filled.
		builderUI.self.beginPositionChange(2);
		builderUI.self.changePosition(0);
		Save("Posts");
		builderUI.self.selectMeepleFromList(0);
		builderUI.self.changeRole(0); // the post left vacant before the load
		saveAndLoad.self.selectSlot("Posts");
		saveAndLoad.self.loadGameButtonInGame();
		saveAndLoad.self.confirmLoad();
		LoadedCrew();
		// After the load, meeple 1 asks for role 4, and the assert shows the change was accepted.
		builderUI.self.selectMeepleFromList(1);
		builderUI.self.changeRole(4);
		Assert.Equal(4, meeple.meeps[1].role);
	}

	[Fact]
	public void SaveMenuRefusesBadNamesAndAsksBeforeOverwriting()
	{
		Game.Start("title", 5);
		titleUI.self.startGame(0);
		Game.Frames(120);
		saveAndLoad.self.toggleSaveMenu(gameUI.self.escMenu);
		Save("Beta");
		// Before the blueprint is started there is no station to save, so the name is refused;
		// oopsNullSave dismisses the message.
		Assert.Equal("YOU NEED TO START YOUR GAME BEFORE YOU CAN SAVE", saveAndLoad.self.nullNameSaveText.text);
		saveAndLoad.self.oopsNullSave();
		blueprints.self.loadDefaultBlueprint();
		Game.Frames(300);
		playerBuilder.self.startGame();
		Game.Frames(300);
		Save("autosave");
		Assert.Equal("YOU CANNOT OVERWRITE THE AUTOSAVE FILE", saveAndLoad.self.nullNameSaveText.text);
		Save("");
		Assert.Equal("YOU CANNOT SAVE A FILE WITHOUT A NAME", saveAndLoad.self.nullNameSaveText.text);
		// The refusal panel is still open after both bad names, and no folder was written.
		Assert.True(saveAndLoad.self.nullNameSave.activeSelf);
		Assert.False(Directory.Exists(Slot("Beta")));
		Save("Beta");
		Assert.True(Directory.Exists(Slot("Beta")));
		string station = Path.Combine(Slot("Beta"), "[STATION]0.json");
		builderUI.credits = 777;
		saveAndLoad.self.toggleSaveMenu(gameUI.self.escMenu);
		// The name is now taken, so saving again opens the overwrite question and leaves the file
		// with the old credits until confirmOverwrite.
		Save("Beta");
		Assert.True(saveAndLoad.self.overwriteMenu.activeSelf);
		Assert.DoesNotContain("\"credits\":777", File.ReadAllText(station));
		saveAndLoad.self.confirmOverwrite();
		Assert.False(saveAndLoad.self.overwriteMenu.activeSelf);
		Assert.Contains("\"credits\":777", File.ReadAllText(station));
		// ctrl+S, then the autosave clock (a minute of real time at an interval of 1)
		string auto = Path.Combine(Slot("Autosave"), "[STATION]0.json");
		Key(KeyCode.S, KeyCode.LeftControl);
		// Up to 100 frames with 5 ms sleeps give the ctrl+S save time to appear on disk.
		for (int i = 0; i < 100 && !File.Exists(auto); i++) { Game.Frames(1); System.Threading.Thread.Sleep(5); }
		Assert.Contains("\"credits\":777", File.ReadAllText(auto));
		builderUI.credits = 888;
		options.autosaveInterval = 1;
		builderUI.self.setSpeed(0); // the clock counts real time: a paused minute, in frames of a second
		// With a step of one second per frame, the 70 frames cover the one-minute interval; the
		// finally block restores the frame step and the interval so later tests in the same
		// process run normally.
		EngineHost.step = 1f;
		try { for (int i = 0; i < 70 && !File.ReadAllText(auto).Contains("\"credits\":888"); i++) Game.Frames(1); }
		finally { EngineHost.step = 1f / 60f; options.autosaveInterval = 5; }
		Assert.Contains("\"credits\":888", File.ReadAllText(auto));
	}

	[Fact]
	public void ConsoleOpensWithBackQuoteAndRunsEveryCommand()
	{
		Launch();
		Key(KeyCode.BackQuote);
		Assert.True(runTimeLog.self.logMenu.activeSelf);
		// Spaces are stripped from the position so it passes as one console argument.
		string name = meeple.meeps[0].meepName, at = cord.msg(meeple.meeps[0].p).Replace(" ", "");
		int credits = builderUI.credits;
		Program.Run("type runTimeLog.commandLine credits 100"); // typed into the console's line, then Enter
		Assert.Equal(credits + 100, builderUI.credits);
		Assert.Equal("", runTimeLog.self.commandLine.text);
		// Each command gets three frames to act; several spawn or kill meeples, so the first
		// meeple's name and position are read once before any of them run.
		string[] cmds = { "test", "spawnmob 1 " + at, "injure " + name, "spawnmeep " + at, "tutorial", "meteors 2", "null", "spawntrader", "renown 5", "res 1 10",
			"tutnode 101 102", "rep 1 5", "spawnraid 0", "spawndrop 0", "oxygen", "fill", "empty", "event SentientBlob", "newtrack 1", "celldata " + at, "editskill " + name + " 1 2",
			"editattributes " + name + " 1 1 1 1", "edittraits " + name + " 1 2", "cursortext hi", "bombers 1", "jobdata 1", "spawninvade 1", "factiongrowth 5", "tuttoggle",
			"edgespawn 1 Bob", "derelict", "editresearch 1 5", "campflag 3", "poo", "flag 2 1", "tribute", "editplanet 1 100 0 0", "addplanet", "addmoon 3 3 50 0", "adddebris 1",
			"addmineral 1 2", "removemineral 1", "addstation 1 1", "removemoons", "wipeoccupants", "togglemeteors", "correctdistances", "butcher", "squidcheck",
			"campsystem Rungora", "togglecampaign", "eventcheck", "kill " + name, "newsystem", "newgame", "togglecampaign", "campflag 0" };
		var log = new StringWriter();
		var was = System.Console.Out;
		System.Console.SetOut(log);
		// Console output is captured so that any exception the game logs while running a command
		// fails the assert below.
		try { foreach (string c in cmds) { runTimeLog.self.sendCommand(c); Game.Frames(3); } }
		finally { System.Console.SetOut(was); builderUI.onUI = false; } // the tutorial tip the commands showed had the pointer
		Assert.DoesNotContain("Exception", log.ToString());
		Assert.Equal(3, dataController.data.systemLocation); // newgame's station keeps the place it was given
		runTimeLog.self.sendCommand("nonsense");
		// Only active log lines count, and the last of them is the reply to the newest command.
		Assert.Contains("\"nonsense\" command not found", runTimeLog.lines.Last(l => l.gameObject.activeSelf).txt.text);
	}

	[Fact]
	public void EscapeMenuPausesSpeedKeysAndReturnToTitle()
	{
		Launch();
		builderUI.self.setSpeed(3);
		Key(KeyCode.Escape);
		Assert.True(gameUI.self.escMenu.activeSelf && gameUI.menuOpen);
		Assert.Equal(0f, Time.timeScale);
		Key(KeyCode.Escape);
		Assert.False(gameUI.self.escMenu.activeSelf || gameUI.menuOpen);
		// Closing the escape menu restores speed 3, not speed 1.
		Assert.Equal(3f, Time.timeScale);
		Key(KeyCode.Space);
		Assert.Equal(0f, Time.timeScale);
		Key(KeyCode.Space);
		Assert.Equal(3f, Time.timeScale);
		builderUI.self.toggleBuildMenu();
		Key(KeyCode.Escape); // an open menu closes first
		Assert.False(builderUI.self.buildMenu.activeSelf || gameUI.self.escMenu.activeSelf);
		// The private screenshotHideUI array is read by reflection, and every element is expected
		// to flip from the first one's starting state.
		GameObject[] hidden = Game.Field<GameObject[]>(playerBuilder.self, "screenshotHideUI");
		bool shown = hidden[0].activeSelf;
		Key(KeyCode.Backslash, KeyCode.RightShift);
		Assert.All(hidden, h => Assert.Equal(!shown, h.activeSelf));
		gameUI.self.toggleMenu();
		gameUI.self.toggleMenu(); // the menu's own toggle: open, then closed at the speed it had
		Assert.Equal(3f, Time.timeScale);
		gameUI.self.toggleMenu();
		gameUI.self.exitToMainMenuButton();
		// Exiting asks first; only confirmExitMainMenu loads the title scene.
		Assert.True(gameUI.self.exitToMainMenu.activeSelf);
		gameUI.self.confirmExitMainMenu();
		Game.Frames(5);
		Assert.Equal("title", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		Assert.NotNull(titleUI.self);
	}

	[Fact]
	public void MenuKeysOpenTheirMenusAndSpeedKeysStepThroughTheSpeeds()
	{
		Launch();
		(KeyCode, System.Func<GameObject>)[] menus = { (KeyCode.B, () => builderUI.self.buildMenu), (KeyCode.M, () => builderUI.self.meepMenuList),
			(KeyCode.I, () => inventory.self.inventoryMenu), (KeyCode.F, () => builderUI.self.researchMenu), (KeyCode.P, () => builderUI.self.hierarchyMenu),
			(KeyCode.L, () => planetHandler.self.mapMenu), (KeyCode.Y, () => blueprints.self.menu), (KeyCode.O, () => shipHandler.self.listMenu) };
		foreach (var (key, menu) in menus)
		{
			Key(key);
			// The key is put into the message, so a failure names the key whose menu misbehaved.
			Assert.True(menu().activeSelf, key + " opens its menu");
			Key(key);
			Assert.False(menu().activeSelf, key + " closes its menu");
		}
		builderUI.self.setSpeed(1);
		Key(KeyCode.Equals); Key(KeyCode.Equals); Key(KeyCode.Equals);
		Assert.Equal(3f, Time.timeScale); // the fastest of the speed buttons
		Key(KeyCode.Minus);
		// One step down from the fastest speed gives 2.
		Assert.Equal(2f, Time.timeScale);
	}

	static System.Collections.Generic.List<NetworkServerLine> ServerList()
	{
		var nc = Object.FindObjectOfType<NetworkController>();
		// RetrieveServers is private, so it is invoked by reflection to refresh the lobby, and the
		// private lines list is then read; only rows whose GameObject is active are returned.
		typeof(NetworkController).GetMethod("RetrieveServers", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(nc, null);
		return Game.Field<System.Collections.Generic.List<NetworkServerLine>>(nc, "lines").FindAll(l => l.gameObject.activeSelf);
	}

	[Fact]
	public void HostingALoadedGameServesItsStationClicksAndSpeed()
	{
		Launch();
		saveAndLoad.self.toggleSaveMenu(gameUI.self.escMenu);
		Save("Net");
		string saved = Station();
		gameUI.self.confirmExitMainMenu();
		Game.Frames(5);
		titleUI.self.showMultiplayerMenu();
		// A GUID makes the match name unique, so the test finds its own match among any others
		// listed.
		string match = titleUI.self.matchName = "Net" + System.Guid.NewGuid().ToString("N");
		titleUI.self.hostLoadGame();
		saveAndLoad.self.toggleLoadMenu();
		saveAndLoad.self.selectSlot("Net");
		saveAndLoad.self.loadGameButton();
		LoadedCrew();
		Assert.True(UnityEngine.Networking.NetworkServer.active && playerBuilder.self.multiplayer && playerBuilder.self.serverHost);
		Assert.True(player.self.isLocalPlayer);
		Assert.Equal(saved, Station());
		NetworkServerLine line = ServerList().Single(l => l.serverInfoText.text == match);
		// The slot text is players over capacity: the host alone.
		Assert.Equal("1/4", line.slotInfo.text);
		// a click on a piece of furniture with salvage chosen goes through the player's command to the build code
		cord f = Enumerable.Range(0, 32 * 64 * 64).Select(i => new cord(i % 64, i / 64 % 64, i / 4096)).First(c => playerBuilder.itemID[c.z, c.x, c.y] != 0);
		playerBuilder.self.setLayer(f.z);
		Camera cam = CameraController.self.mainCamera;
		Vector3 w = playerBuilder.getCellPosition(f.x, f.y, f.z) - cam.transform.position;
		// An orthographic camera shows orthographicSize world units above and below its centre,
		// and that times the aspect ratio to each side; the offset over that half-extent lies in
		// -1..1 and is mapped to pixels. For example, 1.5 units right with size 3 and aspect 2
		// gives 1.5 / 6 = 0.25, then (0.25 + 1) / 2 = 0.625 of the width.
		EngineHost.mousePosition = new Vector3((w.x / (cam.orthographicSize * Screen.width / Screen.height) + 1) / 2 * Screen.width, (w.y / cam.orthographicSize + 1) / 2 * Screen.height);
		Key(options.salvagekey);
		Assert.False(meeple.isJobHere(f));
		Key(KeyCode.Mouse0);
		// The salvage key only picks the mode; the job exists only after the click.
		Assert.True(meeple.isJobHere(f));
		player.self.setSpeed(2);
		Assert.Equal(2f, Time.timeScale);
		// a client joins from its own process: the host spawns the client's player, which has the host send its game data
		var log = new StringWriter();
		var was = System.Console.Out;
		System.Console.SetOut(log);
		try
		{
			NetworkController nc = Object.FindObjectOfType<NetworkController>();
			// Matches are filtered by this test's name and the first one found is joined from
			// inside the list callback.
			nc.matchMaker.ListMatches(0, 6, match, true, 0, 0, (ok, info, found) => nc.matchMaker.JoinMatch(found[0].networkId, "", "", "", 0, 0, (ok2, info2, m) => { }));
			Game.Frames(2);
		}
		finally { System.Console.SetOut(was); }
		Assert.Equal(2, player.allPLayers.Count(p => p != null));
		Assert.Contains("sending gameData", log.ToString());
		Assert.Contains("not syncing, i am the server", log.ToString());
		// The joined client fills a second slot.
		Assert.Equal("2/4", ServerList().Single(l => l.serverInfoText.text == match).slotInfo.text);
	}

	// the multiplayer menu's "host a new game": a new game as startGame sets it up, served as a match
	[Fact]
	public void HostingANewGameReachesItsStationWithItsCrewAndOneMatch()
	{
		Game.Start("title", 5);
		titleUI.self.showMultiplayerMenu();
		string match = titleUI.self.matchName = "New" + System.Guid.NewGuid().ToString("N");
		titleUI.self.hostNewGame();
		Loaded(120);
		blueprints.self.loadDefaultBlueprint();
		Loaded(300);
		playerBuilder.self.startGame();
		LoadedCrew();
		Assert.True(UnityEngine.Networking.NetworkServer.active && playerBuilder.self.serverHost && player.self.isLocalPlayer);
		Assert.False(saveAndLoad.multiplayer); // the next game is not hosted unless asked
		Assert.Equal(4, meeple.meeps.Count);
		Assert.Equal("1/4", ServerList().Single(l => l.serverInfoText.text == match).slotInfo.text);
	}

	[Fact]
	public void JoiningAMatchMakesThisGameTheHostsClient()
	{
		Game.Start("title", 5); // a host's game in another process
		string match = titleUI.self.matchName = "Join" + System.Guid.NewGuid().ToString("N");
		titleUI.self.hostMatch();
		Game.Frames(1);
		Game.Start("title", 5);
		// Restarting the title leaves this process without a server, so the join below makes it a
		// client only.
		Assert.False(UnityEngine.Networking.NetworkServer.active);
		NetworkServerLine line = ServerList().Single(l => l.serverInfoText.text == match);
		Assert.Equal("1/4", line.slotInfo.text);
		line.joinButton.onClick.Invoke();
		Game.Frames(5);
		Assert.Equal("singleplayer", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		// After joining, this game waits for the host's data in the singleplayer scene as a
		// multiplayer client whose player is local but is not the server.
		Assert.True(player.waitingToLoad && player.self.isLocalPlayer && playerBuilder.self.multiplayer);
		Assert.False(UnityEngine.Networking.NetworkServer.active || player.self.isServer || playerBuilder.self.serverHost);
	}
}
