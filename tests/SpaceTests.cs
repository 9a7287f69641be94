using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class SpaceTests
{
	// A docking clamp at (x, y) on the current layer (or z), opened for trade from the docking menu.
	static int OpenDock(int x, int y = 30, int rotation = 0, int? z = null)
	{
		playerBuilder.self.CommissionItemChange(x, y, z ?? playerBuilder.self.p.z, 4, rotation);
		builderUI.self.lastSelectedDock = playerBuilder.docks.IndexOf(new cord(x, y, z ?? playerBuilder.self.p.z));
		builderUI.self.toggleDockingMenu(true);
		builderUI.self.toggleTrade();
		return builderUI.self.lastSelectedDock;
	}

	// The default station with a clamp opened where its blueprint leaves room: a bare cell whose ship lane is clear and whose
	// spawn point (the side away from the lane, where ships let meeples off) is a free floor cell in a room.
	internal static cord StationDock()
	{
		ThreatTests.Station();
		foreach (int x in Enumerable.Range(16, 32)) foreach (int y in Enumerable.Range(16, 32)) foreach (int r in Enumerable.Range(0, 4))
		{
			cord g = new cord(x, y, 16), s;
			if (playerBuilder.cellID[16, x, y] != 0 || playerBuilder.itemID[16, x, y] != 0) continue;
			playerBuilder.itemRotation[16, x, y] = r; // the spawn point and the lane follow the clamp's rotation
			s = trader.getTraderSpawnPoint(g);
			if (playerBuilder.roomID[16, s.x, s.y] != 0 && playerBuilder.itemID[16, s.x, s.y] == 0 && trader.isDockable(g))
				return playerBuilder.docks[OpenDock(x, y, r, 16)];
		}
		throw new Xunit.Sdk.XunitException("the default blueprint leaves no docking site");
	}

	static void Click(object o) => o.GetType().GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, null);

	static void RunUntil(System.Func<bool> done, int frames = 3000, float speed = 3) { for (int i = 0; i < frames && !done(); i++) { Time.timeScale = speed; Game.Frames(1); } }

	[Fact]
	public void TraderDocksAndTradesThroughTheTradeMenu()
	{
		Game.NewGame(0);
		playerBuilder.self.CommissionItemChange(30, 30, playerBuilder.self.p.z, 12, 0); // a storage crate
		int d = OpenDock(20);
		Assert.Equal(1, playerBuilder.dockStatus[d]);
		trader.self.SetupNewtrader(playerBuilder.docks[d]);
		playerShipObject ship = trader.ships.Single();
		RunUntil(() => ship.canTrade);
		Assert.True(ship.canTrade);
		Click(ship);
		Assert.True(trader.trading && builderUI.self.tradeMenu.activeSelf);
		traderListItem lead = Game.Field<List<traderListItem>>(builderUI.self, "traderListItems").First(l => l.id == 0);
		int credits = builderUI.credits, stock = inventory.inv[0], shipStock = ship.res[0], price = ship.price[0];
		lead.sell();
		Assert.Equal((credits + price, stock - 1, shipStock + 1), (builderUI.credits, inventory.inv[0], ship.res[0]));
		lead.buy();
		Assert.Equal((credits, stock, shipStock), (builderUI.credits, inventory.inv[0], ship.res[0]));
		builderUI.self.closeTradeMenu();
		Assert.False(trader.trading);
	}

	[Fact]
	public void DockedTraderBringsAMigrantPetitionAndLeavesWhenTheDockCloses()
	{
		Game.NewGame(0);
		builderUI.editRenown(50); // renown above what the crew size asks for
		trader.self.SetupNewtrader(playerBuilder.docks[OpenDock(20)], 0, 0);
		RunUntil(() => builderUI.self.migrantPanel.gameObject.activeSelf);
		Vector3Int id = builderUI.self.awaitingMigrantID;
		List<string> station = FactionHandler.Factions[id.x].Stations[id.y].meepName;
		string name = station[id.z];
		Assert.DoesNotContain("$meep", builderUI.self.migrantPanel.migrantEventText.text); // the reason names the meeple
		Assert.Contains(name, builderUI.self.migrantPanel.migrantEventText.text);
		int crew = meeple.meeps.Count, left = station.Count - 1;
		builderUI.self.acceptMigrant();
		Assert.Equal((crew + 1, name, left), (meeple.meeps.Count, meeple.meeps.Last().meepName, station.Count));
		playerShipObject ship = trader.ships.Single();
		Click(ship);
		builderUI.self.toggleTrade(); // closing the dock sends the trader away
		RunUntil(() => !ship.canTrade, 100);
		Assert.False(ship.canTrade || builderUI.self.tradeMenu.activeSelf);
	}

	[Fact]
	public void RaidersBoardAndDropOffsBringWorkersWhileABlockedDockIsClosed()
	{
		Game.NewGame(0);
		int d1 = OpenDock(20), d2 = OpenDock(40), crew = meeple.meeps.Count;
		trader.self.SetupNewtrader(playerBuilder.docks[d1], 2, 1);
		trader.self.SetupNewtrader(playerBuilder.docks[d2], 1, 2);
		playerShipObject raid = trader.ships.Single(s => s.raiding), drop = trader.ships.Single(s => s.dropoff);
		RunUntil(() => drop.progress >= 895 && raid.progress >= 880);
		Assert.True(mob.mobs.Count > 0 && mob.mobs.All(m => m.shipOrigin == raid) && raid.waitingFor > 0);
		Assert.True(meeple.meeps.Count > crew);
		playerBuilder.self.CommissionItemChange(37, 35, playerBuilder.self.p.z, 12, 0); // a crate in the second dock's laneway
		trader.self.forceNewtrader();
		Assert.Equal(0, playerBuilder.dockStatus[d2]);
		int raiders = mob.mobs.Count, meeps = meeple.meeps.Count; // a load brings the docked ships back without a second boarding or drop-off
		dataController.saveGameData(false);
		trader.self.loadTradeShips();
		RunUntil(() => false, 100);
		Assert.True(mob.mobs.Count <= raiders && meeple.meeps.Count == meeps);
	}

	// workers dropped off, then a migrant accepted, step off at the default station's dock onto its floor and live there
	[Fact]
	public void DropOffsAndAnAcceptedMigrantStepIndoorsAtTheStationsDock()
	{
		cord dock = StationDock();
		int crew = meeple.meeps.Count, f = Enumerable.Range(0, 3).OrderBy(i => -FactionHandler.Factions[i].getPop()).First(); // not the pirates (3): no migrants
		trader.self.SetupNewtrader(dock, 1, f);
		RunUntil(() => !trader.self.usedAirlocks.Contains(dock));
		builderUI.editRenown(200); // renown above what the crew size asks for
		trader.self.SetupNewtrader(dock, 0, f);
		RunUntil(() => builderUI.self.migrantPanel.gameObject.activeSelf);
		builderUI.self.acceptMigrant();
		RunUntil(() => false, 600); // 30 s: outside, without suits, they would have run out of oxygen
		Assert.True(meeple.meeps.Count >= crew + 2);
		Assert.All(meeple.meeps.Skip(crew), m => Assert.True(!m.dead && m.indoors && m.oxygen > 0 && playerBuilder.roomID[m.p.z, m.p.x, m.p.y] != 0));
	}

	[Fact]
	public void FactionsGrowOnTheirClockAndAreSavedWithTheGame()
	{
		Game.NewGame(0);
		List<Faction> f = FactionHandler.Factions;
		int credits = f.Sum(x => x.Credits), pirates = f[3].Alliance;
		Time.timeScale = 20;
		Game.Frames(3 * 110); // two growth ticks
		Assert.True(f.Sum(x => x.Credits) > credits);
		Assert.True(f[3].Alliance < pirates); // pirates fall out with everyone as time goes by
		dataController.saveGameDataToFile("space");
		Game.Frames(5);
		string dir = Path.Combine(saveAndLoad.mainDirectory, "[SAVE]space");
		string[] saved = f.Select(JsonUtility.ToJson).ToArray();
		f[0].Alliance = 7;
		f.RemoveAt(1);
		FactionHandler.LoadFactions(dir);
		Assert.Equal(saved, FactionHandler.Factions.Select(JsonUtility.ToJson).ToArray());
	}

	[Fact]
	public void FactionStockSetsPricesAndAFactionWithoutStationsFoundsOne()
	{
		Game.NewGame(0);
		Faction f = FactionHandler.Factions[0];
		f.Resources[0] = 0;
		int scarce = FactionHandler.GetFactionPrices(0, out int[] demand)[0];
		Assert.Equal(3, demand[0]);
		f.Resources[0] = 1000;
		Assert.True(FactionHandler.GetFactionPrices(0, out demand)[0] < scarce);
		Assert.Equal(-3, demand[0]);
		Assert.Equal(100, FactionHandler.GetResources(0, 10)[0]); // a trader carries a tenth of the stock
		Assert.Equal(900, f.Resources[0]);
		f.Stations.Clear();
		FactionHandler.self.FactionGrowthTick();
		Assert.NotEmpty(f.Stations);
		f.requestTimer[0] = true;
		Time.timeScale = 100;
		Game.Frames(190); // the request clock clears after 300 s
		Assert.False(f.requestTimer[0]);
	}

	// A new game in a process whose earlier games left no ships behind (the ship list is static and
	// its clock runs before a new game's set-up clears it).
	static void NewGameWithoutOldShips() { shipHandler.ships.Clear(); Game.NewGame(0); }

	// A ship of the given class built at a new dock: ordered from the docking menu, then the engineer's job done.
	static playerShip BuildShip(int type)
	{
		playerBuilder.self.CommissionItemChange(20, 30, playerBuilder.self.p.z, 4, 0);
		builderUI.self.lastSelectedDock = playerBuilder.docks.IndexOf(new cord(20, 30, playerBuilder.self.p.z));
		inventory.addResources(shipHandler.shipRecipe[type]);
		builderUI.self.toggleDockingMenu(true);
		builderUI.self.updateShipConstruction(type);
		builderUI.self.constructShip();
		playerBuilder.self.changeCell(meeple.jobs[2].Values.SelectMany(j => j).Last(j => j.newCellType == 8));
		return shipHandler.ships.Last();
	}

	// A fuel tank laid beside the ship's dock, on its fuel network, gives the docked ship fuel for a few trips.
	static void Refuel(playerShip ship)
	{
		playerBuilder.self.CommissionItemChange(ship.dock.x + 1, ship.dock.y, ship.dock.z, 46, 0);
		RunUntil(() => ship.fuel >= 200, 2000);
	}

	// A blueprint the player saved, its materials bought and loaded into the selected ship's hold.
	static void LoadBlueprint(playerShip ship)
	{
		string folder = Path.Combine(blueprints.mainDirectory, "Main");
		Directory.CreateDirectory(folder);
		File.Copy(Path.Combine(EngineHost.resourcesPath, "default0.json"), Path.Combine(folder, "[BLUEPRINT]base"), true);
		blueprints.self.BrowseBlueprintForShip();
		int[] mats = blueprints.getMaterials(JsonUtility.FromJson<blueprintData>(File.ReadAllText(Path.Combine(folder, "[BLUEPRINT]base"))));
		for (int i = 0; i < mats.Length; i++) inventory.editItem(i, mats[i]);
		blueprints.self.selectSlot("base");
		blueprints.self.UseBlueprintForShip();
		Assert.NotNull(ship.blueprint);
	}

	static (int, int) FreeBody(bool occupied)
	{
		for (int l = 1; l < planetHandler.systemLocations.Count; l++)
			for (int b = 0; b < planetHandler.systemLocations[l].bodies.Count; b++)
				if ((occupied ? planetHandler.systemLocations[l].bodies[b].occupant >= 3 : planetHandler.systemLocations[l].bodies[b].occupant == 0) && planetHandler.systemLocations[l].bodies[b].minerals.Count > 0) return (l, b);
		return (-1, -1);
	}

	[Fact]
	public void PlayerShipIsBuiltCrewedAndScoutsABody()
	{
		NewGameWithoutOldShips();
		int[] stock = (int[])inventory.inv.Clone();
		playerShip ship = BuildShip(0);
		Assert.Equal(stock, inventory.inv);
		Assert.Equal(3, playerBuilder.dockStatus[builderUI.self.lastSelectedDock]);
		shipHandler.self.toggleMenu();
		shipHandler.self.selectShip(shipHandler.ships.IndexOf(ship));
		Program.Type("RGBPicker#1.HexInput[0]", "#FF0000"); // the ship page's colour picker, its hex fields typed into
		Program.Type("RGBPicker#1.HexInput[1]", "#0000FF");
		Assert.Equal((Color.red, Color.blue), (ship.primary, ship.secondary));
		string name = meeple.meeps[0].meepName;
		shipHandler.self.addNewCrewToShip();
		builderUI.self.assignCrew(0);
		Assert.Equal(name, ship.crew.Single().crewName);
		shipHandler.self.selectShip(shipHandler.ships.IndexOf(ship));
		shipHandler.self.travelShip();
		Assert.True(planetHandler.self.mapMenu.activeSelf);
		(int loc, int body) = FreeBody(false);
		planetHandler.self.showBodyInfo(loc, body);
		planetHandler.self.sendShip(0);
		int cost = shipHandler.GetfuelCost(shipHandler.ships.IndexOf(ship), new Vector3Int(planetHandler.currentViewedSystem, loc, body));
		Assert.Equal((0, 3, "NOT ENOUGH FUEL (" + cost + ")"), (ship.travelState, playerBuilder.dockStatus[builderUI.self.lastSelectedDock], builderUI.self.cursorInfo.text)); // no fuel: it stays docked
		playerBuilder.self.CommissionItemChange(ship.dock.x + 1, ship.dock.y, ship.dock.z, 46, 0); // a fuel tank on the dock's network makes fuel
		int net = playerBuilder.channelID[ship.dock.z, ship.dock.x, ship.dock.y, 3];
		Assert.Equal(net, playerBuilder.channelID[ship.dock.z, ship.dock.x + 1, ship.dock.y, 3]);
		RunUntil(() => ship.fuel >= cost, 600);
		int fuel = ship.fuel;
		planetHandler.self.sendShip(0);
		Assert.Equal((1, fuel - cost), (ship.travelState, ship.fuel)); // the trip's fuel is taken
		RunUntil(() => ship.travelState == 0, 2000, 30);
		Assert.Equal((0, loc, body), (ship.travelState, ship.destinationLocation, ship.destinationBody));
		Assert.True(planetHandler.systemLocations[loc].bodies[body].scouted);
	}

	// The dock is outdoors: the engineer takes a suit from the rack (standing on it), goes out by the airlock and builds the ordered ship.
	[Fact]
	public void OrderedShipIsBuiltByAnEngineerWhoSuitsUpAtTheRack()
	{
		shipHandler.ships.Clear();
		Game.Start("title", 5);
		titleUI.self.startGame(0);
		RunUntil(() => playerBuilder.self != null && !playerBuilder.self.loading, 1200, 1);
		Game.Frames(60);
		blueprints.self.loadDefaultBlueprint(); // a station with an airlock and a suit rack
		RunUntil(() => !playerBuilder.self.loading, 1200, 1);
		playerBuilder.self.startGame();
		RunUntil(() => !playerBuilder.self.loading && meeple.meeps.Count > 0, 1200, 1);
		builderUI.self.selectMeepleFromList(0);
		builderUI.self.changeRole(2);
		playerBuilder.self.CommissionItemChange(22, 30, 16, 12, 0); // storage for the stock the crew starts with
		inventory.self.updateStorage();
		meeple engineer = meeple.meeps[0];
		playerBuilder.self.CommissionItemChange(20, 30, 16, 4, 0);
		builderUI.self.lastSelectedDock = playerBuilder.docks.IndexOf(new cord(20, 30, 16));
		inventory.addResources(shipHandler.shipRecipe[0]);
		builderUI.self.toggleDockingMenu(true);
		builderUI.self.updateShipConstruction(0);
		builderUI.self.constructShip();
		RunUntil(() => engineer.suited, 600);
		Assert.Contains(playerBuilder.getItemID(engineer.p), builderUI.suitableFurniture);
		RunUntil(() => shipHandler.ships.Count > 0, 3000, 10);
		Assert.Equal(("Pelican", new cord(20, 30, 16)), (shipHandler.ships.Single().shipName, shipHandler.ships.Single().dock));
		Assert.False(engineer.indoors);
	}

	[Fact]
	public void ShipInTransitRefusesOrdersAndRaidsAndFailedColoniesComeHome()
	{
		NewGameWithoutOldShips();
		playerShip ship = BuildShip(0);
		Refuel(ship);
		shipHandler.self.toggleMenu();
		shipHandler.self.selectShip(shipHandler.ships.IndexOf(ship));
		(int loc, int body) = FreeBody(true);
		Faction owner = FactionHandler.Factions[planetHandler.systemLocations[loc].bodies[body].occupant - 3];
		int alliance = owner.Alliance;
		shipHandler.self.travelShip();
		planetHandler.self.showBodyInfo(loc, body);
		planetHandler.self.sendShip(3);
		RunUntil(() => ship.progress > 0, 200, 30);
		shipHandler.self.selectShip(shipHandler.ships.IndexOf(ship));
		shipHandler.self.travelShip();
		shipHandler.self.addNewCrewToShip();
		Assert.False(planetHandler.self.mapMenu.activeSelf || builderUI.self.assigningCrew);
		RunUntil(() => ship.travelState == 2, 2000, 30);
		Assert.True(owner.Alliance <= alliance - 30); // raiding a station angers its faction
		RunUntil(() => ship.travelState == 0, 2000, 30);
		shipHandler.self.selectShip(shipHandler.ships.IndexOf(ship));
		LoadBlueprint(ship);
		shipHandler.self.travelShip();
		planetHandler.self.showBodyInfo(loc, body);
		planetHandler.self.sendShip(2);
		RunUntil(() => ship.travelState != 1, 2000, 30);
		Assert.Equal(2, ship.travelState); // the body is taken: the colony ship turns back
	}

	// campaign goal "Raid the hostile station orbiting homeworld": a raid ship reaching that station opens the clash
	// (205 -> 206) before the raid ends, so that its end is the campaign's (ship kept, 206 -> 207 -> 208 -> 209)
	[Fact]
	public void CampaignRaidReachingTheHomeworldStationOpensTheClash()
	{
		try
		{
			NewGameWithoutOldShips();
			FactionHandler.AddStationToBody(0, 4, 3, 2); // as flag 203 adds it
			Campaign.doingCampaign = true;
			Campaign.Flag = 205;
			dataController.data.gameFlags[0] = dataController.data.gameFlags[1] = 1; // the first squid attacks, met in act II
			playerShip ship = BuildShip(0);
			Refuel(ship);
			shipHandler.self.toggleMenu();
			shipHandler.self.selectShip(shipHandler.ships.IndexOf(ship));
			shipHandler.self.travelShip();
			planetHandler.self.showBodyInfo(4, 0);
			planetHandler.self.sendShip(3);
			RunUntil(() => ship.travelState == 3, 2000, 30);
			Assert.Equal(206, Campaign.Flag);
			Assert.Equal(ship.shipName, Campaign.stored[22]);
			Assert.Equal("AClashAmidstTheStars0", EventSystemHandler.self.currentEvent);
		}
		finally { Campaign.doingCampaign = false; Campaign.Flag = 0; }
	}

	// campaign goals "Send a scout ship with a guard to investigate the flotilla" (110) and "Survive the bombing attack" (111):
	// the scout's arrival starts its long look (110 -> 111), whose end moves the campaign on (111 -> 112)
	[Fact]
	public void CampaignScoutAtTheFlotillaMovesOnWhenItsLookEnds()
	{
		try
		{
			NewGameWithoutOldShips();
			Campaign.doingCampaign = true;
			Campaign.Flag = 110;
			dataController.data.gameFlags[0] = dataController.data.gameFlags[1] = 1; // the first squid attacks, met before
			playerShip ship = BuildShip(0);
			Refuel(ship);
			shipHandler.self.toggleMenu();
			shipHandler.self.selectShip(shipHandler.ships.IndexOf(ship));
			shipHandler.self.travelShip();
			(int loc, int body) = FreeBody(false);
			planetHandler.self.showBodyInfo(loc, body);
			planetHandler.self.sendShip(0);
			RunUntil(() => ship.travelState == 3, 2000, 30);
			Assert.Equal(111, Campaign.Flag);
			RunUntil(() => ship.travelState == 2, 2000, 30);
			Assert.Equal(112, Campaign.Flag);
		}
		finally { Campaign.doingCampaign = false; Campaign.Flag = 0; }
	}

	[Fact]
	public void StarMapShowsTheSystemAndTheHyperdriveJumpsToANewOne()
	{
		Game.NewGame(0);
		planetHandler.self.toggleMapMenu();
		Assert.True(planetHandler.self.mapMenu.activeSelf && planetHandler.self.systemParent.gameObject.activeSelf);
		int bodies = planetHandler.systemLocations.Sum(l => l.bodies.Count);
		Assert.Equal(bodies, MapMarker.markers.Count);
		(int loc, int body) = FreeBody(true);
		planetHandler.self.showBodyInfo(loc, body);
		systemBody sb = planetHandler.systemLocations[loc].bodies[body];
		Assert.Contains(Game.Field<List<planetInfoLine>>(planetHandler.self, "infoLines"), l => l.gameObject.activeSelf && l.value.text == sb.occupantName);
		systemLocation before = planetHandler.systemLocations[3];
		playerBuilder.self.CommissionItemChange(30, 30, playerBuilder.self.p.z, 108, 0); // a hyperdrive, kept by the jump
		playerBuilder.self.hyperCharge = (int)playerBuilder.hyperChargeMax;
		playerBuilder.self.HyperJumpRandom();
		Assert.False(planetHandler.self.mapMenu.activeSelf);
		RunUntil(() => planetHandler.systemLocations[3] != before, 3000, 1);
		Assert.Equal(0, playerBuilder.self.hyperCharge);
		Assert.Equal(new cord(30, 30, playerBuilder.self.p.z), playerBuilder.hyperdrives.Single()); // listed once: the reload of the kept station registers it anew
		Assert.Equal((1, dataController.data.stationFileName), (planetHandler.systemLocations[3].bodies[0].occupant, planetHandler.systemLocations[3].bodies[0].occupantName));
		for (int i = 0; i < FactionHandler.Factions.Count; i++) // each faction follows with one station
		{
			neighbourData st = FactionHandler.Factions[i].Stations.Single();
			Assert.Equal(3 + i, planetHandler.systemLocations[st.systemLocation].bodies[st.systemBody].occupant);
		}
	}

	// the jump names the system it wakes up in; generateNewGame makes that one system (once: each faction relocates once)
	[Fact]
	public void HyperJumpMakesOneSystemTheOneItWakesUpIn()
	{
		Game.NewGame(0);
		var log = new StringWriter();
		var was = System.Console.Out;
		System.Console.SetOut(log);
		try
		{
			playerBuilder.self.HyperJumpRandom();
			RunUntil(() => !builderUI.self.whiteScreen.gameObject.activeSelf && builderUI.self.whiteScreen.color.a < 0.5f, 3000, 1); // the white flash has faded out
		}
		finally { System.Console.SetOut(was); }
		string star = planetHandler.systemLocations[0].bodies[0].bodyName;
		Assert.Contains(runTimeLog.lines, l => l.txt.text.StartsWith("waking up at " + star + " III"));
		Assert.Equal(FactionHandler.Factions.Sum(f => f.Stations.Count), log.ToString().Split('\n').Count(l => l.StartsWith("relocated station")));
	}

	// a mod in the default data folder (no GAME_DATA_PATH): a channel with its icon, furniture asking for a taken id, a new tile and a tile asking for a taken id
	[Fact]
	public void ModIdsTakeFreeSlotsAndAChannelIconLoadsFromTheDefaultDataFolder()
	{
		string home = Game.Start("title");
		string was = System.Environment.GetEnvironmentVariable("HOME");
		System.Environment.SetEnvironmentVariable("HOME", home);
		System.Environment.SetEnvironmentVariable("GAME_DATA_PATH", null);
		try
		{
			Assert.Equal(Path.Combine(home, "meeple-station"), Application.persistentDataPath); // a fresh home, not the real one
			string mod = Path.Combine(Application.persistentDataPath, "mods", "glass");
			foreach (string dir in new[] { "channels", "furniture", "tiles" }) Directory.CreateDirectory(Path.Combine(mod, dir));
			File.WriteAllText(Path.Combine(mod, "channels", "channelData.txt"), "{CHANNEL: 7, Coolant, Litres}");
			File.WriteAllBytes(Path.Combine(mod, "channels", "icon_7.png"), new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R', 0, 0, 0, 16, 0, 0, 0, 16, 8, 6, 0, 0, 0 });
			File.WriteAllText(Path.Combine(mod, "furniture", "furnitureStats.txt"), "[8,Crate Mk2,1]{WALKABLE}{RECIPE:0,2}");
			File.WriteAllText(Path.Combine(mod, "tiles", "tileStats.txt"), "[100,Glass Floor]{BUILDALLOW}{RECIPE:0,2}\n[1,Glass Hull]{BUILDALLOW}{RECIPE:0,3}");
			titleUI.self.startGame(0);
			Game.Frames(3);
			for (int i = 0; i < 3000 && playerBuilder.self.loading; i++) Game.Frames(1);
			Assert.Equal(("Storage Crate", "Crate Mk2"), (builderUI.itemNames[8], builderUI.itemNames[17])); // the first free id, not 0 ("no item")
			Assert.Equal(("Glass Floor", "Hull", "Glass Hull"), (builderUI.tileNames[100], builderUI.tileNames[1], builderUI.tileNames[5]));
			Assert.Equal(8, sprites.channelIcons.Count);
			playerBuilder.self.updateProductionInfo();
		}
		finally { System.Environment.SetEnvironmentVariable("HOME", was); }
	}

	[Fact]
	public void ColonyShipFoundsAStationThatTheMapCanSwitchTo()
	{
		NewGameWithoutOldShips();
		playerShip ship = BuildShip(0);
		Refuel(ship);
		playerBuilder.self.CommissionItemChange(30, 30, playerBuilder.self.p.z, 12, 0); // a storage crate
		builderUI.self.lastSelectedMeep = 0;
		builderUI.self.changeRole(1); // a miner stays at home
		shipHandler.self.toggleMenu();
		shipHandler.self.selectShip(shipHandler.ships.IndexOf(ship));
		shipHandler.self.addNewCrewToShip();
		builderUI.self.assignCrew(1);
		shipHandler.self.travelShip();
		(int loc, int body) = FreeBody(false);
		planetHandler.self.showBodyInfo(loc, body);
		planetHandler.self.sendShip(2);
		Assert.Equal(0, ship.travelState); // no blueprint: no colony
		planetHandler.self.toggleMapMenu();
		LoadBlueprint(ship);
		shipHandler.self.selectShip(shipHandler.ships.IndexOf(ship));
		shipHandler.self.travelShip();
		planetHandler.self.showBodyInfo(loc, body);
		planetHandler.self.sendShip(2);
		string homeName = dataController.data.stationName, crew = string.Join(",", meeple.meeps.Select(m => m.meepName));
		cord dock = ship.dock;
		int known = dataController.previousStations.Count;
		RunUntil(() => dataController.previousStations.Count > known, 2000, 30);
		gameData colony = dataController.previousStations.Last();
		Assert.Equal((1, colony.stationFileName), (planetHandler.systemLocations[loc].bodies[body].occupant, planetHandler.systemLocations[loc].bodies[body].occupantName));
		RunUntil(() => false, 60, 30); // the transit clock ticks on: the ship heads home with no false failure
		Assert.DoesNotContain(tipHandler.tips, t => t.gameObject.activeSelf && t.title == "Failed to Colonise");
		planetHandler.self.toggleMapMenu();
		planetHandler.self.showBodyInfo(loc, body);
		Assert.True(planetHandler.self.visitButton.activeSelf);
		playerBuilder last = playerBuilder.self;
		planetHandler.self.visitStation();
		RunUntil(() => playerBuilder.self != last && !playerBuilder.self.loading, 600, 1);
		Game.Frames(100);
		idleLogic home = playerBuilder.otherstations.Single(o => o.filePath == "0"); // the station left behind works on by itself
		int stored = home.resources.Sum();
		RunUntil(() => home.resources.Sum() > stored, 300);
		Assert.True(home.resources.Sum() > stored);
		Assert.Equal(colony.stationFileName, dataController.data.stationFileName);
		Assert.Contains(dataController.previousStations, d => d.stationFileName == "0");
		Assert.Equal(colony.meepName, meeple.meeps.Select(m => m.meepName)); // its crew came with the ship
		planetHandler.self.toggleMapMenu(); // and back: the map names the station left behind, whose crew and furniture are kept
		planetHandler.self.showBodyInfo(3, 0);
		Assert.Contains(Game.Field<List<planetInfoLine>>(planetHandler.self, "infoLines"), l => l.gameObject.activeSelf && l.value.text == homeName);
		last = playerBuilder.self;
		planetHandler.self.visitStation();
		RunUntil(() => playerBuilder.self != last && !playerBuilder.self.loading, 600, 1);
		Game.Frames(100);
		Assert.Equal(("0", crew, dock), (dataController.data.stationFileName, string.Join(",", meeple.meeps.Select(m => m.meepName)), playerBuilder.docks.Single()));
	}

	// a save loaded at a fresh start (no factions in memory): the load builds the system before it loads the factions, the markers once they are loaded
	[Fact]
	public void SaveLoadedAtAFreshStartBuildsTheMapWithItsMarkers()
	{
		Game.NewGame(0);
		(int loc, int body) = FreeBody(true);
		dataController.saveGameDataToFile("map");
		string save = Path.Combine(saveAndLoad.mainDirectory, "[SAVE]map");
		Game.Start("title");
		FactionHandler.Factions.Clear();
		foreach (string f in Directory.GetFiles(save, "*", SearchOption.AllDirectories))
		{
			string to = Path.Combine(saveAndLoad.mainDirectory, "[SAVE]map", Path.GetRelativePath(save, f));
			Directory.CreateDirectory(Path.GetDirectoryName(to));
			File.Copy(f, to);
		}
		var log = new StringWriter();
		var was = System.Console.Out;
		System.Console.SetOut(log);
		try
		{
			saveAndLoad.self.toggleLoadMenu();
			saveAndLoad.self.selectSlot("map");
			saveAndLoad.self.loadGameButton();
			RunUntil(() => playerBuilder.self != null && !playerBuilder.self.loading && meeple.meeps.Count > 0, 1200, 1);
			Game.Frames(2);
		}
		finally { System.Console.SetOut(was); }
		Assert.DoesNotContain("something went wrong", log.ToString());
		Assert.Equal(planetHandler.systemLocations.Sum(l => l.bodies.Count), MapMarker.markers.Count);
		Assert.NotNull(MapMarker.markers[new Vector3Int(body, loc, 0)].ren.sprite); // the faction's station icon
	}

	[Fact]
	public void HyperdriveChargesFromPowerWhileClickedToCharge()
	{
		Game.NewGame(0);
		planetHandler.systemLocations[3].bodies[0].meteors = false; // no meteor shakes the camera under the mouse
		cord h = new cord(30, 30, playerBuilder.self.p.z);
		playerBuilder.self.CommissionItemChange(h.x, h.y, h.z, 108, 0);
		playerBuilder.self.addToChannel(h, 1); // a power conduit laid under it
		Camera cam = CameraController.self.mainCamera; // the mouse over the hyperdrive, once the camera stands still (a shake or the autozoom's blend ends)
		Vector3 was = Vector3.zero;
		for (int i = 0; i < 100 && (!was.Equals(cam.transform.position + new Vector3(0, 0, cam.orthographicSize)) || !CameraController.self.canMove); i++, Game.Frames(5))
			was = cam.transform.position + new Vector3(0, 0, cam.orthographicSize);
		EngineHost.mousePosition = Vector3.zero; Game.Frames(2); // the mouse comes from elsewhere: hovering onto the cell shows its tooltip
		Vector3 w = playerBuilder.getCellPosition(h.x, h.y, h.z) - cam.transform.position;
		EngineHost.mousePosition = new Vector3((w.x / (cam.orthographicSize * Screen.width / Screen.height) + 1) / 2 * Screen.width, (w.y / cam.orthographicSize + 1) / 2 * Screen.height);
		Game.Frames(2);
		EngineHost.SetMouseButton(0, true); Game.Frames(1); EngineHost.SetMouseButton(0, false);
		Assert.True(playerBuilder.self.chargingHyperdrive);
		Game.Frames(30);
		Assert.Equal(0, playerBuilder.self.hyperCharge); // no power, no charge
		int net = playerBuilder.channelID[h.z, h.x, h.y, 1];
		playerBuilder.channelAmount[1][net] = 100;
		Game.Frames(30);
		Assert.True(playerBuilder.self.hyperCharge > 0);
		Assert.Equal(100 - 3 * playerBuilder.self.hyperCharge, playerBuilder.channelAmount[1][net]);
	}
}
