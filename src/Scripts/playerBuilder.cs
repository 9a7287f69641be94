/*
 * Applies a furniture change to one grid cell and keeps everything that depends on that cell in
 * step with it. The grids are indexed [z, x, y], which is [num3, num1, num2], and `cord(num1,
 * num2, num3)` is the matching position. CommissionItemChange first unregisters the old item
 * (refund, position lists, rooms and areas, parts of multi-cell items), then writes the new id and
 * rotation, then registers the new item, adds jobs, and splits or merges rooms. The removal steps
 * still read the old id from itemID, so that write must stay after them. updateCell creates, shows
 * or hides a cell's tile object. omitCell makes a cell's renderers transparent and records the
 * cell in omit.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public partial class playerBuilder : MonoBehaviour {

	/// <summary>
	/// newItem 0 clears the cell and newItem -1 clears it without a refund. Callers pass lastIDs as
	/// null. Recursive calls pass down the same list, which records every part id already followed
	/// so a multi-cell item does not loop back on itself.
	/// </summary>
	public void CommissionItemChange (int num1, int num2, int num3, int newItem, int rot, List<int> lastIDs = null) {
		bool doorLock = false;
		bool scuttleTile = false;

		// Kept because itemID is overwritten further down. The checklist and the neighbour refresh
		// after the write still need the item that was here.
		int oldItem = itemID [num3, num1, num2];

		// Only the outermost call creates the list. A clear adds the old id as well, so the list
		// has two entries. The Count == 1 test below therefore passes only for a top-level
		// placement, not for a top-level clear or a recursive part.
		if (lastIDs == null) {
			lastIDs = new List<int> {
				newItem
			};
			if (newItem == 0) {
				lastIDs.Add (oldItem);
			}
		}

		// The conversion happens after lastIDs is seeded, so for a -1 call the list holds -1 and
		// the rest of the method sees an ordinary clear with doorLock set.
		if (newItem == -1) {
			newItem = 0;
			doorLock = true;
		}

		if (newItem == 108) {
			tipHandler.addNotification ("Hyperdrive Charge", "Now that you have a Hyperdrive you will need to make sure it's charged in order to use it. Connect it to your power supply and toggle whether or not it's charging by clicking on it.");
		}

		// When one item replaces another, both counts change: the new one is added and the old one
		// is removed.
		if(newItem != 0) {
			addItemToBlueprints (newItem);
		}

		if (itemID [num3, num1, num2] > 0) {
			removeItemFromBlueprints (itemID [num3, num1, num2]);
		}

		// TUTORIAL ITEM BUILD TRIGS
		if (!loading && lastIDs.Count == 1) {
			if (tutorial.doingTutorial) {
				if (newItem == 7) {
					tutorial.triggerNode (219, 220);
				} else if (newItem == 16) {
					tutorial.triggerNode (45, 46);
				} else if (newItem == 26) {
					tutorial.triggerNode (79, 80);
				} else if (newItem == 30) {
					tutorial.triggerNode (100, 101);
				} else if (builderUI.seatFurniture.Contains (newItem)) {
					tutorial.editStuff (1, 230, 231, 2);
				} else if (newItem == 76) {
					tutorial.triggerNode (227, 228);
				} else if (newItem == 20) {
					tutorial.triggerNode (322, 323);
				} else if (newItem == 12) {
					tutorial.triggerNode (405, 406);
				} else if (newItem == 68) {
					tutorial.triggerNode (513, 514);
				} else if (newItem == 99) {
					tutorial.editStuff (1, 518, 519, 3);
				} else if (newItem == 51) {
					tutorial.triggerNode (521, 580);
				} else if (newItem == 71) {
					tutorial.triggerNode (535, 536);
				} else if (newItem == 97) {
					tutorial.triggerNode (549, 550);
				} else if (newItem == 30) {
					tutorial.triggerNode (646, 647);
				} else if (newItem == 28) {
					tutorial.triggerNode (650, 651);
				}
			} else if (Campaign.doingCampaign) {
				if (newItem == 108) {
					Campaign.TriggerFlag (12, 13);
					// Placing item 108 during the campaign starts it fully charged.
					hyperCharge = (int)hyperChargeMax;
				} else if (newItem == 30) {
					Campaign.TriggerFlag (109, 110);
				} else if (newItem == 43) {
					Campaign.TriggerFlag (211, 212);
				}
			}
			AudioHandler.PlaySound ("Misc/constructSmall" + Random.Range (1, 4).ToString (), getVolume (num3));
		}

		// Outside the Count check and the tutorial flag, so this fires for item 30 on any
		// non-loading call, including recursive ones.
		if (!loading && newItem == 30) {
			tutorial.triggerNode (646, 647);
		}

		// The checklist is kept only while building the starting blueprint. A clear removes the
		// saved oldItem because newItem is 0 here.
		if (checklist.self != null && startingBlueprint) {
			if (newItem > 0) {
				checklist.addItem (newItem);
			} else {
				checklist.removeItem (oldItem);
			}
		}

		// Item 3 is turned half a turn when placed interactively, wrapping within 0..3. For
		// example, rot 3 becomes 5 and then 1. Loaded rotations are kept as given.
		if (newItem == 3 && !loading) {
			rot += 2;
			if (rot > 3)
				rot -= 4;
		}
		
		// Removal path: the cell is being cleared and still holds an item. Every test in this
		// block reads the old id from itemID.
		if (newItem == 0 && itemID [num3, num1, num2] > 0) {
			if (cellInMainRange(new cord(num1, num2, num3))) {
				// Detaches the cell from each channel it still has a nonzero channelID in, but
				// only inside the main range.
				for (int i = 0; i < channels.Length; i++) {
					if (channelID [num3, num1, num2, i] != 0) {
						removeCellFromChannel (new cord (num1, num2, num3), i);
					}
				}
			}
			// Everything in this block applies to the live station and is skipped while
			// blueprinting.
			if (!isBlueprinting ()) { //Not in cursor mode
				if (!doorLock) {
					// Outside devTools and jobTasking, the recipe cost is paid back as credits.
					// Otherwise the recipe's resources go back to the inventory. A doorLock clear
					// gives neither.
					if (!devTools && !jobTasking) {
						int salvageValue = inventory.getCost (builderUI.itemRecipes [itemID [num3, num1, num2]]);
						builderUI.credits += salvageValue;
					} else {
						inventory.addResources (builderUI.itemRecipes [itemID [num3, num1, num2]]);
					}
				}

				if (builderUI.plantingBay.Contains (itemID [num3, num1, num2])) {
					cord pos = new cord (num1, num2, num3);
					meeple.cancelTasks (pos, 6);
				}

				if (builderUI.wasteBin.Contains (itemID [num3, num1, num2])) {
					cord pos = new cord (num1, num2, num3);
					meeple.cancelTasks (pos, 5);
				}

				if (builderUI.shieldGenerator.Contains(itemID [num3, num1, num2])) {
					shieldGenerators.Remove (new cord (num1, num2, num3));
				}

				// Mirrors the addition of itemStatusValue when an item is placed into an empty
				// cell.
				stationValue -= builderUI.itemStatusValue [itemID [num3, num1, num2]];

				if (builderUI.refineryFurniture.Contains(itemID [num3, num1, num2])) {
					cord pos = new cord (num1, num2, num3);
					// Removes only the first entry equal to this position and cancels that
					// station's pending tasks. The same pattern repeats for filters, kitchens and
					// smelters.
					for (int i = 0; i < builderUI.refineries.Count; i++) {
						if (cord.same(pos, builderUI.refineries [i])) {
							meeple.cancelTasks (pos, 3);
							builderUI.refineries.RemoveAt (i);
							break;
						}
					}
				}
				if (builderUI.wasteprocessFurniture.Contains(itemID [num3, num1, num2])) {
					cord pos = new cord (num1, num2, num3);
					for (int i = 0; i < builderUI.filters.Count; i++) {
						if (cord.same(pos, builderUI.filters [i])) {
							meeple.cancelTasks (pos, 8);
							builderUI.filters.RemoveAt (i);
							break;
						}
					}
				}
				if (builderUI.kitchenFurniture.Contains(itemID [num3, num1, num2])) {
					cord pos = new cord (num1, num2, num3);
					for (int i = 0; i < builderUI.kitchens.Count; i++) {
						if (cord.same(pos, builderUI.kitchens [i])) {
							meeple.cancelTasks (pos, 11);
							builderUI.kitchens.RemoveAt (i);
							break;
						}
					}
				}
				if (builderUI.smelterFurniture.Contains(itemID [num3, num1, num2])) {
					cord pos = new cord (num1, num2, num3);
					for (int i = 0; i < builderUI.smelters.Count; i++) {
						if (cord.same(pos, builderUI.smelters [i])) {
							meeple.cancelTasks (pos, 3);
							builderUI.smelters.RemoveAt (i);
							break;
						}
					}
				}
				if (builderUI.sleepableFurniture.Contains (itemID [num3, num1, num2])) {
					cord pos = new cord (num1, num2, num3);
					// beds and privateBed are parallel lists, so both lose the same index.
					// selectedBed is set to this position before evict is called.
					if (beds.Contains (pos)) {
						int ind = beds.IndexOf (pos);
						beds.RemoveAt (ind);
						privateBed.RemoveAt (ind);
						selectedBed = new cord (pos, 0, 0, 0);
						builderUI.self.evict ();
					}
				}
				if (builderUI.bulkheadFurniture.Contains (itemID [num3, num1, num2])) {
					cord pos = new cord (num1, num2, num3);
					// clearance is removed at the bulkhead's index only when the item is also
					// clearance furniture. Placement adds a clearance entry for every bulkhead.
					if (bulkheads.Contains (pos)) {
						int ind = bulkheads.IndexOf (pos);
						bulkheads.RemoveAt (ind);
						if (builderUI.clearanceFurniture.Contains (itemID [num3, num1, num2])) {
							clearance.RemoveAt (ind);
						}
					}
				}

				if (itemID [num3, num1, num2] == 41) {
					cord pos = new cord (num1, num2, num3);
					if (largeTurret.Contains (pos)) {
						// largeTurret and largeTurretReady are parallel lists for item 41 and are
						// trimmed together.
						int ind = largeTurret.IndexOf (pos);
						largeTurret.RemoveAt (ind);
						largeTurretReady.RemoveAt (ind);
					}
				}

				if (builderUI.seatFurniture.Contains (itemID [num3, num1, num2])) {
					cord pos = new cord (num1, num2, num3);
					if (seating.Contains (pos)) {
						seating.Remove (pos);
					}
				}

				if (builderUI.pillbox.Contains (itemID [num3, num1, num2])) {
					cord pos = new cord (num1, num2, num3);
					if (pillboxes.Contains (pos)) {
						pillboxes.Remove (pos);
					}
				}

				if (builderUI.largeStorage.Contains (itemID [num3, num1, num2]) || builderUI.smallStorage.Contains (itemID [num3, num1, num2])) {
					cord pos = new cord (num1, num2, num3);
					if (crates.Contains (pos)) {
						crates.Remove (pos);
					}
				}

				if (builderUI.hyperdriveFurnitre.Contains (itemID [num3, num1, num2])) {
					cord pos = new cord (num1, num2, num3);
					if (hyperdrives.Contains (pos)) {
						hyperdrives.Remove (pos);
					}
				}

				if (builderUI.relayFurniture.Contains(itemID [num3, num1, num2])) {
					cord pos = new cord (num1, num2, num3);
					if (relays.Contains (pos)) {
						relays.Remove (pos);
					}
				}

				if (builderUI.cutoffWallItem.Contains(itemID [num3, num1, num2])) {
					cord pos = new cord (num1, num2, num3);
					if (cutoffItems.Contains (pos)) {
						cutoffItems.Remove (pos);
					}
				}

				if (builderUI.medicalSupply.Contains (itemID [num3, num1, num2])) {
					cord pos = new cord (num1, num2, num3);
					if (medicalSupplies.Contains (pos)) {
						medicalSupplies.Remove (pos);
					}
				}

				if (builderUI.medicalBed.Contains (itemID [num3, num1, num2])) {
					cord pos = new cord (num1, num2, num3);
					if (medicalBeds.Contains (pos)) {
						medicalBeds.Remove (pos);
					}
				}

				if (builderUI.oreDetector.Contains (itemID [num3, num1, num2])) {
					cord pos = new cord (num1, num2, num3);
					if (oreDetectors.Contains (pos)) {
						oreDetectors.Remove (pos);
					}
				}

				if (builderUI.foodHoldingUnit.Contains (itemID [num3, num1, num2])) {
					cord pos = new cord (num1, num2, num3);
					if (foodSources.Contains (pos)) {
						foodSources.Remove (pos);
					}
				}

				if (builderUI.bathrooms.Contains (itemID [num3, num1, num2])) {
					cord pos = new cord (num1, num2, num3);
					if (bathrooms.Contains (pos)) {
						bathrooms.Remove (pos);
					}
				}

				if (builderUI.wasteBin.Contains (itemID [num3, num1, num2])) {
					cord pos = new cord (num1, num2, num3);
					if (bins.Contains (pos)) {
						bins.Remove (pos);
					}
				}

				if (builderUI.suitableFurniture.Contains (itemID [num3, num1, num2])) {
					cord pos = new cord (num1, num2, num3);
					if (suits.Contains (pos)) {
						suits.Remove (pos);
					}
				}

				if (builderUI.deskFurniture.Contains (itemID [num3, num1, num2])) {
					cord pos = new cord (num1, num2, num3);
					if (desks.Contains (pos)) {
						desks.Remove (pos);
					}
				}

				if (builderUI.channelConsumptive.Contains (itemID [num3, num1, num2])) {
					cord pos = new cord (num1, num2, num3);
					if (consumptives.Contains (pos)) {
						consumptives.Remove (pos);
					}
				}

				if (builderUI.researchFurniture.Contains(itemID [num3, num1, num2])) {
					cord pos = new cord (num1, num2, num3);
					for (int i = 0; i < builderUI.researchers.Count; i++) {
						if (cord.same(pos, builderUI.researchers [i])) {
							builderUI.researchers.RemoveAt (i);
							break;
						}
					}
				}
					
				// Clearing item 2 without doorLock asks for a cell refresh, which runs once the
				// new id has been written.
				if (itemID [num3, num1, num2] == 2 && !doorLock) {
					scuttleTile = true;
				}

				if (builderUI.airlockEntrancefurniture.Contains(itemID [num3, num1, num2])) {
					airlocks.Remove (new cord (num1, num2, num3));
				}
			}

			// Runs whether or not blueprinting, which matches the registration of docks further
			// down. The status is removed first, while IndexOf can still find the position.
			if (builderUI.dockingDestination.Contains(itemID [num3, num1, num2])) {
				cord pos = new cord (num1, num2, num3);
				if (docks.Contains (pos)) {
					dockStatus.RemoveAt(docks.IndexOf(pos));
					docks.Remove (pos);
				}
			}

			// Clears the other cells a multi-cell item covers. getBlockedIDs is given the stored
			// rotation, and each of the first eight entries maps to a neighbour (dx, dy): 0
			// (+1,-1), 1 (+1,0), 2 (+1,+1), 3 (0,-1), 4 (0,+1), 5 (-1,-1), 6 (-1,0), 7 (-1,+1). An
			// entry of -1 means no part is there. For example, blocked[1] = 55 clears (x+1, y)
			// unless 55 is already in lastIDs.
			if (itemID [num3, num1, num2] > 0) {
				int[] blocked = furniture.getBlockedIDs (itemID [num3, num1, num2], itemRotation [num3, num1, num2]);
				for (int i = 0; i < blocked.Length; i++) {
					if (blocked [i] != -1 && !lastIDs.Contains(blocked [i])) {
						lastIDs.Add (blocked [i]);
						if (i == 0) {
							CommissionItemChange (num1 + 1, num2 - 1, num3, 0, rot, lastIDs);
						} else if (i == 1) {
							CommissionItemChange (num1 + 1, num2, num3, 0, rot, lastIDs);
						} else if (i == 2) {
							CommissionItemChange (num1 + 1, num2 + 1, num3, 0, rot, lastIDs);
						} else if (i == 3) {
							CommissionItemChange (num1, num2 - 1, num3, 0, rot, lastIDs);
						} else if (i == 4) {
							CommissionItemChange (num1, num2 + 1, num3, 0, rot, lastIDs);
						} else if (i == 5) {
							CommissionItemChange (num1 - 1, num2 - 1, num3, 0, rot, lastIDs);
						} else if (i == 6) {
							CommissionItemChange (num1 - 1, num2, num3, 0, rot, lastIDs);
						} else if (i == 7) {
							CommissionItemChange (num1 - 1, num2 + 1, num3, 0, rot, lastIDs);
						}
					}
				}
			}

			// Removing a wall-like item reconnects what it separated. The set of neighbours is the
			// cell itself plus its four horizontal neighbours.
			if (builderUI.bulkheadFurniture.Contains(itemID [num3, num1, num2]) || builderUI.doorFurniture.Contains(itemID [num3, num1, num2])) {
				cord[] neighbors = new cord[5];
				cord pos = new cord (num1, num2, num3);

				neighbors [0] = new cord (pos, 0, 0, 0);
				neighbors [1] = new cord (pos, 1, 0, 0);
				neighbors [2] = new cord (pos, -1, 0, 0);
				neighbors [3] = new cord (pos, 0, 1, 0);
				neighbors [4] = new cord (pos, 0, -1, 0);

				if (builderUI.bulkheadFurniture.Contains(itemID [num3, num1, num2])) {
					// The id is written early, so the door check that follows reads the new id.
					// The scan then takes the first nonzero room id as the target and merges every
					// different id into it. For example, ids 0, 4, 4, 7, 0 give mergeRooms(4, 7).
					itemID [num3, num1, num2] = newItem;
					int roomNeighbor = 0;
					for (int i = 0; i < neighbors.Length; i++) {
						if (roomID [neighbors [i].z, neighbors [i].x, neighbors [i].y] != 0) {
							if (roomNeighbor == 0) {
								roomNeighbor = roomID [neighbors [i].z, neighbors [i].x, neighbors [i].y];
							} else if (roomID [neighbors [i].z, neighbors [i].x, neighbors [i].y] != roomNeighbor) {
								mergeRooms (roomNeighbor, roomID [neighbors [i].z, neighbors [i].x, neighbors [i].y]);
							}
						}
					}
				}
				// Doors do the same with area ids only; room ids are left alone.
				if (builderUI.doorFurniture.Contains(itemID [num3, num1, num2])) {
					itemID [num3, num1, num2] = newItem;
					int areaNeighbor = 0;
					for (int i = 0; i < neighbors.Length; i++) {
						if (areaID [neighbors [i].z, neighbors [i].x, neighbors [i].y] != 0) {
							if (areaNeighbor == 0) {
								areaNeighbor = areaID [neighbors [i].z, neighbors [i].x, neighbors [i].y];
							} else if (areaID [neighbors [i].z, neighbors [i].x, neighbors [i].y] != areaNeighbor) {
								mergeAreas (areaNeighbor, areaID [neighbors [i].z, neighbors [i].x, neighbors [i].y]);
							}
						}
					}
				}
			} else if (builderUI.climableTiles.Contains (itemID [num3, num1, num2])) {
				// A climbable tile links layers, so removing it splits the rooms and areas of the
				// cell and of the cells offset by one in the third coordinate.
				cord[] neighbors = new cord[3];
				cord pos = new cord (num1, num2, num3);

				neighbors [0] = new cord (pos, 0, 0, 0);
				neighbors [1] = new cord (pos, 0, 0, 1);
				neighbors [2] = new cord (pos, 0, 0, -1);

				itemID [num3, num1, num2] = newItem;

				splitRoom (neighbors);
				splitArea (neighbors);
			}
		}

		// Set when item 8 or 12 is placed into an empty cell or removed. Storage is then refreshed
		// once at the very end.
		bool storageUpdate = false;

		// Registration of the new item runs only when the cell is empty at this point, either
		// because it started empty or because the removal above cleared it.
		if (itemID [num3, num1, num2] == 0 && newItem > 0) {
			if (newItem == 8 || newItem == 12) {
				storageUpdate = true;
			}
			if (builderUI.refineryFurniture.Contains(newItem)) {
				builderUI.refineries.Add (new cord (num1, num2, num3));
			}
			if (builderUI.wasteprocessFurniture.Contains(newItem)) {
				builderUI.filters.Add (new cord (num1, num2, num3));
			}
			if (builderUI.smelterFurniture.Contains(newItem)) {
				builderUI.smelters.Add (new cord (num1, num2, num3));
			}
			if (builderUI.kitchenFurniture.Contains(newItem)) {
				builderUI.kitchens.Add (new cord (num1, num2, num3));
			}
			if (builderUI.researchFurniture.Contains(newItem)) {
				builderUI.researchers.Add (new cord (num1, num2, num3));
			}

			if (builderUI.shieldGenerator.Contains(newItem)) {
				cord pos = new cord (num1, num2, num3);
				shieldGenerators.Add (pos);
				// Shield capacity is 100 per generator, so three generators give 300.
				shieldPowerMax = shieldGenerators.Count * 100;
			}

			stationValue += builderUI.itemStatusValue [newItem];
		}

		// During interactive placement, a cell that was hidden stays hidden. The item's other
		// parts are then placed recursively with their own ids, using the same offset table as
		// removal and the rotation after any adjustment above.
		if (newItem > 0 && !loading) {
			cord pos = new cord (num1, num2, num3);
			if (omit.Contains (pos)) {
				omitCell (pos);
			} else if (cursorOmitted.Contains (pos)) {
				omitCell (pos);
			}
			int[] blocked = furniture.getBlockedIDs (newItem, rot);
			for (int i = 0; i < blocked.Length; i++) {
				if (blocked [i] != -1 && !lastIDs.Contains(blocked [i])) {
					lastIDs.Add (blocked [i]);
					if (i == 0) {
						CommissionItemChange (num1 + 1, num2 - 1, num3, blocked [i], rot, lastIDs);
					} else if (i == 1) {
						CommissionItemChange (num1 + 1, num2, num3, blocked [i], rot, lastIDs);
					} else if (i == 2) {
						CommissionItemChange (num1 + 1, num2 + 1, num3, blocked [i], rot, lastIDs);
					} else if (i == 3) {
						CommissionItemChange (num1, num2 - 1, num3, blocked [i], rot, lastIDs);
					} else if (i == 4) {
						CommissionItemChange (num1, num2 + 1, num3, blocked [i], rot, lastIDs);
					} else if (i == 5) {
						CommissionItemChange (num1 - 1, num2 - 1, num3, blocked [i], rot, lastIDs);
					} else if (i == 6) {
						CommissionItemChange (num1 - 1, num2, num3, blocked [i], rot, lastIDs);
					} else if (i == 7) {
						CommissionItemChange (num1 - 1, num2 + 1, num3, blocked [i], rot, lastIDs);
					}
				}
			}
		}

		// Written after all old-item bookkeeping. The rotation is stored so that removal can later
		// rebuild the footprint.
		itemID [num3, num1, num2] = newItem;
		itemRotation [num3, num1, num2] = rot;
		updateItem (num1, num2, num3);

		if (scuttleTile) {
			updateCell (num1, num2, num3, true);
		}

		// When a dynamic item is cleared, its four horizontal neighbours are redrawn, since their
		// look may depend on it.
		if (newItem == 0 && oldItem > 0) {
			if (builderUI.dynamicFurniture.Contains (oldItem)) {
				updateItem (num1 + 1, num2, num3);
				updateItem (num1 - 1, num2, num3);
				updateItem (num1, num2 + 1, num3);
				updateItem (num1, num2 - 1, num3);
			}

			if (oldItem == 8 || oldItem == 12) {
				storageUpdate = true;
			}
		}

		// Registers the new item in the station lists that removal cleans up, unless blueprinting.
		if (!isBlueprinting()) {
			if (builderUI.plantingBay.Contains (newItem) && !loading) {	
				bool supervisorHere = meeple.isJobHere (new cord (num1, num2, num3), (int)roomTasks.supervisor);
				if (!supervisorHere) {
					job newJob = new job (new cord (num1, num2, num3), (int)roomTasks.supervisor, 5, 0, newItem, 0);
					meeple.addJob (newJob);
				}
			}

			// Seating, tables or item 22 mark the first room that contains this cell as
			// recreational.
			if (builderUI.seatFurniture.Contains (newItem) || builderUI.tableFurniture.Contains (newItem) || newItem == 22) {
				cord pos = new cord (num1, num2, num3);
				for (int i = 0; i < rooms.Count; i++) {
					if (rooms [i].Contains (pos)) {
						roomIsRecreational [i] = true;
						break;
					}
				}
			}

			if (builderUI.airlockEntrancefurniture.Contains (itemID [num3, num1, num2])) {
				airlocks.Add (new cord (num1, num2, num3));
			}

			if (builderUI.seatFurniture.Contains (newItem)) {
				seating.Add (new cord (num1, num2, num3));
			}

			if (builderUI.pillbox.Contains (newItem)) {
				pillboxes.Add (new cord (num1, num2, num3));
			}

			if (builderUI.smallStorage.Contains (newItem) || builderUI.largeStorage.Contains (newItem)) {
				crates.Add (new cord (num1, num2, num3));
			}

			if (builderUI.hyperdriveFurnitre.Contains (newItem)) {
				hyperdrives.Add (new cord (num1, num2, num3));
			}

			if (builderUI.relayFurniture.Contains (newItem)) {
				relays.Add (new cord (num1, num2, num3));
			}

			if (builderUI.cutoffWallItem.Contains (newItem)) {
				cutoffItems.Add (new cord (num1, num2, num3));
			}

			if (builderUI.foodHoldingUnit.Contains (newItem)) {
				foodSources.Add (new cord (num1, num2, num3));
			}

			if (builderUI.bathrooms.Contains (newItem)) {
				bathrooms.Add (new cord (num1, num2, num3));
			}

			if (builderUI.wasteBin.Contains (newItem)) {
				bins.Add (new cord (num1, num2, num3));
			}

			if (builderUI.suitableFurniture.Contains (newItem)) {
				suits.Add (new cord (num1, num2, num3));
			}

			if (builderUI.medicalSupply.Contains (newItem)) {
				medicalSupplies.Add (new cord (num1, num2, num3));
			}

			if (builderUI.medicalBed.Contains (newItem)) {
				medicalBeds.Add (new cord (num1, num2, num3));
			}

			if (builderUI.oreDetector.Contains (newItem)) {
				oreDetectors.Add (new cord (num1, num2, num3));
			}

			// beds and privateBed grow together, and new beds start as not private.
			if (builderUI.sleepableFurniture.Contains (newItem)) {
				beds.Add (new cord (num1, num2, num3));
				privateBed.Add (false);
			}

			if (builderUI.bulkheadFurniture.Contains (newItem)) {
				bulkheads.Add (new cord (num1, num2, num3));
				// Each bulkhead gets a clearance array with one slot per entry in meeple.roles.
				clearance.Add (new int[meeple.roles.Length]);
			}

			if (builderUI.deskFurniture.Contains (newItem)) {
				desks.Add (new cord (num1, num2, num3));
			}

			// Like channel removal, consumptives are tracked only inside the main range.
			if (builderUI.channelConsumptive.Contains (newItem) && cellInMainRange (new cord (num1, num2, num3))) {
				consumptives.Add (new cord (num1, num2, num3));
			}
		}

		if (builderUI.dockingDestination.Contains (newItem)) {
			docks.Add (new cord (num1, num2, num3));
			dockStatus.Add (0);
		}

		if (builderUI.bulkheadFurniture.Contains (newItem) || builderUI.doorFurniture.Contains (newItem)) {
			CommissionWallChange (num1, num2, num3, 0, rot); //Synign the wall data up to the item set on the tile
		}

		// A new large turret starts ready, and its flag stays at the same index as its position.
		if (newItem == 41) {
			largeTurret.Add (new cord (num1, num2, num3));
			largeTurretReady.Add (true);
		}

		// Item 25 gets a supervisor job when not loading. The waste bin job below is added even
		// while loading.
		if (newItem == 25 && !loading) { //Auto Toggle Doors
			job newJob = new job (new cord (num1, num2, num3), (int)roomTasks.supervisor, 2, 25, 1, 0); //toggle job of level 1
			meeple.addJob (newJob);
		}

		if (builderUI.wasteBin.Contains (newItem)) {
			job newJob = new job (new cord (num1, num2, num3), (int)roomTasks.janitor, 2, 52, 1, 0);
			meeple.addJob (newJob);
		}

		// A new wall-like item separates the cell from the one on the side its rotation selects:
		// rot 0 (-1,0), rot 1 (0,+1), rot 2 (+1,0), rot 3 (0,-1). Bulkheads split rooms and areas,
		// while doors split only areas.
		if (!loading) {
			if (builderUI.bulkheadFurniture.Contains (newItem) || builderUI.doorFurniture.Contains(newItem)) {
				cord[] neighbors = new cord[2];
				cord pos = new cord (num1, num2, num3);
				neighbors [0] = pos;
				if (rot == 0) {
					neighbors [1] = new cord (pos, -1, 0, 0);
				} else if (rot == 1) {
					neighbors [1] = new cord (pos, 0, 1, 0);
				} else if (rot == 2) {
					neighbors [1] = new cord (pos, 1, 0, 0);
				} else if (rot == 3) {
					neighbors [1] = new cord (pos, 0, -1, 0);
				}

				if (builderUI.bulkheadFurniture.Contains (newItem)) {
					splitRoom (neighbors); 
				}
				splitArea (neighbors); 
			}
			else if (builderUI.climableTiles.Contains (newItem)) {
				cord pos = new cord (num1, num2, num3);
				cord[] neighbors = new cord[2];
				neighbors [0] = new cord (pos, 0, 0, 1);
				neighbors [1] = new cord (pos, 0, 0, -1);

				int currRoomID = roomID [num3, num1, num2];
				int currAreaID = areaID [num3, num1, num2];

				for (int i = 0; i < neighbors.Length; i++) {
					mergeRooms (roomID [neighbors [i].z, neighbors [i].x, neighbors [i].y], currRoomID);
					mergeAreas (areaID [neighbors [i].z, neighbors [i].x, neighbors [i].y], currAreaID);
				}
			}
		}
		if (storageUpdate) {
			inventory.self.updateStorage ();
		}
	}

	/// <summary>
	/// Returns the three neighbours at +x, +x+y and +y. getBelowThree mirrors these. The int
	/// overloads build the position first.
	/// </summary>
	cord[] getAboveThree(cord pos){
		cord[] ret = new cord[3];
		ret [0] = new cord (pos, 1, 0, 0);
		ret [1] = new cord (pos, 1, 1, 0);
		ret [2] = new cord (pos, 0, 1, 0);
		return ret;
	}

	cord[] getBelowThree(cord pos){
		cord[] ret = new cord[3];
		ret [0] = new cord (pos, -1, 0, 0);
		ret [1] = new cord (pos, -1, -1, 0);
		ret [2] = new cord (pos, 0, -1, 0);
		return ret;
	}

	cord[] getAboveThree(int num1, int num2, int num3){
		cord[] ret = new cord[3];
		cord pos = new cord (num1, num2, num3);
		ret [0] = new cord (pos, 1, 0, 0);
		ret [1] = new cord (pos, 1, 1, 0);
		ret [2] = new cord (pos, 0, 1, 0);
		return ret;
	}

	cord[] getBelowThree(int num1, int num2, int num3){
		cord[] ret = new cord[3];
		cord pos = new cord (num1, num2, num3);
		ret [0] = new cord (pos, -1, 0, 0);
		ret [1] = new cord (pos, -1, -1, 0);
		ret [2] = new cord (pos, 0, -1, 0);
		return ret;
	}

    /// <summary>
    /// These getters return 0 for positions outside the grid, the same value the grids use for an
    /// empty cell. The wall getters below do no range check.
    /// </summary>
    public static int getAreaID(cord pos)
    {
        if (!cellInRange(pos)) return 0;
		return areaID[pos.z, pos.x, pos.y];
	}

	public static int getRoomID(cord pos){
        if (!cellInRange(pos)) return 0;
        return roomID [pos.z, pos.x, pos.y];
	}

	public static int getItemID(cord pos){
        if (!cellInRange(pos)) return 0;
        return itemID [pos.z, pos.x, pos.y];
	}

    public static int getCellID(cord pos)
    {
        if (!cellInRange(pos)) return 0;
        return cellID[pos.z, pos.x, pos.y];
    }

	int getLeftWallID(cord pos){
		return LwallID [pos.z, pos.x, pos.y];
	}

	int getRightWallID(cord pos){
		return RwallID [pos.z, pos.x, pos.y];
	}

	/// <summary>
	/// A tile object is needed when the cell or any of its three "above" neighbours (+x, +x+y, +y)
	/// has a nonzero cellID. Otherwise the existing object is hidden and not destroyed.
	/// </summary>
	public void updateCell(int num1, int num2, int num3, bool updateAdjacents = true){
		bool tileFound = false;
		
		if (cellID [num3, num1, num2] != 0) {
			tileFound = true;
		}

		if (!tileFound) { //Check above
			cord[] above = getAboveThree (num1, num2, num3);
			for (int i = 0; i < above.Length; i++) {
				if (!cellInRange (above [i])) {
					continue;
				}
				if (getCellID(above [i]) != 0) {
					tileFound = true;
					break;
				}
			}
		}

		if (!tileFound) { //No cell Found, hide game object
			if (tiles [num3, num1, num2] != null) {
				tiles [num3, num1, num2].SetActive(false);
				if (updateAdjacents) {
					updateAdjacentCells (num1, num2, num3);
				}
			}
		} else if (!breachedTile [num3, num1, num2]) { //Tile Found, make sure it exists
			if (tiles [num3, num1, num2] == null) {
				Vector3 position = getCellPosition (num1, num2, num3);
				// The new object goes under mainObjectParent while jobTasking or building the
				// starting blueprint, and under blueprintObjectParent otherwise.
				Transform parent = (jobTasking || startingBlueprint) ? mainObjectParent : blueprintObjectParent;
				tiles [num3, num1, num2] = Instantiate (tilePrefabs, position, Quaternion.identity, parent);

				tileObject tileObj = tiles [num3, num1, num2].GetComponent <tileObject> ();
				tileRens [num3, num1, num2] = tileObj.tile;
				LwallRens [num3, num1, num2] = tileObj.Lwall;
				RwallRens [num3, num1, num2] = tileObj.Rwall;
				CwallRens [num3, num1, num2] = tileObj.Cwall;

				tileRens [num3, num1, num2].material = layerMaterials [num3];
				LwallRens [num3, num1, num2].material = layerMaterials [num3];
				RwallRens [num3, num1, num2].material = layerMaterials [num3];
				CwallRens [num3, num1, num2].material = layerMaterials [num3];
			} else {
				tiles [num3, num1, num2].SetActive (true);
			}

			// Empty cells also go through the dynamic sprite path, so neighbours that depend on
			// them see them.
			if (builderUI.simpleTile.Contains (cellID [num3, num1, num2]) || cellID [num3, num1, num2] == 0) {
				setDynamicTileSprite (num1, num2, num3, false); //Run for empty tiles for the sake of adjacent tiles
			} else {
				setTileSprite (num1, num2, num3, false);
			}

			if (updateAdjacents) {
				updateAdjacentCells (num1, num2, num3);
			}

			// Channels are rebuilt from tile ids when not loading, or when loading data whose
			// version code is at most 602. The code is version*1000 + major*100 + minor, so 0, 6,
			// 2 gives 602 and qualifies, while 0, 7, 0 gives 700 and does not.
			if (!loading || dataController.maindata.version * 1000 + dataController.maindata.major * 100 + dataController.maindata.minor <= 602) {
				for (int i = 0; i < builderUI.channelTile.Count; i++) {
					if (builderUI.channelTile [i].Contains (cellID [num3, num1, num2])) {
						addToChannel (new cord (num1, num2, num3), i);
					}
				}
			}

			// Only for cells on layer p.z, the cells reported as blocking the view of this one are
			// hidden.
			if (num3 == p.z) {
				List<cord> blocked = getViewBlockingCells (new cord (num1, num2, num3), false);
				for (int i = 0; i < blocked.Count; i++) {
					omitCell (blocked [i]);
				}
			}
		}
	}

	/// <summary>
	/// Sets the tile, wall, item, scaffold and job renderers of the cell to transparent and then
	/// fades the adjacent cells. The wall renderers are assumed to exist whenever the tile renderer
	/// does, as updateCell assigns them together.
	/// </summary>
	public void omitCell(cord pos, bool addToList = true){
		if (!cellInRange (pos))
			return;

		bool added = false;
		if (tileRens [pos.z, pos.x, pos.y] != null) {
			if (addToList) {
				// The later branches check added, so when a tile renderer exists they skip adding
				// the position again.
				added = true;
				omit.Add (pos);
			}
			tileRens [pos.z, pos.x, pos.y].color = Color.clear;
			LwallRens [pos.z, pos.x, pos.y].color = Color.clear;
			RwallRens [pos.z, pos.x, pos.y].color = Color.clear;
			CwallRens [pos.z, pos.x, pos.y].color = Color.clear;
		}

		if (itemRens [pos.z, pos.x, pos.y] != null) {
			if (addToList && !added) {
				omit.Add (pos);
			}
			itemRens [pos.z, pos.x, pos.y].color = Color.clear;
		}
		if (scaffoldRens [pos.z, pos.x, pos.y] != null) {
			if (addToList && !added) {
				omit.Add (pos);
			}
			scaffoldRens [pos.z, pos.x, pos.y].color = Color.clear;
		}

		if (jobRens [pos.z, pos.x, pos.y] != null) {
			if (addToList && !added) {
				omit.Add (pos);
			}
			jobRens [pos.z, pos.x, pos.y].color = Color.clear;
		}
		fadeAdjacents (pos);
	}
}
