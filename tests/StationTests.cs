using System.Linq;
using UnityEngine;
using Xunit;

// Research, rooms/oxygen/utilities/production, gas clouds. A new game with the default blueprint laid out.
public class StationTests
{
	static void Launch()
	{
		Game.Start("title", 5);
		UnityEngine.Random.InitState(1);
		titleUI.self.startGame(0);
		Game.Frames(120);
		Until(() => !playerBuilder.self.loading); // the load sequence awaits real time
		blueprints.self.loadDefaultBlueprint(); // the setup screen's default blueprint
		Game.Frames(5);
		Until(() => !playerBuilder.self.loading);
		playerBuilder.self.startGame();
		Game.Frames(5);
		Until(() => !playerBuilder.self.loading && meeple.meeps.Count > 0);
		Assert.True(playerBuilder.rooms.Count > 1);
	}

	static void Until(System.Func<bool> done)
	{
		// This polls by wall-clock time, up to 30000 ms. It does not fail on timeout, so the
		// assertion that follows reports a stuck load.
		for (var t = System.Diagnostics.Stopwatch.StartNew(); !done() && t.ElapsedMilliseconds < 30000;) EngineHost.Frame();
	}

	// a free floor cell of the big room, where no meeple stands (roomy: with free cells all round)
	static cord FreeCell(bool roomy = true)
	{
		int big = Enumerable.Range(0, playerBuilder.rooms.Count).OrderBy(r => -playerBuilder.rooms[r].Count).First();
		// With roomy, every cell within radius 1 must be empty floor of the same room, so an item
		// placed here blocks no neighbour. Without it, only the cell itself is checked. First
		// throws if no cell qualifies.
		return playerBuilder.rooms[big].Select(c => new cord(c)).First(c => cord.getSurroundingCords(c, roomy ? 1 : 0, 0).All(a => playerBuilder.itemID[a.z, a.x, a.y] == 0 && playerBuilder.roomID[a.z, a.x, a.y] == big)
			&& !meeple.meeps.Any(m => cord.same(m.p, c)));
	}

	// a lab in the big room, an officer in post 2 (management) and a scientist (meeple 1); the research menu open
	static meeple LabAndScientist()
	{
		Launch();
		cord lab = FreeCell();
		playerBuilder.self.CommissionItemChange(lab.x, lab.y, lab.z, 26, 0);
		builderUI.self.selectMeepleFromList(1);
		builderUI.self.changeRole(4);
		Assert.NotEqual(4, meeple.meeps[1].role); // no superior officer yet
		// Meeple 0 takes post 2. Only after that does the same role change for meeple 1 succeed.
		builderUI.self.beginPositionChange(2);
		builderUI.self.changePosition(0);
		builderUI.self.selectMeepleFromList(1);
		builderUI.self.changeRole(4);
		builderUI.self.toggleResearchMenu();
		builderUI.self.setSpeed(3);
		return meeple.meeps[1];
	}

	/// <summary>
	/// The private list is read by reflection and indexed by tech id. The click passes no pointer
	/// data.
	/// </summary>
	static void Choose(int tech) => Game.Field<System.Collections.Generic.List<researchButton>>(builderUI.self, "researchButtonsByTech")[tech].OnPointerClick(null);

	[Fact]
	public void ScientistsResearchTheChosenTech()
	{
		Assert.Equal(4, LabAndScientist().role);
		Choose(19);
		Assert.Equal(19, builderUI.researchAssigned);
		Game.Frames(600);
		Assert.True(builderUI.techs[19].progress > 0);
		// The menu text shows progress exactly as a count out of 100.
		Assert.Contains("Rock Crushing " + builderUI.techs[19].progress + " / 100", builderUI.self.techsText.text);
	}

	[Fact]
	public void FinishedResearchUnlocksItsSequelsAndAsksForANewOne()
	{
		LabAndScientist();
		Assert.DoesNotContain(20, builderUI.self.GetAvailableTechs()); // Smelting follows Rock Crushing
		UnityEngine.UI.Button crusher = builderUI.self.cat4parent.GetChild(2).GetComponent<UnityEngine.UI.Button>(); // Rock Crusher needs Rock Crushing
		crusher.onClick.Invoke();
		// Before Rock Crushing is researched, the button does not start placing item 64.
		Assert.NotEqual(64, playerBuilder.self.placingNumber);
		builderUI.self.selectMeepleFromList(2);
		builderUI.self.changeRole(8); // hazmeep needs Waste Processing
		Assert.NotEqual(8, meeple.meeps[2].role);
		Choose(19);
		builderUI.self.toggleResearchMenu(); // closed: each step of research does not prompt yet
		builderUI.techs[19].progress = 96;
		// Progress starts at 96 of 100, so one step of research finishes it. The loop stops at the
		// first step so the prompt can be checked before completion.
		for (int i = 0; i < 1200 && builderUI.techs[19].progress == 96; i++) EngineHost.Frame();
		Assert.False(builderUI.self.researchNotify.activeSelf);
		// Completion clears the assignment to -1, which this loop waits for.
		for (int i = 0; i < 1200 && builderUI.researchAssigned != -1; i++) EngineHost.Frame();
		Assert.True(builderUI.isResearchComplete(19));
		Assert.True(builderUI.self.researchNotify.activeSelf);
		Assert.Contains(20, builderUI.self.GetAvailableTechs());
		crusher.onClick.Invoke();
		Assert.Equal(64, playerBuilder.self.placingNumber);
	}

	// the station's refinery, on the power cell's network, and a refiner (meeple 2)
	static void Refinery()
	{
		cord refinery = builderUI.refineries.Single();
		Assert.Equal(1, playerBuilder.channelID[refinery.z, refinery.x, refinery.y, 1]);
		builderUI.self.selectMeepleFromList(2);
		builderUI.self.changeRole(3);
		builderUI.self.setSpeed(3);
	}

	static void Order(int res, string amount, System.Action mode)
	{
		if (!inventory.self.inventoryMenu.activeSelf) inventory.self.toggleInventoryMenu();
		inventory.self.selectResource(res);
		inventory.self.orderInput.text = amount;
		mode();
	}

	[Fact]
	public void RoomsHoldOxygenAndARefinerMakesWhatIsOrdered()
	{
		Launch();
		// Room 0 is skipped. Every other room holds 100 oxygen per cell; for example, a 30-cell
		// room holds 3000.
		Assert.All(Enumerable.Range(1, playerBuilder.rooms.Count - 1), r => Assert.Equal(playerBuilder.rooms[r].Count * 100, playerBuilder.roomOxygen[r]));
		Assert.Equal(100, playerBuilder.channelAmount[1][1]); // the power cell's network starts full
		Refinery();
		int space = inventory.maxStorage;
		cord crate = FreeCell(); // in the open: a crate in a corridor can shut a meeple in
		playerBuilder.self.CommissionItemChange(crate.x, crate.y, crate.z, 8, 0);
		Assert.Equal(space + 250, inventory.maxStorage);
		inventory.editItem(10, 4);
		Order(22, "2", inventory.self.orderAmount);
		// Refilled every frame so that only the Copper limits production.
		for (int i = 0; i < 3000 && inventory.inv[22] < 12; i++) { EngineHost.Frame(); runTimeLog.self.sendCommand("fill"); }
		// The assertions expect a starting stock of 10, plus the 2 ordered, giving 12.
		Assert.Equal(12, inventory.inv[22]);
		Assert.Equal(0, inventory.inv[10]); // 2 Copper each
		Assert.Equal(0, inventory.manufacturingRequest[22]);
		Game.Frames(300);
		// 300 more frames with no change show the order makes no more than asked.
		Assert.Equal(12, inventory.inv[22]); // the order is done
	}

	[Fact]
	public void OrdersWaitForMaterialsAndAMinimumStopsWhenStocked()
	{
		Launch();
		Refinery();
		cord crate = FreeCell(); // in the open: a crate in a corridor can shut a meeple in
		playerBuilder.self.CommissionItemChange(crate.x, crate.y, crate.z, 8, 0);
		// With a minimum of 13 and 10 in stock, 3 more are needed. Copper arrives for 2 at a time
		// (4 Copper at 2 each), so the third waits.
		Order(22, "13", inventory.self.orderMinimum); // keep 13 Electronics: 3 more, with no Copper yet
		Game.Frames(120);
		Assert.Empty(meeple.getJobs(3));
		inventory.editItem(10, 4); // Copper for two
		for (int i = 0; i < 3000 && inventory.inv[22] < 12; i++) { EngineHost.Frame(); runTimeLog.self.sendCommand("fill"); }
		Assert.Equal(12, inventory.inv[22]);
		Assert.Empty(meeple.getJobs(3)); // the third waits for Copper
		inventory.editItem(10, 4);
		for (int i = 0; i < 3000 && inventory.inv[22] < 13; i++) { EngineHost.Frame(); runTimeLog.self.sendCommand("fill"); }
		Game.Frames(300);
		Assert.Equal(13, inventory.inv[22]);
		// 4 + 4 Copper in, 3 made at 2 each: 8 - 6 = 2 left. Any extra Electronics made would have
		// used it.
		Assert.Equal(2, inventory.inv[10]); // stocked: no more made
	}

	// Life support takes water and fills the oxygen line it holds; a vent on that line breathes it into its room. With the water tank gone
	// the water line holds nothing and life support stops filling the line.
	[Fact]
	public void LifeSupportFillsTheOxygenLineFromWaterAndAVentBreathesItIntoItsRoom()
	{
		Launch();
		cord support = playerBuilder.producingItems.First(c => playerBuilder.itemID[c.z, c.x, c.y] == 13);
		cord vent = playerBuilder.producingItems.First(c => playerBuilder.itemID[c.z, c.x, c.y] == 99);
		cord tank = playerBuilder.rooms.SelectMany(r => r).Select(c => new cord(c)).First(c => playerBuilder.itemID[c.z, c.x, c.y] == 47);
		int air = playerBuilder.channelID[support.z, support.x, support.y, 6], water = playerBuilder.channelID[support.z, support.x, support.y, 4];
		int room = playerBuilder.roomID[vent.z, vent.x, vent.y];
		Assert.Equal(air, playerBuilder.channelID[vent.z, vent.x, vent.y, 6]);
		// With no ice the water line is not topped up, so its fall is life support's use.
		inventory.editItem(0, -inventory.inv[0]); // no ice: the ice processor makes no more water
		int litres = playerBuilder.channelAmount[4][water];
		// Both are zeroed so that any rise can only come from this run of life support and the
		// vent.
		playerBuilder.channelAmount[6][air] = 0;
		playerBuilder.roomOxygen[room] = 0;
		Game.Frames(60);
		Assert.True(playerBuilder.channelAmount[4][water] < litres);
		Assert.True(playerBuilder.channelAmount[6][air] > 0);
		Assert.True(playerBuilder.roomOxygen[room] > 0);
		playerBuilder.self.CommissionItemChange(tank.x, tank.y, tank.z, 0, 0); // the water tank taken away
		playerBuilder.channelAmount[6][air] = 0;
		Game.Frames(60);
		// Without the tank, the oxygen line stays at the 0 it was set to.
		Assert.Equal(0, playerBuilder.channelAmount[6][air]);
	}

	[Fact]
	public void PowerCellsAddToTheCapacityOfTheNetworkTheyJoin()
	{
		Launch();
		// FreeCell gives the same cell while the station is unchanged, so the three calls agree.
		int room = playerBuilder.roomID[FreeCell().z, FreeCell().x, FreeCell().y];
		System.Func<cord, bool> wired = c => cord.adjacentsInArray(c, false).Any(a => playerBuilder.channelID[a.z, a.x, a.y, 1] == 1);
		cord near = playerBuilder.rooms[room].Select(c => new cord(c)).First(c => playerBuilder.itemID[c.z, c.x, c.y] == 0 && wired(c));
		// The far cell touches neither the power network nor the near cell, so the second cell
		// placed there forms a network of its own. Last picks it from the other end of the room.
		cord far = playerBuilder.rooms[room].Select(c => new cord(c)).Last(c => playerBuilder.itemID[c.z, c.x, c.y] == 0 && !wired(c) && !cord.adjacentsInArray(c, false).Any(a => cord.same(a, near)));
		cord first = playerBuilder.rooms.SelectMany(r => r).Select(c => new cord(c)).First(c => playerBuilder.itemID[c.z, c.x, c.y] == 20);
		playerBuilder.self.CommissionItemChange(near.x, near.y, near.z, 20, 0);
		// The existing cell's 100 plus the new cell's 100 gives 200 on network 1.
		Assert.Equal(200, playerBuilder.channelMax[1][1]);
		playerBuilder.self.CommissionItemChange(far.x, far.y, far.z, 20, 0);
		int own = playerBuilder.channelID[far.z, far.x, far.y, 1];
		Assert.NotEqual(1, own);
		Assert.Equal(100, playerBuilder.channelMax[1][own]);
		Assert.Equal(0, playerBuilder.channelAmount[1][own]); // a new cell starts empty
		playerBuilder.channelAmount[1][1] = 150;
		playerBuilder.self.CommissionItemChange(near.x, near.y, near.z, 0, 0); // taken away again
		Assert.Equal(0, playerBuilder.channelID[near.z, near.x, near.y, 1]);
		Assert.Equal(100, playerBuilder.channelMax[1][playerBuilder.channelID[first.z, first.x, first.y, 1]]);
		// Removing the near cell drops the network back to 100 capacity, and the stored 150 is
		// clamped to it: min(150, 100) = 100. The network id is looked up again rather than
		// reused.
		Assert.Equal(100, playerBuilder.channelAmount[1][playerBuilder.channelID[first.z, first.x, first.y, 1]]); // the stored power stays, up to what is left to hold it
	}

	[Fact]
	public void AHazmeepCleansAGasCloudAway()
	{
		Launch();
		// Setting progress to length marks the tech complete.
		builderUI.techs[0].progress = builderUI.techs[0].length; // Waste Processing
		for (int i = 0; i < meeple.meeps.Count; i++) { builderUI.self.selectMeepleFromList(i); builderUI.self.changeRole(8); } // gas kills no hazmeep (a crew member lost in it with no officer pauses the game)
		Assert.All(meeple.meeps, m => Assert.Equal(8, m.role));
		// Not roomy: only the cell itself has to be free.
		cord cloud = FreeCell(false); // nobody stands in the deadly cloud
		gas.spawn(cloud, "gas");
		Game.Frames(2);
		// Two frames are enough for the cloud to post exactly one hazmeep job.
		Assert.Single(meeple.getJobs(cloud, 8));
		builderUI.self.setSpeed(3);
		for (int i = 0; i < 3000 && gas.gasses.Any(g => g.type == 0); i++) EngineHost.Frame(); // the toilet's stench may come and go
		Assert.DoesNotContain(gas.gasses, g => g.type == 0);
		Assert.Empty(meeple.getJobs(cloud, 8));
	}

	// on the setup screen a waste pipe is laid at once on a floor cell (10 credits) and joins the toilet beside it; once launched,
	// a toilet whose waste network is full (nothing holds waste, or its bins are full) gives off stench when used
	[Fact]
	public void AWastePipeOnTheFloorJoinsTheToiletAndAFullToiletStinks()
	{
		// This repeats Launch only up to the setup screen, because the pipe must be laid before
		// startGame.
		Game.Start("title", 5);
		UnityEngine.Random.InitState(1);
		titleUI.self.startGame(0);
		Game.Frames(120);
		Until(() => !playerBuilder.self.loading);
		blueprints.self.loadDefaultBlueprint();
		Game.Frames(5);
		Until(() => !playerBuilder.self.loading);
		// The pipe goes one cell along x. A roomy FreeCell ensures that cell is empty floor of the
		// same room.
		cord toilet = FreeCell(), pipe = new cord(toilet, 1, 0, 0);
		playerBuilder.self.CommissionItemChange(toilet.x, toilet.y, toilet.z, 9, 0);
		int credits = builderUI.credits;
		playerBuilder.self.tryMouseDown(pipe, 6, 5);
		// Laying on the setup screen is charged at once: 10 credits.
		Assert.Equal(credits - 10, builderUI.credits);
		Assert.NotEqual(0, playerBuilder.channelID[pipe.z, pipe.x, pipe.y, 5]);
		Assert.Equal(playerBuilder.channelID[toilet.z, toilet.x, toilet.y, 5], playerBuilder.channelID[pipe.z, pipe.x, pipe.y, 5]);
		playerBuilder.self.startGame();
		Game.Frames(5);
		Until(() => !playerBuilder.self.loading && meeple.meeps.Count > 0);
		runTimeLog.self.sendCommand("fill"); // the station's waste bin full too
		builderUI.self.setSpeed(4);
		for (int i = 0; i < 6000 && !gas.gasses.Any(); i++) { if (meeple.meeps[0].hygiene < 50) meeple.meeps[0].hygiene = 90; EngineHost.Frame(); } // stench comes of half the uses
		Assert.Contains(gas.gasses, g => playerBuilder.bathrooms.Any(b => cord.distance(g.p, b) == 1)); // beside the toilet used: this one or the station's
	}

	// the station's toilet is on the water tank's line and the waste bin's: a use takes water and puts its waste on the bin's line, a janitor
	// empties his load into the bin, and an Ejector on the line takes waste out of it
	[Fact]
	public void ToiletWasteGoesToTheBinsLineAJanitorEmptiesIntoItAndAnEjectorTakesItOut()
	{
		Launch();
		cord toilet = playerBuilder.bathrooms.Single(), bin = playerBuilder.bins.Single();
		int line = playerBuilder.channelID[bin.z, bin.x, bin.y, 5], water = playerBuilder.channelID[toilet.z, toilet.x, toilet.y, 4];
		Assert.Equal(line, playerBuilder.channelID[toilet.z, toilet.x, toilet.y, 5]);
		Assert.Equal(200, playerBuilder.channelMax[5][line]);
		int litres = playerBuilder.channelAmount[4][water];
		// The tank's line must hold more than 100 so that a use does not fail for lack of water.
		Assert.True(litres > 100, "the tank's line: " + litres);
		meeple user = meeple.meeps[0], janitor = meeple.meeps[1];
		user.hygiene = 90;
		builderUI.self.setSpeed(3);
		for (int i = 0; i < 3000 && user.hygiene > 60; i++) EngineHost.Frame();
		// One use puts 10 on the bin's line.
		Assert.Equal(10, playerBuilder.channelAmount[5][line]);
		Assert.DoesNotContain(user.meepLog, l => l.Contains("Bathroom") || l.Contains("lack of water"));
		builderUI.self.selectMeepleFromList(1);
		builderUI.self.changeRole(5);
		janitor.carriedWaste = 9;
		for (int i = 0; i < 3000 && janitor.carriedWaste > 0; i++) EngineHost.Frame();
		Assert.Equal(0, janitor.carriedWaste);
		// 10 + 9 = 19. The check is at least, since further uses may add more.
		Assert.True(playerBuilder.channelAmount[5][line] >= 19, "the bin's line: " + playerBuilder.channelAmount[5][line]);
		// An empty cell on the bin's line, next to power network 1, so the Ejector placed there is
		// both on the waste line and powered.
		cord ejector = playerBuilder.channels[5][line].First(c => playerBuilder.itemID[c.z, c.x, c.y] == 0 && cord.adjacentsInArray(c, false).Any(a => playerBuilder.channelID[a.z, a.x, a.y, 1] == 1));
		playerBuilder.self.CommissionItemChange(ejector.x, ejector.y, ejector.z, 71, 0);
		Assert.Equal(1, playerBuilder.channelID[ejector.z, ejector.x, ejector.y, 1]); // on the power line beside it
		// Raised to 150 so that any fall below it is the Ejector's work.
		playerBuilder.channelAmount[5][line] = 150;
		for (int i = 0; i < 3000 && playerBuilder.channelAmount[5][line] >= 150; i++) EngineHost.Frame();
		Assert.True(playerBuilder.channelAmount[5][line] < 150, "the bin's line: " + playerBuilder.channelAmount[5][line]);
	}

	[Fact]
	public void StenchRepulsesTheCrewWhereDeadlyGasKills()
	{
		Launch();
		foreach (meeple m in meeple.meeps) gas.spawn(new cord(m.p), "stench");
		Game.Frames(130);
		Assert.Equal(4, meeple.meeps.Count(m => !m.dead));
		foreach (gas g in gas.gasses.ToList()) g.clean();
		foreach (meeple m in meeple.meeps) gas.spawn(new cord(m.p), "gas");
		Game.Frames(130);
		Assert.True(meeple.meeps.Count(m => !m.dead) < 4);
	}

	[Fact]
	public void GasSpreadsOverTheRoomsFloorOnly()
	{
		Launch();
		int big = playerBuilder.rooms.Select((r, i) => i).OrderBy(i => -playerBuilder.rooms[i].Count).First();
		cord corner = playerBuilder.rooms[big].Select(c => new cord(c)).OrderBy(c => c.x + c.y).First();
		gas.spawn(corner, "stench");
		Game.Frames(1);
		// This is set after one frame, once the spawned gas exists.
		gas.gasses[0].mitosisRate = 5; // it spreads after 5 s, not 60-90
		Game.Frames(6 * 60);
		Assert.True(gas.gasses.Count(g => !cord.same(g.p, corner)) > 0);
		Assert.All(gas.gasses, g => Assert.Equal(big, playerBuilder.roomID[g.p.z, g.p.x, g.p.y]));
		// Each gas cell carries exactly one hazmeep job.
		Assert.All(gas.gasses, g => Assert.Single(meeple.getJobs(g.p, 8)));
	}
}
