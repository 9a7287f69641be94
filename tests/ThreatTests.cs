using System.Linq;
using UnityEngine;
using Xunit;

// Events (EventSystemHandler), threats (mobs, bombers, meteors, shields) and notifications (tipHandler).
public class ThreatTests
{
	static EventSystemButton Choice(string title) =>
		EventSystemHandler.self.btnList.First(b => b.gameObject.activeSelf && b.title.text.StartsWith(title));

	/// <summary>
	/// Unlike Until in the station tests, this is bounded by frames (900), not wall-clock time.
	/// </summary>
	static void WhileLoading() { Game.Frames(2); for (int i = 0; i < 900 && playerBuilder.self.loading; i++) EngineHost.Frame(); }

	/// A sandbox game on the default blueprint, launched with its crew.
	internal static void Station()
	{
		Game.Start("title");
		titleUI.self.startGame(0);
		Game.Frames(120);
		WhileLoading(); // the new game's load sequence awaits real time: a blueprint asked for while it runs is not laid
		blueprints.self.loadDefaultBlueprint();
		WhileLoading();
		playerBuilder.self.startGame();
		WhileLoading();
	}

	[Fact]
	public void TributeEventPaysTheChosenCredits()
	{
		Game.NewGame(0);
		builderUI.credits = 9000;
		runTimeLog.self.sendCommand("tribute");
		Game.Frames(60);
		Assert.True(EventSystemHandler.IsInEvent());
		Assert.Contains("900", EventSystemHandler.self.dialogueText.text);
		Choice("Pay 900").btn.onClick.Invoke();
		Game.Frames(60);
		// 9000 - 900 = 8100.
		Assert.Equal(8100, builderUI.credits);
		Assert.False(EventSystemHandler.IsInEvent());
	}

	// one event at a time; refusing sets the flag; an unknown event opens nothing; with no officer the crew
	// list and the OfficerRequired event follow 10 s after an event closes
	[Fact]
	public void EventsOneAtATimeRefusalFlagAndOfficerCheck()
	{
		Game.NewGame(0);
		// An event name that does not exist opens nothing.
		EventSystemHandler.LoadEvent("NoSuchEvent");
		Game.Frames(60);
		Assert.False(EventSystemHandler.IsInEvent());
		runTimeLog.self.sendCommand("tribute");
		Game.Frames(60);
		EventSystemHandler.LoadEvent("SentientBlob");
		// A second event requested while one is open is ignored, so the tribute event stays
		// current.
		Assert.Equal("WeDemandTribute0", EventSystemHandler.self.currentEvent);
		Choice("Refuse").btn.onClick.Invoke();
		// Refusing sets game flag 0 to 2.
		Assert.Equal(2, dataController.data.gameFlags[0]);
		Assert.True(meeple.NeedOfficer());
		Game.Frames(660);
		Assert.Equal("OfficerRequired", EventSystemHandler.self.currentEvent);
		Assert.True(builderUI.self.meepMenuList.activeSelf);
	}

	[Fact]
	public void InvadersFlyInAndShieldsTakeBombsAndMeteors()
	{
		Station();
		cord airlock = playerBuilder.airlocks[0];
		builderUI.self.setSpeed(4);
		runTimeLog.self.sendCommand("spawninvade");
		Assert.Equal(3, mob.mobs.Count);
		// The summed distance to the airlock measures their approach. It must fall by more than
		// 10, because start positions are random.
		int far = mob.mobs.Sum(m => cord.distance(m.p, airlock));
		int near() => mob.mobs.Sum(m => cord.distance(m.p, airlock));
		for (int i = 0; i < 600 && near() >= far - 10; i++) EngineHost.Frame(); // where they start and fly is random
		Assert.True(near() < far - 10);
		foreach (mob m in mob.mobs.ToArray()) m.die(); // on board they would kill crew, and a death with no officer pauses the game
		playerBuilder.shieldPower = 110;
		runTimeLog.self.sendCommand("bombers 2");
		runTimeLog.self.sendCommand("meteors 1");
		Game.Frames(70 * 15); // the bombers' 60 s run at speed 4
		Assert.DoesNotContain(bomberHandler.self.bombers, b => b.active);
		Assert.Equal(0, playerBuilder.shieldPower);
		Assert.Equal(2, achievements.stats.shielded);
	}

	// the station's airlock: the outer piece (in playerBuilder.airlocks) stands outside the hull beside the inner one, turned toward it
	static cord Airlock(out cord outer)
	{
		outer = playerBuilder.airlocks[0];
		// The inner piece is the single neighbour of the outer one holding item 2.
		cord inner = cord.adjacentsInArray(outer, false).Single(c => playerBuilder.itemID[c.z, c.x, c.y] == 2);
		Assert.Equal(3, playerBuilder.itemID[outer.z, outer.x, outer.y]);
		Assert.Equal(cord.direction(outer, inner), playerBuilder.itemRotation[outer.z, outer.x, outer.y]);
		builderUI.self.setSpeed(4);
		return inner;
	}

	// an engineer sent to build a scaffold two cells out takes a suit, leaves by the inner piece onto the outer one, builds it from
	// outside and flies back onto the outer piece to come in; the inner piece stands in a room of its own behind a bulkhead, so what
	// the airlock vents is that room and the main room keeps its air
	[Fact]
	public void AnEngineerBuildsOutsideAndComesBackThroughTheAirlock()
	{
		Station();
		// The site is two cells past the outer piece, away from the inner one. For example, inner
		// x = 10 and outer x = 11 give site x = 13.
		cord inner = Airlock(out cord outer), site = new cord(outer, 2 * (outer.x - inner.x), 2 * (outer.y - inner.y), 0);
		int main = Enumerable.Range(0, playerBuilder.rooms.Count).OrderBy(r => -playerBuilder.rooms[r].Count).First(), least = playerBuilder.roomOxygen[main];
		builderUI.self.selectMeepleFromList(0);
		builderUI.self.changeRole(2);
		meeple m = meeple.meeps[0];
		meeple.addJob(new job(site, 2, 5, 3, 0)); // the scaffold tile's job (as a click on the cell makes it)
		// cellID 3 at the site marks the scaffold as built.
		for (int i = 0; i < 3000 && playerBuilder.cellID[site.z, site.x, site.y] != 3; i++) { EngineHost.Frame(); least = Mathf.Min(least, playerBuilder.roomOxygen[main]); }
		Assert.True(m.suited && !m.indoors && playerBuilder.cellID[site.z, site.x, site.y] == 3);
		for (int i = 0; i < 3000 && !m.indoors; i++) { EngineHost.Frame(); least = Mathf.Min(least, playerBuilder.roomOxygen[main]); }
		Assert.True(m.indoors && playerBuilder.roomID[m.p.z, m.p.x, m.p.y] != 0);
		// A full room holds 100 per cell, so this requires the air never to fall below 90 % of
		// full.
		Assert.True(least > playerBuilder.rooms[main].Count * 90, "the main room's air fell to " + least);
	}

	// invaders fly onto the outer piece, come in through the inner one, and a guard fights them
	[Fact]
	public void InvadersBoardByTheOuterAirlockAndAGuardFightsThem()
	{
		Station();
		cord inner = Airlock(out cord outer);
		builderUI.techs[16].progress = builderUI.techs[16].length; // Combat Training: the crew starts as Citizens
		for (int i = 1; i < 4; i++) { builderUI.self.selectMeepleFromList(i); builderUI.self.changeRole(9); } // three guards
		runTimeLog.self.sendCommand("spawninvade");
		for (int i = 0; i < 3000 && !mob.mobs.Any(m => m.indoors && cord.same(m.p, inner)); i++) EngineHost.Frame();
		Assert.Contains(mob.mobs, m => m.indoors && cord.same(m.p, inner));
		// Invaders start at health 4, so a lower health or fewer than 3 left shows the guards
		// fought them.
		for (int i = 0; i < 3000 && mob.mobs.Count == 3 && mob.mobs.All(m => m.health == 4); i++) { if (Time.timeScale == 0) builderUI.self.setSpeed(4); EngineHost.Frame(); } // a crew member killed with no officer pauses the game: play on
		Assert.True(mob.mobs.Count < 3 || mob.mobs.Any(m => m.health < 4));
	}

	// raiders step off their ship at the default station's dock, indoors, where a guard fights them
	[Fact]
	public void AGuardFightsRaidersBoardingAtTheStationsDock()
	{
		cord dock = SpaceTests.StationDock();
		builderUI.techs[16].progress = builderUI.techs[16].length; // Combat Training
		builderUI.self.selectMeepleFromList(0);
		builderUI.self.changeRole(9);
		meeple guard = meeple.meeps[0];
		trader.self.SetupNewtrader(dock, 2, 0);
		var raiders = new System.Collections.Generic.List<mob>();
		// mob.mobs may drop raiders once they die, so every one ever seen is kept here and a dead
		// raider still counts as fought.
		for (int i = 0; i < 6000 && !raiders.Any(m => m.dead || m.health < mob.mobHealth[m.mobID]); i++)
		{
			// Set on every frame, since a pause sets timeScale to 0.
			Time.timeScale = 3; // a crew member killed with no officer pauses the game: play on
			EngineHost.Frame();
			raiders.AddRange(mob.mobs.Where(m => !raiders.Contains(m)));
		}
		Assert.Equal(9, guard.role);
		Assert.Contains(raiders, m => m.dead || m.health < mob.mobHealth[m.mobID]);
	}

	// a transformer holds what it makes (100): on a powered network it charges the shield generator beside it, whose shield takes a bomb,
	// and a large turret beside it shoots a bomber down
	[Fact]
	public void ATransformerOnPowerChargesTheShieldAndATurret()
	{
		Station();
		playerBuilder.self.CommissionItemChange(20, 20, 16, 20, 0); // a power cell
		playerBuilder.self.CommissionItemChange(21, 20, 16, 28, 0);
		playerBuilder.self.CommissionItemChange(22, 20, 16, 30, 0);
		// Coordinates are x, y, z in CommissionItemChange but z, x, y in the channel arrays. The
		// transformer and the shield generator must share one network on layer 2.
		int advanced = playerBuilder.channelID[16, 21, 20, 2];
		Assert.Equal(advanced, playerBuilder.channelID[16, 22, 20, 2]);
		Assert.Equal(100, playerBuilder.channelMax[2][advanced]);
		runTimeLog.self.sendCommand("fill");
		playerBuilder.shieldPower = 0;
		int shielded = achievements.stats.shielded;
		builderUI.self.setSpeed(4);
		for (int i = 0; i < 3000 && playerBuilder.shieldPower < 40; i++) EngineHost.Frame();
		Assert.True(playerBuilder.shieldPower >= 40);
		runTimeLog.self.sendCommand("bombers 1");
		for (int i = 0; i < 3000 && bomberHandler.self.bombers.Any(b => b.active); i++) EngineHost.Frame();
		Assert.Equal(shielded + 1, achievements.stats.shielded);
		playerBuilder.self.CommissionItemChange(21, 21, 16, 41, 0);
		// The turret joins the same layer-2 network, which is where it draws power.
		Assert.Equal(advanced, playerBuilder.channelID[16, 21, 21, 2]);
		runTimeLog.self.sendCommand("bombers 1");
		for (int i = 0; i < 3000 && bomberHandler.self.bombers.Any(b => b.active); i++) EngineHost.Frame();
		Assert.True(bomberHandler.self.bombers.Last().health <= 0); // shot down, no bomb dropped
		// The shield count is unchanged: the bomber was shot down before it could drop a bomb.
		Assert.Equal(shielded + 1, achievements.stats.shielded);
	}

	// a powered large turret shoots a bomber down (3 hits, 10 power each) before it can drop its bomb
	[Fact]
	public void APoweredTurretShootsABomberDown()
	{
		Station();
		playerBuilder.self.CommissionItemChange(2, 2, 16, 41, 0);
		// Three hits at 10 each take 40 down to 10.
		playerBuilder.channelAmount[2][playerBuilder.channelID[16, 2, 2, 2]] = 40;
		playerBuilder.shieldPower = 0;
		runTimeLog.self.sendCommand("bombers 1");
		Game.Frames(5 * 60);
		Assert.False(bomberHandler.self.bombers[0].active);
		Assert.Equal(10, playerBuilder.channelAmount[2][playerBuilder.channelID[16, 2, 2, 2]]);
		Assert.False(builderUI.self.bomberText.activeSelf);
	}

	// the wiki reminder comes 30 s in; an alert shows once while it stands and goes when clicked; a new campaign
	// goal replaces the old one and stays when clicked; nothing shows during a tutorial
	[Fact]
	public void NotificationsShowOnceAndCampaignGoalsStay()
	{
		Game.NewGame(0);
		builderUI.self.setSpeed(4);
		Game.Frames(32 * 15);
		Assert.Contains(tipHandler.tips, t => t.id == 36);
		tipHandler.addAlert("Injury", "Bob has been injured.");
		tipHandler.addAlert("Injury", "Ann has been injured.");
		// A second alert with the same title while one stands does not add another.
		tip alert = Assert.Single(tipHandler.tips, t => t.title == "Injury");
		Assert.Equal("<color=red>Injury</color>", alert.header.text);
		alert.OnPointerClick(null);
		Assert.DoesNotContain(tipHandler.tips, t => t.title == "Injury");
		tipHandler.addCampaignTip("Goal", "Grow your station.");
		tipHandler.addCampaignTip("Goal", "Build a hyperdrive.");
		// The second campaign tip replaces the first, keeping the latest text.
		tip goal = Assert.Single(tipHandler.tips, t => t.campaign);
		goal.OnPointerClick(null);
		Assert.Contains(goal, tipHandler.tips);
		Assert.Equal("Build a hyperdrive.", goal.txt);
		// The tutorial flag is raised only around the warning, and cleared before the check.
		tutorial.doingTutorial = true;
		tipHandler.addWarning("Storage Full", "Build more storage.");
		tutorial.doingTutorial = false;
		Assert.DoesNotContain(tipHandler.tips, t => t.title == "Storage Full");
	}
}
