using System.Linq;
using UnityEngine;
using Xunit;

public class MeepleTests
{
	// A new sandbox game with the default blueprint built, then launched with its starting crew.
	static void NewStation(System.Action setup = null)
	{
		Game.Start("title", 5);
		Random.InitState(7); // the same default blueprint and crew each run
		titleUI.self.startGame(0);
		Game.Frames(120);
		for (int i = 0; i < 600 && playerBuilder.self.loading; i++) Game.Frames(1);
		// setup runs once the setup screen has loaded and before the default blueprint is laid, so
		// it can shape the starting crew before launch.
		setup?.Invoke();
		blueprints.self.loadDefaultBlueprint();
		Game.Frames(2);
		for (int i = 0; i < 600 && playerBuilder.self.loading; i++) Game.Frames(1);
		playerBuilder.self.startGame();
		for (int i = 0; i < 600 && (playerBuilder.self.loading || meeple.meeps.Count == 0); i++) Game.Frames(1);
	}

	/// <summary>
	/// This is a failure message: the speed, and the text of any open event that may have held up
	/// play.
	/// </summary>
	static string State() => "speed " + Time.timeScale + (EventSystemHandler.IsInEvent() ? ", event: " + EventSystemHandler.self.dialogueText.text : "");

	[Fact]
	public void HungryTiredAndDirtyMeeplesEatSleepAndUseTheBathroom()
	{
		NewStation();
		meeple hungry = meeple.meeps[0], tired = meeple.meeps[1], dirty = meeple.meeps[2];
		hungry.hunger = 25;
		hungry.carriedFood = 10; // meals taken from a dispenser
		hungry.carriedFoodItem = 29;
		tired.tiredness = 10;
		// Hygiene counts the other way from the other needs: 98 is dirty, and washing lowers it.
		dirty.hygiene = 98;
		Game.Frames(1200);
		Assert.True(hungry.hunger > 40, "ate: " + hungry.hunger);
		Assert.True(tired.tiredness > 30, "slept: " + tired.tiredness);
		Assert.True(dirty.hygiene < 60, "washed: " + dirty.hygiene);
		Assert.True(meeple.meeps[3].hunger < 100, State());
	}

	// Game time at speed 3 until done: the console refills the rooms' oxygen each minute and an event is closed as it opens
	static void Play(int frames, System.Func<bool> done)
	{
		builderUI.self.setSpeed(3);
		for (int i = 1; i <= frames && !done(); i++)
		{
			Game.Frames(1);
			if (i % 1200 == 0) runTimeLog.self.sendCommand("oxygen");
			if (EventSystemHandler.IsInEvent())
			{
				// -1 closes the event. The speed is set to 3 again so play goes on at speed 3
				// after it.
				EventSystemHandler.self.EventButtonFunction(-1, null);
				builderUI.self.setSpeed(3);
			}
		}
	}

	// No food in the station: hunger stops at 0 while the need clock counts 100 starving ticks (of 6 s) to death
	[Fact]
	public void StarvingMeepleDiesByTheNeedClock()
	{
		NewStation();
		planetHandler.systemLocations[3].bodies[0].meteors = false; // no ambient shower holes the room it starves in (its air lost, it suffocates first)
		foreach (int food in inventory.edibleResources) runTimeLog.self.sendCommand("res " + food + " " + -inventory.inv[food]); // no food in the station
		meeple m = meeple.meeps[0];
		m.hunger = 1; // as a saved game restores it
		// The 13000 frames only bound the wait. The test stops as soon as the meeple is dead.
		Play(13000, () => m.dead);
		Assert.True(m.dead, State());
		// Hunger is held at 0 and never goes below it.
		Assert.Equal(0, m.hunger);
		Assert.Contains(m.meepLog, l => l.Contains("Starved to death"));
		// A dead meeple is taken out of meeple.meeps.
		Assert.DoesNotContain(m, meeple.meeps);
	}

	// Four crew, one toilet: whoever comes to it while it is in use waits for it instead of being stuck "USING BATHROOM"
	[Fact]
	public void CrewShareOneToilet()
	{
		NewStation();
		// The test needs exactly one toilet, so that the crew must queue for it.
		Assert.Single(playerBuilder.bathrooms);
		foreach (meeple o in meeple.meeps) o.hygiene = 60; // the need clock's value five minutes into a new game
		Play(3600, () => meeple.meeps.All(o => o.hygiene < 50));
		Assert.All(meeple.meeps, o => Assert.True(o.hygiene < 50, o.meepName + ": " + o.currentAction));
	}

	// A friendly chat adds 1 to a relation (a quarrel takes 2 to 6): after one chat the crew panel shows an acquaintance, not a best buddy
	[Fact]
	public void CrewPanelLabelsRelationsOnTheScaleChatsAddUpTo()
	{
		NewStation();
		// A relation of exactly 1 means one friendly chat and no quarrel.
		Play(3600, () => meeple.meeps.Any(o => o.relations.Contains(1)));
		meeple m = meeple.meeps.First(o => o.relations.Contains(1));
		// The relations list, knownMeeple and the panel's lines share one order, so index k picks
		// the same acquaintance in all three.
		int k = m.relations.IndexOf(1);
		builderUI.self.selectMeepleFromList(m.meepID);
		string line = Game.Field<UnityEngine.UI.Text>(builderUI.self, "selectedMeepRelationships").text.Split('\n')[k];
		Assert.Equal(meeple.meeps.First(o => o.uniqueID == m.knownMeeple[k]).meepName + ": knows name", line);
	}

	// A cleaned-up stench cloud leaves its cell an empty list of hazmeep jobs (gas.clean): a meteor there still breaks the cell
	[Fact]
	public void MeteorBreaksTheCellOfACleanedStenchCloud()
	{
		NewStation();
		cord at = new cord(meeple.meeps[0].p);
		gas.spawn(at, "stench");
		gas.gasses.Last().clean();
		// meteorHit runs off-thread with a 10 s limit, so a hang fails the test instead of
		// blocking the run.
		Assert.True(System.Threading.Tasks.Task.Run(() => playerBuilder.self.meteorHit(at)).Wait(10000), "the game froze");
		// A cellID of 0 means the cell is broken.
		Assert.Equal(0, playerBuilder.cellID[at.z, at.x, at.y]);
	}

	[Fact]
	public void JanitorCleansUpPoopAndGainsExperience()
	{
		NewStation();
		meeple m = meeple.meeps[0];
		System.Func<System.Collections.Generic.List<job>> poops = () => meeple.getJobs(5).Where(j => j.newCell != 52).ToList(); // not the waste bin's emptying job
		// Crew spawn poop only until one cleaning job exists, so the assertion below sees exactly
		// one.
		foreach (meeple o in meeple.meeps) if (poops().Count == 0) o.spawnPoop(); // on a floor, not in a bed
		Assert.Single(poops());
		builderUI.self.selectMeepleFromList(0);
		// changeRole acts on the meeple selected just before.
		builderUI.self.changeRole(5);
		Assert.Equal(5, m.role);
		Game.Frames(1800);
		Assert.Empty(poops());
		Assert.True(m.jobExp[5] > 0 || m.jobLevels[5] > 0, State());
	}

	[Fact]
	public void DoctorTreatsAWound()
	{
		NewStation();
		builderUI.techs[15].progress = builderUI.techs[15].length; // Medicine: the crew starts as Citizens
		builderUI.self.selectMeepleFromList(0);
		builderUI.self.changeRole(10);
		meeple doctor = meeple.meeps[0], patient = meeple.meeps[1];
		doctor.medicalSupplies = 5;
		patient.newInjury(0, 1, 0, 2);
		// The wound makes exactly one role-10 (doctor) job.
		Assert.Single(meeple.getJobs(10));
		Game.Frames(1500);
		// The wound passes if it is healing, or if it has healed and been removed.
		Assert.True(patient.injuries[1][0].All(i => i.healing) || patient.injuries[1][0].Count == 0, State());
		// One treatment uses one of the five supplies.
		Assert.Equal(4, doctor.medicalSupplies);
	}

	[Fact]
	public void CrewMenuListsSelectsChangesRoleAndDismisses()
	{
		NewStation();
		int n = meeple.meeps.Count;
		builderUI.self.refreshListOfMeeple();
		Assert.Equal(n.ToString(), Game.Field<UnityEngine.UI.Text>(builderUI.self, "numberOfMeeple").text);
		builderUI.self.selectMeepleFromList(1);
		Assert.Equal(meeple.meeps[1].meepName, Game.Field<UnityEngine.UI.InputField>(builderUI.self, "selectedMeepName").text);
		builderUI.self.changeRole(7); // officers are appointed, not chosen
		Assert.NotEqual(7, meeple.meeps[1].role);
		builderUI.self.dismissMeep(1);
		// Dismissal needs frames before the list and the count reflect it.
		Game.Frames(2);
		Assert.Equal(n - 1, meeple.meeps.Count);
		Assert.Equal((n - 1).ToString(), Game.Field<UnityEngine.UI.Text>(builderUI.self, "numberOfMeeple").text);
	}

	// The crew list's house icon marks a meeple with no bed (tutorial 4: "Homeless Meeple have a house icon"); a bed assigned in quarters clears it
	[Fact]
	public void HouseIconMarksTheHomeless()
	{
		NewStation();
		builderUI.self.refreshListOfMeeple();
		meepleSlot slot = Game.Field<System.Collections.Generic.List<meepleSlot>>(builderUI.self, "meepleSlots")[0];
		Assert.True(slot.houseIcon.activeSelf);
		cord bed = cord.getSurroundingCords(meeple.meeps[0].p, 20, 0).First(c => builderUI.sleepableFurniture.Contains(playerBuilder.itemID[c.z, c.x, c.y]));
		playerBuilder.self.tryMouseDown(bed, 0, 0); // a click on the bed opens its quarters
		// With the quarters open, a click on the slot gives the bed to that meeple.
		slot.OnPointerClick(new UnityEngine.EventSystems.PointerEventData());
		Assert.False(slot.houseIcon.activeSelf);
	}

	[Fact]
	public void ExperienceRaisesLevelsAndRolesNeedTheirTechAndOfficer()
	{
		NewStation();
		meeple m = meeple.meeps[0];
		int lvl = m.jobLevels[2];
		// For example, at level 1 with workEthic 5: 200 * 5 / 10 + 1 = 101. The +1 puts the total
		// just past the level's threshold once scaled.
		m.addExp(2, (lvl + 1) * 100 * 5 / (5 + m.workEthic) + 1); // engineering: intelligence (workEthic) multiplies the experience
		Assert.Equal(lvl + 1, m.jobLevels[2]);
		builderUI.self.selectMeepleFromList(0);
		int before = m.role;
		builderUI.self.changeRole(6); // botanist: needs the Botany tech
		builderUI.self.changeRole(4); // scientist: needs an officer in post 2
		Assert.Equal(before, m.role);
		// Appointing meeple 1 to post 2 makes it an officer (role 7). That unlocks the scientist
		// role for meeple 0.
		builderUI.self.beginPositionChange(2);
		Game.Field<System.Collections.Generic.List<meepleSlot>>(builderUI.self, "meepleSlots")[1].OnPointerClick(new UnityEngine.EventSystems.PointerEventData());
		Assert.Equal(7, meeple.meeps[1].role);
		builderUI.self.selectMeepleFromList(0);
		builderUI.self.changeRole(4);
		Assert.Equal(4, m.role);
	}

	[Fact]
	public void ManyWoundsKnockAMeepleOutThenKillIt()
	{
		NewStation();
		meeple m = meeple.meeps[0];
		// This deals 6 + 5 * strengthTrait wounds, so a strengthTrait of 1 takes 11.
		for (int i = 0; i <= 5 + m.strengthTrait * 5; i++) m.newInjuryType(1, 0, 0); // bruises: no treatment, one wound each
		Assert.True(m.unconscious && !m.dead, State());
		// Five more wounds carry it from unconscious to dead.
		for (int i = 0; i < 5; i++) m.newInjuryType(1, 0, 0);
		Assert.True(m.dead, State());
	}

	[Fact]
	public void StartingCrewSetupSpendsPointsAndLaunchesWithThem()
	{
		string name = null;
		NewStation(() =>
		{
			builderUI.self.toggleMeepSetup();
			builderUI.self.addSelectedMeepTrait(8); // Genius: 5 of 18 points
			// Skill 1 raised to 4 costs 2 + 3 + 4 = 9 points. With Genius that makes 14 of 18, so
			// the fourth raise, costing 5, is refused.
			for (int i = 0; i < 4; i++) builderUI.self.increaseSelectedMeepSkill(2); // 2+3+4 points, then 5 is too many
			Assert.Equal(4, builderUI.self.firstMeepSkills[0, 2]);
			// The meeple is found by name after launch, not by index.
			name = builderUI.self.firstMeepNames[0];
		});
		meeple m = meeple.meeps.First(x => x.meepName == name);
		Assert.Contains(8, m.miscTraits);
		Assert.Equal(4, m.jobLevels[2]);
	}
}
