using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class NewGameTests
{
	// The load sequence waits on real-time delays (Task.Delay), so frames run until it ends, within a real-time bound.
	static void FramesWhileLoading()
	{
		Game.Frames(3);
		// The loop is capped at 30 s of real time, so a load that never ends fails the test
		// instead of hanging it.
		for (var t = System.Diagnostics.Stopwatch.StartNew(); playerBuilder.self.loading && t.ElapsedMilliseconds < 30000;) EngineHost.Frame();
		Game.Frames(3);
	}

	// title -> difficulty 3 -> starting blueprint with that difficulty's budget -> default blueprint -> crew set-up -> launch
	[Fact]
	public void SandboxGameLaysOutItsStationOnTheDifficultysBudgetThenLaunches()
	{
		Game.Start("title");
		titleUI.self.startGame(3);
		FramesWhileLoading();
		Assert.True(playerBuilder.startingBlueprint);
		// No jobs are given out while the station is still being laid out.
		Assert.False(playerBuilder.self.jobTasking);
		// 10000 is difficulty 3's budget for the starting blueprint.
		Assert.Equal(10000, builderUI.credits);
		blueprints.self.loadDefaultBlueprint();
		FramesWhileLoading();
		int left = builderUI.credits;
		// The default layout spends some of the budget but never all of it.
		Assert.InRange(left, 1, 9999);
		Assert.NotEmpty(checklist.builtItems);
		builderUI.self.toggleMeepSetup();
		Assert.True(builderUI.self.meepMenuSetup.activeSelf);
		builderUI.self.selectSetupMeep(1);
		// Invoking onEndEdit stands for typing the name and confirming it.
		Game.Field<UnityEngine.UI.InputField>(builderUI.self, "meepSetupName").onEndEdit.Invoke("Zara"); // the name typed at set-up
		playerBuilder.self.startGame();
		for (int i = 0; i < 600 && (playerBuilder.self.loading || meeple.meeps.Count == 0); i++) EngineHost.Frame();
		Assert.True(playerBuilder.self.jobTasking);
		Assert.False(playerBuilder.startingBlueprint);
		Assert.Equal(builderUI.self.firstMeepNames.Length, meeple.meeps.Count);
		Assert.Equal("Zara", meeple.meeps[1].meepName);
		Assert.All(meeple.meeps, m => Assert.Equal(-1, builderUI.meepleTechRequired[m.role])); // no role waits on research
		// Launching spends no credits.
		Assert.Equal(left, builderUI.credits);
		// (150 * 2 + 4) / 5 = 304 / 5 = 60 in integer division.
		Assert.Equal((150 * 2 + 4) / 5, inventory.inv[0]); // the starter ice, less at difficulty 3
	}

	[Fact]
	public void LaunchAsksToConfirmUntilTheChecklistIsMet()
	{
		Game.Start("title");
		titleUI.self.startGame(0);
		FramesWhileLoading();
		checklist.clearBuilt(); // its lists are static: a default blueprint laid out in an earlier game is still in them
		playerBuilder.self.launchGameButton();
		// With the checklist unmet, launch opens the confirm dialog instead of the crew set-up.
		Assert.True(Game.Field<GameObject>(playerBuilder.self, "launchConfirmDialog").activeSelf);
		Assert.False(builderUI.self.meepMenuSetup.activeSelf);
		playerBuilder.self.toggleLaunchConfirmDialog();
		foreach (int item in new[] { 76, 20, 13, 7, 2, 16, 69, 68, 64, 72, 14, 51, 46, 99 }) checklist.addItem(item);
		Assert.False(checklist.got[0]); // the first tick wants two of item 76
		checklist.addItem(76);
		// The second 76 completes the last tick.
		Assert.All(checklist.got, Assert.True);
		playerBuilder.self.launchGameButton();
		Assert.False(Game.Field<GameObject>(playerBuilder.self, "launchConfirmDialog").activeSelf);
		Assert.True(builderUI.self.meepMenuSetup.activeSelf);
		// The lists are cleared again, so later tests in this process start with them empty.
		checklist.clearBuilt();
	}

	// Each default blueprint ticks the whole checklist, so the launch opens the crew set-up, and lays every floor cell in a room.
	// The last one launched runs: a power source charges the network that the life support draws from, the storage holds
	// more than the stock, and no meeple indoors stands outside a room (meeple.cs logs "room == 0").
	[Fact]
	public void DefaultBlueprintsLaunchReadyAndTheirStationRuns()
	{
		Game.Start("title");
		// The seed fixes which default blueprints come, in order.
		UnityEngine.Random.InitState(1);
		titleUI.self.startGame(0);
		FramesWhileLoading();
		for (int i = 0; i < 6; i++)
		{
			blueprints.self.loadDefaultBlueprint();
			FramesWhileLoading();
			playerBuilder.self.launchGameButton();
			Assert.False(Game.Field<GameObject>(playerBuilder.self, "launchConfirmDialog").activeSelf);
			Assert.True(builderUI.self.meepMenuSetup.activeSelf);
			builderUI.self.toggleMeepSetup();
			// This covers the 32×32 centre of deck 16.
			for (int x = 16; x < 48; x++)
				for (int y = 16; y < 48; y++)
					Assert.True(playerBuilder.cellID[16, x, y] == 0 || playerBuilder.roomID[16, x, y] != 0);
		}
		// All six launches used different default blueprints.
		Assert.Equal(6, Game.Field<System.Collections.Generic.List<int>>(blueprints.self, "lastExamples").Distinct().Count());
		playerBuilder.self.startGame();
		for (int i = 0; i < 600 && (playerBuilder.self.loading || meeple.meeps.Count == 0); i++) EngineHost.Frame();
		builderUI.self.setSpeed(3);
		// Channel 1 is the power network. rises counts the frames in which its stored total went
		// up.
		int power = playerBuilder.channelAmount[1].Sum(), rises = 0;
		for (int i = 0; i < 3000; i++)
		{
			EngineHost.Frame();
			// The network must never run dry while the life support draws from it.
			Assert.True(playerBuilder.channelAmount[1].Sum() > 0);
			rises += playerBuilder.channelAmount[1].Sum() > power ? 1 : 0;
			power = playerBuilder.channelAmount[1].Sum();
			Assert.All(meeple.meeps, m => Assert.True(m.dead || !m.indoors || playerBuilder.roomID[m.p.z, m.p.x, m.p.y] != 0));
		}
		Assert.True(rises > 0);
		Assert.True(inventory.maxStorage > inventory.storage);
	}

	// A research desk on any one centre cell of a default blueprint's main room (where the campaign's first research goes) leaves
	// the food dispenser a way in: the crew's path to it (findFoodDispenser's) is found from the room's far side
	[Fact]
	public void DefaultBlueprintsLeaveTheFoodDispenserAWayInPastADeskOnACentreCell()
	{
		Game.Start("title");
		titleUI.self.startGame(0);
		FramesWhileLoading();
		for (int i = 0; i < 6; i++)
		{
			blueprints.self.loadDefaultBlueprint();
			FramesWhileLoading();
			// The largest room is taken as the main room.
			var room = playerBuilder.rooms.OrderBy(r => -r.Count).First().Select(c => new cord(c)).ToList();
			cord food = room.Single(c => playerBuilder.itemID[c.z, c.x, c.y] == 51);
			foreach ((int x, int y) in new[] { (32, 32), (32, 33), (33, 32), (33, 33) })
			{
				// Item 97 is placed on deck 16 at this centre cell.
				playerBuilder.self.CommissionItemChange(x, y, 16, 97, 0);
				// The path starts from the walkable cell farthest from the dispenser.
				cord from = room.Where(c => pathfinding.checkCellWalkable(c)).OrderBy(c => -cord.distance(c, food)).First();
				var path = pathfinding.getPath(from, new[] { food }, true);
				// getPath returns a task. Frames run until it completes, for at most 600.
				for (int f = 0; f < 600 && !path.IsCompleted; f++) EngineHost.Frame();
				Assert.True(path.Result.Length > 0, "default" + Game.Field<System.Collections.Generic.List<int>>(blueprints.self, "lastExamples").Last() + ": a desk on " + x + "," + y);
				// The desk is removed before the next cell is tried, so only one desk stands at a
				// time.
				playerBuilder.self.CommissionItemChange(x, y, 16, 0, 0);
			}
		}
	}

	// title -> campaign difficulty panel -> start -> "Intro" -> the first station with flag 1, its event and goal
	[Fact]
	public void CampaignGoesThroughTheIntroToItsFirstEventAndGoal()
	{
		try
		{
			Game.Start("title");
			TitleMenuController.self.OpenDiffPanelCampaign();
			titleUI.self.startGame(1);
			Game.Frames(1);
			// The intro cutscene is present one frame after start.
			Assert.NotNull(Object.FindObjectOfType<IntroCutscene>());
			FramesWhileLoading();
			Assert.NotNull(playerBuilder.self);
			Assert.True(Campaign.doingCampaign);
			Assert.Equal(1, Campaign.Flag);
			Assert.Equal("Sayven", planetHandler.systemLocations[3].bodies[0].bodyName);
			Assert.False(planetHandler.systemLocations[3].bodies[0].meteors); // no showers at home: the campaign's threats are its own
			Assert.Equal("TheEagleHasLanded0", EventSystemHandler.self.currentEvent);
			Assert.Contains(tipHandler.tips, t => t.campaign && t.txt == "Grow your station.");
			// flags move only from the current one, and only once a custom requirement is met
			Campaign.TriggerFlag(0, 5);
			// custom[0] is still below 3, so the flag stays at 1.
			Campaign.TriggerFlag(1, 2, 0, 3);
			Assert.Equal(1, Campaign.Flag);
			Campaign.custom[0] = 3;
			Campaign.FlagTimer = 7;
			Campaign.TriggerFlag(1, 2, 0, 3);
			Assert.Equal(2, Campaign.Flag);
			// Moving the flag resets FlagTimer.
			Assert.Equal(0, Campaign.FlagTimer);
		}
		finally { Campaign.doingCampaign = false; Campaign.Flag = 0; }
	}

	// "Grow your station.": the station's second rank (renown, as building and docked traders earn it) brings the
	// scientist and the research goal; "Collect 100 units of Element 115": the 100th unit in store sends for the temple
	[Fact]
	public void CampaignGoalsMoveOnWhenTheStationGrowsARankAndHoldsTheElement()
	{
		try
		{
			Game.Start("title");
			TitleMenuController.self.OpenDiffPanelCampaign();
			titleUI.self.startGame(0);
			FramesWhileLoading();
			EventSystemHandler.self.EventButtonFunction(-1, ""); // the event's OK
			builderUI.self.setSpeed(1);
			// Renown is set one short of rank 2, so the flag must not move yet.
			builderUI.editRenown(builderUI.ranks[2] - 1);
			Game.Frames(130);
			Assert.Equal(1, Campaign.Flag);
			// This last point reaches rank 2.
			builderUI.editRenown(1);
			Game.Frames(70);
			Assert.Equal(2, Campaign.Flag);
			Assert.Equal("TheEagleHasLanded1", EventSystemHandler.self.currentEvent);
			meeple scientist = meeple.meeps[meeple.meeps.Count - 1]; // sent from the map's edge, through space
			Assert.True(scientist.role == 4 && scientist.suited && !scientist.indoors);
			Assert.Contains(tipHandler.tips, t => t.campaign && t.txt.StartsWith("Research Waste Processing"));
			Assert.Equal("Combat Training", builderUI.techs[16].title); // the goal's third research, the one that sends the guard
			// The test jumps straight to the Element 115 goal.
			Campaign.Flag = 302;
			EventSystemHandler.self.EventButtonFunction(-1, "");
			builderUI.self.setSpeed(1);
			// 99 units are one short of the goal.
			inventory.editItem(36, 99);
			Game.Frames(130);
			Assert.Equal(302, Campaign.Flag);
			inventory.editItem(36, 1);
			Game.Frames(70);
			Assert.Equal(303, Campaign.Flag);
			Assert.Equal("TheEnigmaticTemple1", EventSystemHandler.self.currentEvent);
		}
		finally { Campaign.doingCampaign = false; Campaign.Flag = 0; }
	}

	// title -> tutorials -> Essentials: its station and crew, then its first scripted steps
	[Fact]
	public void TutorialStartsAtItsFirstStepAndFollowsThePlayer()
	{
		try
		{
			Game.Start("title");
			TitleMenuController.self.OpenTutorials();
			saveAndLoad.self.startTutorial(1);
			FramesWhileLoading();
			Assert.True(tutorial.doingTutorial);
			// Essentials starts at step 200.
			Assert.Equal(200, tutorial.node);
			Assert.Equal(4, meeple.meeps.Count);
			Assert.True(tutorial.self.menu.activeSelf);
			Assert.StartsWith("Well well", tutorial.self.menutext.text);
			tutorial.self.close();
			// Two messages are closed to reach step 202.
			tutorial.self.close();
			Assert.Equal(202, tutorial.node);
			Assert.True(tutorial.self.tipMenu.activeSelf);
			// Holding W for 130 frames moves the camera, which completes step 202.
			EngineHost.SetKey(KeyCode.W, true);
			Game.Frames(130);
			EngineHost.SetKey(KeyCode.W, false);
			Assert.Equal(203, tutorial.node);
		}
		finally { tutorial.doingTutorial = false; tutorial.node = 0; }
	}

	[Fact]
	public void TutorialStepsMoveOnlyFromTheCurrentStepAndWhenEnoughIsDone()
	{
		try
		{
			Game.Start("title");
			saveAndLoad.self.startTutorial(4);
			FramesWhileLoading();
			Assert.Equal(500, tutorial.node);
			// This is ignored: step 501 is not the current one.
			tutorial.triggerNode(501, 510);
			tutorial.editStuff(1, 501, 510, 1);
			Assert.Equal(500, tutorial.node);
			// Two of the three needed are now done, so the step stays.
			tutorial.editStuff(2, 500, 502, 3);
			Assert.Equal(500, tutorial.node);
			// Triggering with a requirement of 3 does not move the step while only 2 are done.
			tutorial.triggerNode(500, 502, 3);
			Assert.Equal(500, tutorial.node);
			// The third one completes the requirement and moves the step to 502.
			tutorial.editStuff(1, 500, 502, 3);
			Assert.Equal(502, tutorial.node);
			// Outside a tutorial, steps never move.
			tutorial.doingTutorial = false;
			tutorial.triggerNode(502, 503);
			Assert.Equal(502, tutorial.node);
		}
		finally { tutorial.doingTutorial = false; tutorial.node = 0; }
	}

	// Essentials, step 230: a chair put by the dining table is walked onto and eaten at (the meeple sits on it)
	[Fact]
	public void TutorialChairByTheTableIsSatOnToEat()
	{
		try
		{
			Game.Start("title");
			saveAndLoad.self.startTutorial(1);
			FramesWhileLoading();
			// The chair goes at 34,36, beside the table.
			playerBuilder.self.CommissionItemChange(34, 36, 15, 15, 2); // the table is at 35,36
			meeple m = meeple.meeps[0];
			m.hunger = 25;
			m.carriedFoodItem = 29; // a meal from the dispenser, none to eat standing up
			Game.Frames(1200);
			Assert.True(m.hunger > 40, "ate: " + m.hunger + " at " + m.p.x + "," + m.p.y);
		}
		finally { tutorial.doingTutorial = false; tutorial.node = 0; }
	}

	// Defence, step 613: the only refiner drops her job on the ordered Advanced Electronics (off to eat: the job is
	// suspended as unreachable, its materials already taken); the order is still made and the step moves on
	[Fact]
	public void TutorialOrderIsMadeWhenItsOnlyRefinerDropsAJob()
	{
		try
		{
			Game.Start("title");
			saveAndLoad.self.startTutorial(5);
			FramesWhileLoading();
			tutorial.self.triggerNode(613); // as the console's tutnode
			// The step's count starts from zero.
			tutorial.stuff = 0;
			inventory.self.selectResource(23);
			inventory.self.orderInput.text = "10";
			inventory.self.orderAmount();
			builderUI.self.setSpeed(3);
			meeple refiner = meeple.meeps.Find(m => m.role == 3);
			// The test waits until the refiner has taken a role-3 job, so there is a job for her
			// to drop.
			for (int i = 0; i < 3000 && (refiner.currentJob == null || refiner.currentJob.role != 3); i++) EngineHost.Frame();
			refiner.dropTask("Need to eat");
			for (int i = 0; i < 6000 && tutorial.node == 613; i++) EngineHost.Frame();
			Assert.Equal(614, tutorial.node);
		}
		finally { tutorial.doingTutorial = false; tutorial.node = 0; }
	}

	/// <summary>
	/// The key is held down for one frame and released for one frame.
	/// </summary>
	static void Key(KeyCode k) { EngineHost.SetKey(k, true); Game.Frames(1); EngineHost.SetKey(k, false); Game.Frames(1); }

	// Essentials: the meeple and build menus by their keys, a role, the suit rack's slot, then the cell the step points at
	[Fact]
	public void TutorialMenuStepsMoveOnWithTheKeysAndPlaceWhereShown()
	{
		try
		{
			Game.Start("title");
			saveAndLoad.self.startTutorial(1);
			FramesWhileLoading();
			EngineHost.mousePosition = new Vector3(Screen.width / 2, Screen.height / 2); // at rest on the view, where the step centres its cell
			tutorial.self.triggerNode(210); // as the console's tutnode: the steps before are the camera's
			tutorial.self.close();
			// The tutorial message set the "over the UI" flag. Clearing it lets the keys and
			// clicks below reach the game.
			builderUI.self.hoverOffUI();
			Assert.Equal(211, tutorial.node);
			Key(KeyCode.M);
			Assert.Equal(212, tutorial.node);
			builderUI.self.selectMeepleFromList(0);
			builderUI.self.toggleRolesMenu();
			// Opening the roles menu moves the tutorial through two steps, from 212 to 214.
			Assert.Equal(214, tutorial.node);
			builderUI.self.changeRole(2);
			tutorial.self.close();
			Key(KeyCode.B);
			Assert.Equal(217, tutorial.node);
			builderUI.self.cat3parent.GetChild(8).GetComponent<UnityEngine.UI.Button>().onClick.Invoke(); // the suit rack
			Assert.Equal(218, tutorial.node);
			builderUI.self.hoverOffUI();
			Game.Frames(30);
			Key(KeyCode.Mouse0);
			Assert.Equal(219, tutorial.node);
			// The click placed a suit-rack job (newCell 7) among the role-2 jobs at 34,31,15.
			Assert.Contains(meeple.jobs[2].Values.SelectMany(l => l), j => j.pos.Equals(new cord(34, 31, 15)) && j.newCell == 7);
		}
		finally { tutorial.doingTutorial = false; tutorial.node = 0; }
	}

	// Management: no ambient meteor shower holes the tutorial's deck (a tutorial sends its own meteors); with seed 1 the
	// generated system gave the station's body meteors and the first shower, at 220 s, broke 31,35 and 35,37
	[Fact]
	public void TutorialDeckIsNotHoledByAmbientMeteors()
	{
		try
		{
			// The seed is set before the start, so the same system is generated each run.
			Random.InitState(1);
			Game.Start("title");
			saveAndLoad.self.startTutorial(4);
			FramesWhileLoading();
			// This snapshot of the laid deck is compared after play.
			int[,,] deck = (int[,,])playerBuilder.cellID.Clone();
			builderUI.self.setSpeed(3);
			Game.Frames(5400);
			// Every cell built at the start must still be built.
			for (int z = 0; z < 32; z++) for (int x = 16; x < 48; x++) for (int y = 16; y < 48; y++)
				Assert.True(deck[z, x, y] == 0 || playerBuilder.cellID[z, x, y] != 0, "lost " + x + "," + y + "," + z);
		}
		finally { tutorial.doingTutorial = false; tutorial.node = 0; builderUI.self.setSpeed(1); }
	}

	// a mod in the mods folder and one installed by mod.io: channel, furniture, construction list and job; then the clocks run
	[Fact]
	public void GameSceneLoadsModsFromBothModFoldersThenStartsItsClocks()
	{
		string data = Game.Start("title");
		void Write(string path, string text) { Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(data, path))); File.WriteAllText(Path.Combine(data, path), text); }
		// The first mod sits in the plain mods folder; the other two files sit in a mod.io mod's
		// folder.
		Write("mods/coolant/channels/channelData.txt", "/* a new utility */ {CHANNEL: 7, Coolant, Litres}");
		Write("mods/coolant/constructionList.txt", "[CATEGORY=4,Mods]{(200,1,-1)(9,x)}");
		Write("modio/mods/42/lamp/furniture/furnitureStats.txt", "[200,Lamp,3]{WALKABLE}{RECIPE:0,2}");
		Write("modio/mods/42/lamp/jobs/job_0.txt", "{INPUT: 7}CORD:1,2,3;ROLE:2;LENGTH:5;CREDITS:9;INDOORS{}");
		titleUI.self.startGame(0);
		FramesWhileLoading();
		Assert.Equal("Coolant", playerBuilder.channelName[7]);
		Assert.Equal("Litres", playerBuilder.channelUnitName[7]);
		Assert.Equal("Lamp", builderUI.itemNames[200]);
		Assert.Contains(200, builderUI.walkableFurniture);
		Assert.Equal(new Vector2Int(1, 2), Assert.Single(builderUI.itemRecipes[200]));
		Assert.Equal(200, builderUI.category4[builderUI.category4.Count - 1]);
		Assert.Equal("Mods", builderUI.cat4name);
		Assert.Equal(7, Assert.Single(playerBuilder.modJobInput));
		job modJob = Assert.Single(playerBuilder.modJob);
		// CORD:1,2,3 gives pos.y 2, and LENGTH:5 becomes the job's progress.
		Assert.True(modJob.role == 2 && modJob.progress == 5 && modJob.credits == 9 && modJob.indoors && modJob.pos.y == 2);
		int events = playerBuilder.self.eventClock;
		Game.Frames(130);
		// A rising eventClock shows the game's clocks are running.
		Assert.True(playerBuilder.self.eventClock > events);
	}
}
