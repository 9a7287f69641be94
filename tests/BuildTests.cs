using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Camera and layers, building, demolish/salvage/cancel, blueprints. Input goes in as the Player gives it.
public class BuildTests
{
	static playerBuilder pb => playerBuilder.self;
	static Camera cam => CameraController.self.mainCamera;

	// title -> new sandbox game -> the default blueprint (the left panel's example button) -> launch
	static void Station()
	{
		NewGame();
		UnityEngine.Random.InitState(2); // an example layout with room for furniture
		blueprints.self.loadDefaultBlueprint();
		Until(() => !pb.loading, 10);
		pb.startGame();
		Until(() => !pb.loading && meeple.meeps.Count > 0, 10);
		Mouse(new Vector3(Screen.width / 2, Screen.height / 2));
		Key(KeyCode.Comma); // up to the station's layer (16)
		Game.Frames(20);
	}

	// title (default controls: nothing saved) -> new sandbox game, its (async) load sequence over: the saved layer (15) shown
	static void NewGame()
	{
		Game.Start("title", 5);
		options.self.resetDefaultBindings();
		options.cameraSensitivity = 0.4f;
		options.zoomSensitivity = 5f;
		builderUI.onUI = gameUI.menuOpen = false; // the pointer is on the view, no menu (static, as left by other tests)
		titleUI.self.startGame(0);
		Until(() => pb != null && pb.p.z == 15 && !pb.loading, 20);
		Game.Frames(60);
	}

	static void Mouse(Vector3 screen) { EngineHost.mousePosition = screen; Game.Frames(1); }
	// the mouse over a cell of the current layer, through the camera's view
	static void Point(cord c)
	{
		Vector3 w = playerBuilder.getCellPosition(c), at = cam.transform.position;
		float aspect = (float)Screen.width / Screen.height;
		Mouse(new Vector3(((w.x - at.x) / (cam.orthographicSize * aspect) + 1) / 2 * Screen.width, ((w.y - at.y) / cam.orthographicSize + 1) / 2 * Screen.height));
	}
	static void Button(int b, bool down) { EngineHost.SetMouseButton(b, down); Game.Frames(1); }
	static void Click(cord c) { Point(c); Button(0, true); Button(0, false); }
	static void Drag(cord from, cord to) { Point(from); Button(0, true); Point(to); Button(0, false); }
	static void Key(KeyCode k) { EngineHost.SetKey(k, true); Game.Frames(1); EngineHost.SetKey(k, false); Game.Frames(1); }
	static void Hold(KeyCode k, int frames) { EngineHost.SetKey(k, true); Game.Frames(frames); EngineHost.SetKey(k, false); }
	static List<job> Jobs(int role = 2) => meeple.jobs[role].Values.SelectMany(l => l).ToList();
	// a build menu slot: category (0-3) and place in it
	static void Slot(int cat, int i) => new[] { builderUI.self.cat1parent, builderUI.self.cat2parent, builderUI.self.cat3parent, builderUI.self.cat4parent }[cat].GetChild(i).GetComponent<Button>().onClick.Invoke();
	// a free floor cell of a room (with free floor all round: range 1), not the given one
	static cord Free(int range = 1, cord not = default) => playerBuilder.rooms.SelectMany(r => r).First(c => playerBuilder.roomID[c.z, c.x, c.y] != 0 && !c.Equals(not)
		&& cord.getSurroundingCords(c, range, 0).All(a => playerBuilder.itemID[a.z, a.x, a.y] == 0 && playerBuilder.roomID[a.z, a.x, a.y] == playerBuilder.roomID[c.z, c.x, c.y]));
	static void Engineer() { builderUI.self.selectMeepleFromList(0); builderUI.self.changeRole(2); }
	static bool Until(System.Func<bool> done, int seconds = 60) { for (int i = 0; i < seconds * 60 && !done(); i++) Game.Frames(1); return done(); }

	[Fact]
	public void CameraPansZoomsChangesLayerGoesHomeAndFollowsAMeeple()
	{
		Station();
		Assert.Equal(16, pb.p.z); // the saved layer (15) at start, then up one
		Vector3 c0 = cam.transform.position;
		Hold(KeyCode.D, 30); Game.Frames(60);
		Assert.True(cam.transform.position.x > c0.x + 1 && Mathf.Abs(cam.transform.position.y - c0.y) < 0.01f);
		Vector3 c1 = cam.transform.position;
		Key(KeyCode.Period); Game.Frames(30); // down a layer: the view drops one layer's height from where it was panned to
		Assert.Equal(15, pb.p.z);
		Assert.Equal(c1.y - playerBuilder.zdiff, cam.transform.position.y, 2);
		Assert.Equal(c1.x, cam.transform.position.x, 2);
		EngineHost.scroll = 1; Game.Frames(1); EngineHost.scroll = 0; // zoom in, no closer than 3
		Assert.Equal(3f, cam.orthographicSize);
		Button(1, true); Mouse(new Vector3(Screen.width / 2 + 100, Screen.height / 2)); Button(1, false); // right drag pans the other way
		Assert.True(cam.transform.position.x < c1.x);
		Key(KeyCode.H); Game.Frames(30);
		Assert.Equal(15, pb.p.z);
		Assert.Equal(playerBuilder.getCellPosition(31, 31, 15).x, cam.transform.position.x, 2);
		builderUI.self.toggleMeepleMenus();
		meeple m = meeple.meeps[1];
		Game.Field<List<meepleSlot>>(builderUI.self, "meepleSlots")[1].OnPointerClick(null);
		Game.Frames(5);
		Assert.Same(m, pb.camFollowID);
		Assert.Equal(m.p.z, pb.p.z);
		Assert.Equal(m.transform.position.x, cam.transform.position.x, 2);
		Hold(KeyCode.A, 5); // panning lets go of the meeple
		Assert.Null(pb.camFollowID);
	}

	[Fact]
	public void BuildMenuItemIsPaidPlacedRotatedAndBuiltByAnEngineer()
	{
		Station();
		Engineer();
		builderUI.self.toggleBuildMenu();
		Slot(2, 2); // Chair
		Assert.Equal(1, pb.placingType);
		Assert.Equal(15, pb.placingNumber);
		Key(KeyCode.R);
		int aluminium = inventory.inv[15];
		cord at = Free();
		Click(at);
		job j = Assert.Single(Jobs(), x => x.pos.Equals(at));
		Assert.Equal(1, j.rotation);
		Assert.Equal(aluminium - 2, inventory.inv[15]);
		Assert.True(Until(() => playerBuilder.itemID[at.z, at.x, at.y] == 15));
		Assert.Equal(1, playerBuilder.itemRotation[at.z, at.x, at.y]);
		Assert.DoesNotContain(Jobs(), x => x.pos.Equals(at));
	}

	[Fact]
	public void StartingBlueprintBuildsAtOnceForCreditsAndTicksTheChecklist()
	{
		NewGame();
		Mouse(new Vector3(Screen.width / 2, Screen.height / 2));
		Key(KeyCode.Comma); Game.Frames(20);
		pb.clearBlueprint(); // the clear button: an empty layout, no ticks
		builderUI.self.toggleBuildMenu();
		Slot(0, 0); // Hull
		int credits = builderUI.credits;
		Drag(new cord(30, 30, 16), new cord(32, 32, 16));
		Assert.Equal(9, Enumerable.Range(29, 5).Sum(x => Enumerable.Range(29, 5).Count(y => playerBuilder.cellID[16, x, y] == 1)));
		Assert.Equal(credits - 9 * inventory.getCost(builderUI.tileRecipes[1]), builderUI.credits);
		Slot(1, 9); // Life Support
		credits = builderUI.credits;
		Click(new cord(31, 31, 16));
		Assert.Equal(13, playerBuilder.itemID[16, 31, 31]);
		Assert.True(checklist.got[2] && checklist.self.checks[2].activeSelf);
		Assert.Equal(credits - inventory.getCost(builderUI.itemRecipes[13]), builderUI.credits);
		Click(new cord(28, 28, 16)); // no floor there: refused
		Assert.Equal(0, playerBuilder.itemID[16, 28, 28]);
		Slot(0, 6); // Rigging outside, a power line along it
		Drag(new cord(28, 28, 16), new cord(28, 30, 16));
		Slot(1, 0);
		credits = builderUI.credits;
		Drag(new cord(28, 28, 16), new cord(28, 30, 16));
		Assert.All(new[] { 28, 29, 30 }, y => Assert.NotEqual(0, playerBuilder.channelID[16, 28, y, 1]));
		Assert.Equal(credits - 3 * inventory.getCost(builderUI.channelRecipes[1]), builderUI.credits);
		Drag(new cord(28, 28, 16), new cord(28, 30, 16)); // the line is laid already: nothing more to pay
		Assert.Equal(credits - 3 * inventory.getCost(builderUI.channelRecipes[1]), builderUI.credits);
		Slot(1, 9);
		builderUI.credits = 10; // too poor for a second one
		Click(new cord(30, 30, 16));
		Assert.Equal(0, playerBuilder.itemID[16, 30, 30]);
		Key(KeyCode.V); // salvage it back: refunded, the tick goes
		Click(new cord(31, 31, 16));
		Assert.Equal(0, playerBuilder.itemID[16, 31, 31]);
		Assert.False(checklist.got[2]);
		Assert.Equal(10 + inventory.getCost(builderUI.itemRecipes[13]), builderUI.credits);
		EngineHost.SetKey(KeyCode.LeftControl, true); Key(KeyCode.S); EngineHost.SetKey(KeyCode.LeftControl, false); // no autosave before the launch
		Game.Frames(10);
		Assert.False(Directory.Exists(Path.Combine(saveAndLoad.mainDirectory, "[SAVE]Autosave")));
	}

	[Fact]
	public void SalvageRefundsAndCancelDropsTheJob()
	{
		Station();
		Engineer();
		cord at = Free(), crate = Free(0, at);
		pb.CommissionItemChange(crate.x, crate.y, crate.z, 12, 0); // room for the salvage
		pb.CommissionItemChange(at.x, at.y, at.z, 15, 0);
		int aluminium = inventory.inv[15];
		Key(KeyCode.V);
		Assert.Equal(2, pb.placingType);
		Click(at);
		Assert.Single(Jobs(), x => x.pos.Equals(at) && x.newCellType == 2);
		Assert.True(Until(() => playerBuilder.itemID[at.z, at.x, at.y] == 0));
		Assert.Equal(aluminium + 2, inventory.inv[15]);
		builderUI.self.setSpeed(0); // nobody works while orders are placed and cancelled
		builderUI.self.toggleBuildMenu();
		Slot(2, 2);
		Click(at);
		Assert.Equal(aluminium, inventory.inv[15]);
		Key(KeyCode.X);
		Assert.Equal(3, pb.placingType);
		Click(at);
		Assert.DoesNotContain(Jobs(), x => x.pos.Equals(at));
		Assert.Equal(aluminium + 2, inventory.inv[15]); // the order's cost comes back
		Click(at); // nothing left to cancel: no new order
		Assert.DoesNotContain(Jobs(), x => x.pos.Equals(at));
		Slot(1, 0); // a power line ordered with the utilities shown, then cancelled: its copper comes back
		inventory.addResources(builderUI.channelRecipes[1]);
		int copper = inventory.inv[10];
		Click(at);
		Assert.Single(Jobs(), x => x.pos.Equals(at) && x.newCellType == 6);
		Assert.Equal(copper - 1, inventory.inv[10]);
		Key(KeyCode.X);
		Click(at);
		Assert.DoesNotContain(Jobs(), x => x.pos.Equals(at));
		Assert.Equal(copper, inventory.inv[10]);
		Slot(1, 0);
		Click(at);
		Slot(2, 2); // the utilities hidden again before the cancel
		Key(KeyCode.X);
		Click(at);
		Assert.DoesNotContain(Jobs(), x => x.pos.Equals(at));
		Assert.Equal(copper, inventory.inv[10]);
	}

	[Fact]
	public void BlueprintCopyPasteSaveFoldersLoadAndDelete()
	{
		Station();
		cord at = Free();
		pb.CommissionItemChange(at.x, at.y, at.z, 15, 0);
		pb.changePlacingType(8); // copy a selection
		Drag(at, at);
		Assert.True(blueprintGhoster.rendering);
		pb.CommissionItemChange(at.x, at.y, at.z, 0, 0); // gone since
		Click(at); // paste: orders for what was copied
		Assert.Single(Jobs(), x => x.pos.Equals(at) && x.newCell == 15);
		Button(1, true); Button(1, false);
		Assert.False(blueprintGhoster.rendering);
		blueprints b = blueprints.self;
		b.toggleMenu();
		b.newText.text = "mine";
		b.newBlueprint();
		string main = Path.Combine(blueprints.mainDirectory, "Main");
		Assert.True(File.Exists(Path.Combine(main, "[BLUEPRINT]mine")));
		b.toggleMenu();
		b.newAlbumText.text = "ships";
		b.newFolder();
		b.newFolder(); // the name is taken: numbered
		Assert.True(Directory.Exists(Path.Combine(blueprints.mainDirectory, "ships 1")));
		pb.toggleBlueprints(); // the blueprint layout, empty
		Assert.True(playerBuilder.isBlueprinting());
		b.selectFolder("Main");
		b.selectSlot("mine");
		Assert.Equal("mine", b.selectedName.text);
		int items = blueprints.bp.itemID.Count; // the saved station's furniture
		Assert.True(items > 0);
		b.loadBlueprint();
		Assert.True(Until(() => !pb.loading, 10));
		Assert.Equal(items, playerBuilder.itemID.Cast<int>().Count(i => i != 0));
		pb.toggleBlueprints();
		b.toggleMenu();
		b.selectFolder("Main");
		b.deleteASlot("mine");
		b.deleteSlot();
		Assert.Empty(Directory.GetFiles(main));
		b.selectedFolder = "ships";
		b.confirmDelete();
		Assert.False(Directory.Exists(Path.Combine(blueprints.mainDirectory, "ships")));
	}

	[Fact]
	public void DefaultBlueprintLaysOutAStationForTheCrew()
	{
		NewGame();
		blueprints.self.loadDefaultBlueprint();
		Assert.True(Until(() => !pb.loading, 10));
		Assert.NotEmpty(playerBuilder.rooms);
		Assert.True(checklist.got[1] && checklist.got[2]); // power cell, life support
		Assert.Equal(playerBuilder.rooms.Sum(r => r.Count) * 100, playerBuilder.roomOxygen.Sum());
		pb.startGame();
		Assert.True(Until(() => !pb.loading && meeple.meeps.Count > 0, 10));
		Assert.All(meeple.meeps, m => Assert.NotEqual(0, playerBuilder.roomID[m.p.z, m.p.x, m.p.y]));
	}
}
