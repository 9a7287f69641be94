/*
 * Tests drive the title scene through the engine host: each starts the title or a new game, calls
 * the menu, options, localization and save/load handlers directly, steps frames with Game.Frames
 * and reads private fields by reflection to check the UI. Options and achievement stats are static
 * and the language sits in PlayerPrefs, so they outlive a test. Tests that touch the settings file
 * or the language therefore restore the file, reload the options or switch back to English at the
 * end.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class TitleTests
{
	[Fact]
	public void TitleSceneOpensItsMenuAndWritesTheChangeLog()
	{
		Game.Start("title", 10);
		TitleMenuController menu = TitleMenuController.self;
		// After the 10 frames given to Game.Start, the main menu's animator is open and the change
		// log shows "VERSION " plus titleUI.currentVersion().
		Assert.True(Game.Field<Animator>(menu, "mainAnim").GetBool("isOpen"));
		Assert.Equal("VERSION " + titleUI.currentVersion(), Game.Field<Text>(Object.FindObjectOfType<changeLogLoader>(), "currentVersionText").text);
	}

	/// <summary>
	/// The file the options are saved to; the tests below overwrite it and put its old text back.
	/// </summary>
	static string Settings => Path.Combine(Application.persistentDataPath, "settings");
	/// <summary>
	/// Reloading the title reruns its startup, which reads the settings file and the saved
	/// language; 10 frames let that happen.
	/// </summary>
	static void Reload() { SceneManager.LoadScene("title"); Game.Frames(10); }
	/// <summary>
	/// GetField returns null for a name it can't find, so a misspelled field fails here with a
	/// NullReferenceException rather than an assertion.
	/// </summary>
	static T Private<T>(System.Type t, string name) => (T)t.GetField(name, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null);

	[Fact]
	public void TitleStartAppliesTheSavedOptionsAndPlaysTheTitleTrack()
	{
		Game.Start("title");
		// Saving first makes sure the file exists, so its text can be kept and written back at the
		// end.
		dataController.saveOptionsData();
		string before = File.ReadAllText(Settings);
		optionsData saved = JsonUtility.FromJson<optionsData>(before);
		// The edits go into the file, not the live options, so they can only arrive through the
		// reload reading it.
		saved.masterVolume = 0.2f;
		saved.moveUp = KeyCode.I;
		File.WriteAllText(Settings, JsonUtility.ToJson(saved));
		Reload();
		Assert.Equal(0.2f, options.masterVolume);
		Assert.Equal(KeyCode.I, options.moveUp);
		Assert.Equal("20%", options.self.masterText.text);
		AudioSource music = Game.Field<AudioSource>(AudioHandler.self, "music");
		Assert.Equal("TRAILER", music.clip.name);
		// Music volume is the saved music volume scaled by master volume, e.g. 1 × 0.2 = 0.2,
		// compared to 3 decimals.
		Assert.Equal(saved.musicVolume * 0.2f, music.volume, 3);
		// Restores the file and reads it back so later tests start from the same options.
		File.WriteAllText(Settings, before);
		dataController.loadOptionsData();
	}

	[Fact]
	public void OptionsAreSavedOnCloseAndReadBackAtTheNextStart()
	{
		Game.Start("title");
		dataController.saveOptionsData();
		string before = File.ReadAllText(Settings);
		// With the file gone, finding it again after CloseOptionsPanel shows that closing the
		// panel writes it.
		File.Delete(Settings);
		TitleMenuController.self.OpenOptionsPanel();
		options.self.changeOptionsMenu(1);
		Assert.True(options.self.audioMenu.activeSelf);
		Assert.False(options.self.visualMenu.activeSelf);
		options.self.masterSlider.value = 0.8f;
		options.self.editMasterSlider();
		Assert.Equal("80%", options.self.masterText.text);
		options.self.toggleAutosave();
		keyBindLine line = Game.Field<System.Collections.Generic.List<keyBindLine>>(options.self, "keyBindLines")[0];
		line.bindKey();
		Assert.True(Game.Field<Animator>(TitleMenuController.self, "keybindAnim").GetBool("isOpen"));
		EngineHost.SetKey(KeyCode.G, true); Game.Frames(1); EngineHost.SetKey(KeyCode.G, false);
		Assert.Equal(KeyCode.G, options.moveLeft);
		Assert.Equal("G", line.txt.text);
		Assert.False(Game.Field<Animator>(TitleMenuController.self, "keybindAnim").GetBool("isOpen"));
		Game.Field<System.Collections.Generic.List<keyBindLine>>(options.self, "keyBindLines")[25].bindKey(); // the meeple menu's key
		EngineHost.SetKey(KeyCode.N, true); Game.Frames(1); EngineHost.SetKey(KeyCode.N, false);
		TitleMenuController.self.CloseOptionsPanel();
		Assert.True(File.Exists(Settings));
		// These changes come after the save, so the reload must bring back the saved G, N,
		// autosave off and 0.8 rather than these.
		options.self.resetDefaultBindings();
		options.self.toggleAutosave();
		options.masterVolume = 0.5f;
		// After the reset, the moveLeft line shows its default, A.
		Assert.Equal("A", line.txt.text);
		Reload();
		Assert.Equal(KeyCode.G, options.moveLeft);
		Assert.Equal(KeyCode.N, options.meepKey);
		Assert.False(options.autosaving);
		Assert.Equal(0.8f, options.masterVolume);
		Assert.Equal("G", Game.Field<System.Collections.Generic.List<keyBindLine>>(options.self, "keyBindLines")[0].txt.text);
		File.WriteAllText(Settings, before);
		dataController.loadOptionsData();
	}

	[Fact]
	public void ACustomResolutionRevertsAfterFiveSecondsUnlessConfirmed()
	{
		Game.Start("title");
		Vector2Int kept = options.resolution;
		Dropdown list = options.self.resolutionDropdown;
		// The dropdown's selected entry at startup.
		Assert.Equal("1820 x 1024 (Pixel Perfect)", list.options[list.value].text);
		options.self.customWidth.text = "1600";
		options.self.customHeight.text = "900";
		options.self.setCustomResolution();
		Assert.Equal(1600, Screen.width);
		// The timer counts down the five seconds: 200 frames in it reads 2, and 200 frames later
		// the old resolution is back.
		Game.Frames(200);
		Assert.Equal("2", options.self.timer.text);
		Game.Frames(200);
		Assert.Equal(kept.x, Screen.width);
		Assert.Equal(kept, options.resolution);
		// Confirming inside the window keeps 1600 x 900 past the point where it reverted before.
		options.self.setCustomResolution();
		Game.Frames(60);
		options.self.confirmResolution();
		Game.Frames(400);
		Assert.Equal(new Vector2Int(1600, 900), options.resolution);
		Assert.Equal(1600, Screen.width);
		// Entry 0 of the dropdown is 1280 x 720.
		list.value = 0;
		options.self.setMainResolution();
		Assert.Equal(new Vector2Int(1280, 720), options.resolution);
		// Puts the screen and the static option back for later tests.
		Screen.SetResolution(1920, 1080, true);
		options.resolution = kept;
	}

	[Fact]
	public void ChangingTheLanguageStoresItReloadsTheTitleAndTranslates()
	{
		Game.Start("title");
		string langs = Path.Combine(Application.persistentDataPath, "langs");
		Directory.CreateDirectory(langs);
		// Replacing "Tutorial1@" makes the test language translate "Tutorial1" as "Premier
		// tutoriel", as checked below.
		File.WriteAllText(Path.Combine(langs, "Test_UI.txt"), Resources.Load<TextAsset>("Langs/English/English_UI").text.Replace("Tutorial1@", "Premier tutoriel@"));
		TitleMenuController first = TitleMenuController.self;
		Object.FindObjectOfType<locHandler>().changeLanguage("Test");
		Game.Frames(5);
		// Changing language reloads the title scene, so the menu controller is a new instance.
		Assert.NotSame(first, TitleMenuController.self);
		Assert.Equal("Test", PlayerPrefs.GetString("language"));
		locHandler loc = Object.FindObjectOfType<locHandler>();
		// Flags are indexed by the language's place in the langs list, as the next test shows;
		// "Test" is expected at 9.
		Assert.Same(Game.Field<Sprite[]>(loc, "flags")[9], Game.Field<Image>(loc, "currentflag").sprite);
		TitleMenuController.self.changeLogBtnText.text = "Tutorial1";
		locHandler.translateUI();
		Assert.Equal("Premier tutoriel", TitleMenuController.self.changeLogBtnText.text);
		first = TitleMenuController.self;
		// Choosing the current language again does not reload the scene.
		loc.changeLanguage("Test");
		Game.Frames(5);
		Assert.Same(first, TitleMenuController.self);
		loc.changeLanguage("English");
		Game.Frames(5);
		// Back to English so later tests run in it.
		Assert.Equal("English", Private<string>(typeof(locHandler), "currentLanguage"));
	}

	[Fact]
	public void EachOfferedLanguageTranslatesTheTitleAndANewGameInItReachesPlay()
	{
		Game.Start("title");
		var langs = Game.Field<System.Collections.Generic.List<string>>(Object.FindObjectOfType<locHandler>(), "langs");
		// English is the text the others are compared with, and "Test" is the file written by the
		// test above.
		foreach (string lang in langs.FindAll(l => l != "English" && l != "Test"))
		{
			Object.FindObjectOfType<locHandler>().changeLanguage(lang);
			Game.Frames(5);
			locHandler loc = Object.FindObjectOfType<locHandler>();
			Assert.Same(Game.Field<Sprite[]>(loc, "flags")[langs.IndexOf(lang)], Game.Field<Image>(loc, "currentflag").sprite);
			// Each language must give its own text for a UI string and for a crew log string.
			Assert.NotEqual("Setting up first station...", locHandler.getUItranslation("Setting up first station..."));
			Assert.NotEqual("accidentally injured patient", locHandler.getMeeptranslation("accidentally injured patient"));
		}
		// The game starts in the last language of the loop; the check below expects Hungarian
		// loading text.
		titleUI.self.startGame(0);
		Game.Frames(60);
		// Waits up to 600 single frames for loading, then for the crew to exist.
		for (int i = 0; i < 600 && playerBuilder.self.loading; i++) Game.Frames(1);
		playerBuilder.self.startGame();
		for (int i = 0; i < 600 && (playerBuilder.self.loading || meeple.meeps.Count == 0); i++) Game.Frames(1);
		Assert.Equal("Az első állomás előkészítése...", playerBuilder.self.loadingText.text);
		Assert.NotEmpty(meeple.meeps);
		Object.FindObjectOfType<locHandler>().changeLanguage("English");
		Game.Frames(5);
	}

	[Fact]
	public void AnUnknownOrMissingSavedLanguageFallsBackToEnglish()
	{
		Game.Start("title");
		// Neither name is taken up at startup; both leave English and the flag at index 0.
		foreach (string saved in new[] { "Klingon", "Test" })
		{
			PlayerPrefs.SetString("language", saved);
			Reload();
			locHandler loc = Object.FindObjectOfType<locHandler>();
			Assert.Equal("English", Private<string>(typeof(locHandler), "currentLanguage"));
			Assert.Same(Game.Field<Sprite[]>(loc, "flags")[0], Game.Field<Image>(loc, "currentflag").sprite);
		}
	}

	[Fact]
	public void TitlePanelsOpenAndCloseAndTheAchievementsShowWhatWasCounted()
	{
		Game.Start("title");
		TitleMenuController menu = TitleMenuController.self;
		Animator Anim(string name) => Game.Field<Animator>(menu, name);
		menu.OpenSandbox();
		Assert.False(Anim("mainAnim").GetBool("isOpen"));
		achievements.stats = new statsData(); // nothing counted yet: the stats are static, and the stations of other tests make power
		// The flag is set only while the panel opens, so slot 1 still reads ACHIEVED after it is
		// cleared: the slot texts are written at open.
		achievements.stats.unique[1] = true;
		menu.OpenAchievePanel();
		achievements.stats.unique[1] = false;
		Assert.True(Anim("achieveAnim").gameObject.activeSelf);
		var slots = Game.Field<System.Collections.Generic.List<achievementSlot>>(achievements.self, "slots");
		Assert.Equal(8, slots.Count);
		// Slot 0 is locked and slot 4 shows a count of 0 out of 10000.
		Assert.Equal(new[] { "LOCKED", "ACHIEVED", "0 / 10000" }, new[] { slots[0].status.text, slots[1].status.text, slots[4].status.text });
		menu.CloseAchievePanel();
		// Tutorials and difficulty open from the sandbox panel and close back to it.
		foreach (var (open, close, anim) in new (System.Action, System.Action, string)[] { (menu.OpenTutorials, menu.CloseTutorials, "tutorialAnim"), (menu.OpenDiffPanel, menu.CloseDiffPanel, "diffAnim") })
		{
			open();
			Assert.True(Anim(anim).GetBool("isOpen") && Anim(anim).gameObject.activeSelf && !Anim("sandboxAnim").GetBool("isOpen"));
			close();
			Assert.True(!Anim(anim).GetBool("isOpen") && Anim("sandboxAnim").GetBool("isOpen"));
		}
		menu.CloseSandbox();
		// Mods, load and options open from the main menu and close back to it.
		foreach (var (open, close, anim) in new (System.Action, System.Action, string)[] { (menu.OpenModsPanel, menu.CloseModsPanel, "modsAnim"), (menu.OpenLoadPanel, menu.CloseLoadPanel, "loadAnim"), (menu.OpenOptionsPanel, menu.CloseOptionsPanel, "optionsAnim") })
		{
			open();
			Assert.True(Anim(anim).GetBool("isOpen") && Anim(anim).gameObject.activeSelf && !Anim("mainAnim").GetBool("isOpen"));
			close();
			Assert.True(!Anim(anim).GetBool("isOpen") && Anim("mainAnim").GetBool("isOpen"));
		}
		menu.OpenChangeLog();
		Assert.Equal("CLOSE", menu.changeLogBtnText.text);
		// Opening the language panel closes the change log: its button goes back to CHANGELOG and,
		// after 10 frames, its animator object is inactive.
		menu.OpenLanguage();
		Game.Frames(10);
		Assert.Equal("CHANGELOG", menu.changeLogBtnText.text);
		Assert.False(Anim("changeAnim").gameObject.activeSelf);
		Assert.Equal("CLOSE", menu.langsBtnText.text);
	}

	[Fact]
	public void ASavedGameIsListedLoadedAndDeletedFromTheTitle()
	{
		Game.NewGame(1);
		int crew = meeple.meeps.Count;
		// Ctrl+S held for one frame saves; 30 frames give the save time to finish, and it lands in
		// the Autosave slot.
		EngineHost.SetKey(KeyCode.LeftControl, true); EngineHost.SetKey(KeyCode.S, true); Game.Frames(1);
		EngineHost.SetKey(KeyCode.LeftControl, false); EngineHost.SetKey(KeyCode.S, false); Game.Frames(30);
		gameUI.self.confirmExitMainMenu();
		Game.Frames(10);
		TitleMenuController.self.OpenLoadPanel();
		saveAndLoad.self.toggleLoadMenu();
		System.Collections.Generic.List<GameObject> Slots() => Game.Field<System.Collections.Generic.List<GameObject>>(saveAndLoad.self, "loadSlots");
		loadSlot slot = Assert.Single(Slots()).GetComponent<loadSlot>();
		Assert.Equal("Autosave", slot.txt.text);
		slot.OnPointerClick(null);
		Assert.Equal("Autosave", saveAndLoad.self.selectedLoadSlotName.text);
		// The new game was started with difficulty 1, shown as Mild.
		Assert.EndsWith("Difficulty:  Mild", saveAndLoad.self.loadDatetime.text);
		// White means a screenshot was found; the broken save below shows black.
		Assert.Equal(Color.white, saveAndLoad.self.screenshotLoadImage.color);
		TitleMenuController.self.OpenLoadConfirm();
		saveAndLoad.self.confirmLoad();
		// Waits for the singleplayer scene, the end of loading and the crew.
		for (int i = 0; i < 600 && (SceneManager.GetActiveScene().name != "singleplayer" || playerBuilder.self.loading || meeple.meeps.Count == 0); i++) Game.Frames(1);
		Assert.Equal(crew, meeple.meeps.Count);
		Assert.Equal("Autosave", saveAndLoad.currentSaveDirectory);
		Assert.False(playerBuilder.startingBlueprint);
		gameUI.self.confirmExitMainMenu();
		Game.Frames(10);
		saveAndLoad.self.toggleLoadMenu();
		// Deleting asks first; confirming removes the "[SAVE]Autosave" directory.
		Slots()[0].GetComponent<loadSlot>().deleteSlot();
		Assert.True(Game.Field<Animator>(TitleMenuController.self, "loadDeleteConfirmAnim").GetBool("isOpen"));
		saveAndLoad.self.confirmDeleteLoadSlot();
		Assert.False(Directory.Exists(Path.Combine(saveAndLoad.mainDirectory, "[SAVE]Autosave")));
		Assert.Empty(Slots());
	}

	[Fact]
	public void LoadingNothingOrABrokenSaveStaysOnTheTitleAndACancelledDeleteKeepsTheSave()
	{
		Game.Start("title");
		// An empty save directory. confirmLoad is tried with nothing selected, with the empty
		// save, and with a gameData.json holding only currentStation.
		saveAndLoad.createNewDirectory("Broken");
		saveAndLoad.self.toggleLoadMenu();
		saveAndLoad.self.confirmLoad();
		saveAndLoad.self.selectSlot("Broken");
		Assert.Equal(Color.black, saveAndLoad.self.screenshotLoadImage.color);
		saveAndLoad.self.confirmLoad();
		File.WriteAllText(Path.Combine(saveAndLoad.mainDirectory, "[SAVE]Broken", "gameData.json"), "{\"currentStation\":\"0\"}");
		saveAndLoad.self.confirmLoad();
		Game.Frames(5);
		Assert.Equal("title", SceneManager.GetActiveScene().name);
		Assert.False(saveAndLoad.self.loadScreen.activeSelf);
		// Cancelling keeps the directory and closes the confirm panel.
		saveAndLoad.self.deleteLoadSlot("Broken");
		saveAndLoad.self.dontDeleteSlot();
		Assert.True(Directory.Exists(Path.Combine(saveAndLoad.mainDirectory, "[SAVE]Broken")));
		Assert.False(Game.Field<Animator>(TitleMenuController.self, "loadDeleteConfirmAnim").GetBool("isOpen"));
	}
}
