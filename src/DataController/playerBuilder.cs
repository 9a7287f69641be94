/*
 * Rebuilds a saved station's runtime state from the parallel lists in dataController.data: crew,
 * mobs, gasses, rooms and channels, bulkhead clearances, inventory, ships, bombers, research,
 * other stations, tutorial and campaign state. The startLoadingMission coroutine waits one frame,
 * then calls each loader in a fixed order. It skips most loaders when their saved list is empty.
 * The loaders are async void but await nothing, so each one runs to completion before the next
 * call starts. Most loaders catch their own exceptions and log them, so a bad section does not
 * stop the rest of the load.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public partial class playerBuilder : MonoBehaviour {

    /// <summary>
    /// One meeple is built per index of meeprole. Every other meep* list is read at that same
    /// index. Optional lists are read only when their Count exceeds i, so older or shorter saves
    /// leave the prefab's defaults. An exception anywhere in one meeple's setup is caught below: it
    /// is logged and the loop moves on to the next index, possibly leaving a half-configured
    /// instance in the scene.
    /// </summary>
    async void spawnLoadedMeeples () {
        if (dataController.data.meeprole.Count < 1) {
            return;
        }
        for (int i = 0; i < dataController.data.meeprole.Count; i++) {
            try {
                // The three coordinate lists, meepSuited, meepIndoors and meepName are indexed
                // without a Count check. If any of them is shorter than meeprole, this meeple ends
                // in the outer catch.
                cord c = new cord (dataController.data.meepxcord[i], dataController.data.meepycord[i], dataController.data.meepzcord[i]);
                // Check if was outdoors/in a Server Dome that still exists, if not, teleport to random free spot
                if (cellInRange(c) == false) {
                    // The saved indoor and suited flags are kept only when the saved cell is still
                    // in range. Otherwise the meeple goes to a random free tile and is marked
                    // indoors and unsuited. If no valid tile comes back, it goes to a random
                    // outdoor spot (x and y 27..36, z 14..16, because the int maximum of
                    // Random.Range is exclusive) with a suit on.
                    c = getRandomFreeTile ();
                    if (cellInRange (c) == false) {
                        c = new cord (Random.Range (27, 37), Random.Range (27, 37), Random.Range (14, 17));
                        dataController.data.meepIndoors[i] = false;
                        dataController.data.meepSuited[i] = true;
                    } else {
                        dataController.data.meepIndoors[i] = true;
                        dataController.data.meepSuited[i] = false;
                    }
                }
                Vector3 vector3 = getCellPosition(c.x, c.y, c.z);
                // Applies the same small z offset used for mobs, so the sprite sits slightly off
                // the cell's plane.
                vector3.z -= 0.005f;
                GameObject g = (GameObject)Instantiate(meeplePrefab, vector3, Quaternion.identity, mainObjectParent);
                meeple m = g.GetComponent<meeple>();
                m.p = c;
                m.role = dataController.data.meeprole[i];
                // The meepjobPos count guards this block, but meepjobIndex[i] is read directly. A
                // stored index of -1 means the meeple had no job.
                if (i < dataController.data.meepjobPos.Count) {
                    if (dataController.data.meepjobIndex[i] == -1) {
                        m.currentJob = null;
                    } else {
                        m.currentJob = new jobID (new cord (dataController.data.meepjobPos[i]), m.role, dataController.data.meepjobIndex[i]);
                    }
                }
                if (dataController.data.meepskin.Count > i) {
                    m.skin = dataController.data.meepskin[i];
                }
                m.suited = dataController.data.meepSuited[i];
                m.indoors = dataController.data.meepIndoors[i];
                // Both arrays start at zero for every role, so any role missing from the saved
                // string keeps level 0 and exp 0.
                m.jobLevels = new int[meeple.roles.Length];
                m.jobExp = new int[meeple.roles.Length];
                // Each comma-separated entry fills one role slot; for example "0,8,3" gives levels
                // 0, 8 and 3 for roles 0..2. A non-numeric entry becomes 0. If the string is
                // missing, or has more entries than there are roles, the catch replaces the levels
                // with random ones. Values parsed before the failure stay in place.
                try {
                    string hi = dataController.data.meepJobLevels[i];
                    string[] hes = hi.Split(',');
                    for (int h = 0; h < hes.Length; h++) {
                        int.TryParse(hes[h], out m.jobLevels[h]);
                    }
                    string ho = dataController.data.meepJobExp[i];
                    string[] hos = ho.Split(',');
                    for (int h = 0; h < hos.Length; h++) {
                        int.TryParse(hos[h], out m.jobExp[h]);
                    }
                } catch {
                    m.jobLevels[m.role] = Random.Range(7, 13);
                    // The second skill must differ from the meeple's own role. For example, with
                    // role 1 a roll of 1 becomes 2, and with role 4 a roll of 4 becomes 3.
                    int randomIndex = Random.Range(1, meeple.roles.Length);
                    if (randomIndex == m.role) {
                        if (randomIndex > 1) {
                            randomIndex--;
                        } else {
                            randomIndex++;
                        }
                    }
                    m.jobLevels[randomIndex] = Random.Range(5, 12);
                }
                if (dataController.data.meepStress.Count > i) {
                    m.stress = dataController.data.meepStress[i];
                }
                if (dataController.data.meepOxygen.Count > i) {
                    m.oxygen=dataController.data.meepOxygen[i];
                }
                if (dataController.data.meepHunger.Count > i) {
                    m.hunger=dataController.data.meepHunger[i];
                }
                if (dataController.data.meepTiredness.Count > i) {
                    m.tiredness=dataController.data.meepTiredness[i];
                }
                if (dataController.data.meepSleepLength.Count > i) {
                    m.sleepLength=dataController.data.meepSleepLength[i];
                }
                if (dataController.data.meepMood.Count > i) {
                    m.happiness= dataController.data.meepMood[i];
                }
                if (dataController.data.meepHygiene.Count > i) {
                    m.hygiene = dataController.data.meepHygiene[i];
                }
                if (dataController.data.meepCarriedFoodItem.Count > i) {
                    m.carriedFoodItem = dataController.data.meepCarriedFoodItem[i];
                }
                m.meepName=dataController.data.meepName[i];
                if (dataController.data.meepLog.Count > i) {
                    // The "/n" and "/r" markers and real newlines all become '$' separators. The
                    // loop breaks only after adding the line at index 100, so at most 101 log
                    // lines are restored.
                    string[] theLines = dataController.data.meepLog[i].Replace("/n","$").Replace ("/n/r", "$").Replace("/r","$").Replace(System.Environment.NewLine, "$").Split('$');
                    for (int li = 0; li < theLines.Length; li++) {
                        m.meepLog.Add(theLines[li]);
                        if (li > 99) {
                            break;
                        }
                    }
                }
                if (dataController.data.meepBed.Count > i) {
                    m.ownedBed = new cord (dataController.data.meepBed[i]);
                }
                if (dataController.data.meepUniqueID.Count > i) {
                    m.uniqueID = dataController.data.meepUniqueID[i];
                }
                if (dataController.data.meepKnown.Count > i) {
                    // int.TryParse writes 0 on failure, so an unparsable or empty entry adds 0,
                    // not the -1 initialiser. An empty string still adds one entry.
                    string[] multiStr = dataController.data.meepKnown[i].Split(',');
                    for (int mm = 0; mm < multiStr.Length; mm++) {
                        int asInt = -1;
                        int.TryParse(multiStr[mm], out asInt);
                        m.knownMeeple.Add(asInt);
                    }
                }
                if (dataController.data.meepRelations.Count > i ) {
                    string[] sss = dataController.data.meepRelations[i].Split(',');
                    for (int ss = 0; ss < sss.Length; ss++) {
                        int asInt = -1;
                        int.TryParse(sss[ss], out asInt);
                        m.relations.Add(asInt);
                    }
                }
                if (dataController.data.meepCarriedFood.Count > i) {
                    m.carriedFood = dataController.data.meepCarriedFood[i];
                }
                if (dataController.data.meepCarriedMedicals.Count > i) {
                    m.medicalSupplies = dataController.data.meepCarriedMedicals[i];
                }
                if (dataController.data.meepSocial.Count > i) {
                    m.socialTrait = dataController.data.meepSocial[i];
                }
                if (dataController.data.meepConfidence.Count > i) {
                    m.confidenceTrait = dataController.data.meepConfidence[i];
                }
                if (dataController.data.meepStrength.Count > i) {
                    m.strengthTrait = dataController.data.meepStrength[i];
                }
                if (dataController.data.meepWorkEthic.Count > i) {
                    m.workEthic = dataController.data.meepWorkEthic[i];
                }
                // A trait value of -1 marks an empty trait slot.
                if (dataController.data.meepTrait1.Count > i && dataController.data.meepTrait1[i] != -1) {
                    m.miscTraits.Add (dataController.data.meepTrait1[i]);
                }
                if (dataController.data.meepTrait2.Count > i && dataController.data.meepTrait2[i] != -1) {
                    m.miscTraits.Add(dataController.data.meepTrait2[i]);
                }
                // now to spawn any injuries onto them
                if (dataController.data.meepInjuryType.Count > i) {
                    // An empty injury string ends this meeple's setup with continue. The injury
                    // block is the last step, so nothing else is skipped.
                    if (dataController.data.meepInjuryType[i] == string.Empty) {
                        continue;
                    }
                    string typeToParse = dataController.data.meepInjuryType[i];
                    string typePlacementX = dataController.data.meepInjuryPlacement[i];
                    string typePlacementY = dataController.data.meepInjuryPart[i];
                    string typeProgress = dataController.data.meepInjuryProgress[i];
                    string typeHealing = dataController.data.meepInjuryHealing[i];
                    string typeInfected = dataController.data.meepInjuryInfected[i];
                    // The six strings are parallel, with one comma-separated entry per injury.
                    // Index t is read from all of them, so a placement, part, progress or flag
                    // string with fewer entries than the type string throws into the outer catch.
                    string[] typeSplit = typeToParse.Split(',');
                    string[] typePlacementXSplit = typePlacementX.Split(',');
                    string[] typePlacementYSplit = typePlacementY.Split(',');
                    string[] typeProgressSplit = typeProgress.Split(',');
                    string[] typeHealingSplit = typeHealing.Split(',');
                    string[] typeInfectedSplit = typeInfected.Split(',');
                    for (int t = 0; t < typeSplit.Length; t ++) {
                        int theInt = -1;
                        int xInt = -1;
                        int yInt = -1;
                        int progInt = -1;
                        bool healingBool = false;
                        bool infectedBool = false;
                        int.TryParse(typeSplit[t], out theInt);
                        int.TryParse(typePlacementXSplit[t], out xInt);
                        int.TryParse(typePlacementYSplit[t], out yInt);
                        int.TryParse(typeProgressSplit[t], out progInt);
                        bool.TryParse(typeHealingSplit[t], out healingBool);
                        bool.TryParse(typeInfectedSplit[t], out infectedBool);
                        // Failed parses yield 0 rather than -1, so this check drops only entries
                        // that were saved literally as -1.
                        if (theInt != -1 && xInt != -1 && yInt != -1 && progInt != -1) {
                            // The part value (yInt) selects the outer injuries list and the
                            // placement value (xInt) selects the inner one. Note the constructor's
                            // argument order: progress, type, part, placement.
                            injury loadedInjury = new injury (progInt, theInt, yInt, xInt);
                            loadedInjury.healing = healingBool;
                            loadedInjury.infected = infectedBool;
                            m.injuries[yInt][xInt].Add(loadedInjury);
                        }
                    }
                }
            } catch {
                Debug.LogError("!!!ERROR!!! Could not load one of the saved meeple, something went wrong");
            }
        }
    }

    /// <summary>
    /// Reads every mob* list at index i, with no Count check except on mobID. Unlike most loaders,
    /// it has no try/catch.
    /// </summary>
    async void spawnLoadedMobs () {
        if (dataController.data.mobcord.Count < 1) {
            return;
        }
        for (int i = 0; i < dataController.data.mobcord.Count; i++) {
            cord c = new cord (dataController.data.mobcord[i]);
            Vector3 vector3 = getCellPosition(c.x, c.y, c.z);
            vector3.z -= 0.005f;
            int type = dataController.data.mobType[i];
            GameObject g = (GameObject)Instantiate(mobPrefab, vector3, Quaternion.identity, mainObjectParent);
            mob m = g.GetComponent<mob>();
            // A mobID list shorter than mobcord leaves newID at -1. The saved type is then used in
            // its place.
            int newID = -1;
            // check if new type
            if (dataController.data.mobID.Count > i) {
                newID = dataController.data.mobID[i];
            }
            // if this mob was from an old save file which had mobs spawned as type which refferenced mobIDs directly instead of an index
            if (newID == -1) {
                newID = type;
            }
            // The saved stats are assigned after generation, so they take precedence over any
            // values generateMobFromID sets for the same fields.
            m.generateMobFromID (newID);
            m.p = c;
            m.happiness = dataController.data.mobMood[i];
            m.oxygen = dataController.data.mobOxygen[i];
            m.hunger = dataController.data.mobHunger[i];
            m.suited = dataController.data.mobSuited[i];
            m.health = dataController.data.mobHealth[i];
            m.alliance = dataController.data.mobAlliance[i];
            m.setTransparency ();
        }
    }

    /// <summary>
    /// Each saved gas cell is paired with the type at the same index. A failure partway through
    /// keeps the gasses already spawned.
    /// </summary>
    async void loadGasses () {
        try {
            for (int i = 0; i < dataController.data.gasses.Count; i++) {
                gas.spawn(new cord (dataController.data.gasses[i]), dataController.data.gasType[i]);
            }
        } catch {
            Debug.LogError( "!!! ERROR !!! failed to load environmental gasses");
        }
    }

    async void loadRooms () {
        try {
            // Rooms and areas are rebuilt first, so that roomOxygen and rooms exist before the
            // saved oxygen is copied into them.
            assembleRooms();
            assembleAreas ();
            for (int i = 0; i < dataController.data.roomOxygen.Count; i++) {
                if (i >= roomOxygen.Count) {
                    runTimeLog.self.log("!!! ERROR !!! room oxygen mismatch, stored incorrectly");
                    break;
                }
                roomOxygen[i] = dataController.data.roomOxygen[i];
                // Oxygen is capped at 100 per entry of the room. For example, a 12-entry room
                // saved with 1500 is restored with 1200.
                if (roomOxygen[i] > (rooms[i].Count * 100)) {
                    roomOxygen[i] = rooms[i].Count * 100;
                }
            }
            for (int i = 0; i < dataController.data.channel.Count; i++) {
                // channelID is indexed [z, x, y, saved channel ID] and holds the group ID. It must
                // be filled before assembleChannels runs. The loop below then indexes channels,
                // channelAmount and channelMax by the same group index i.
                channelID[dataController.data.channel[i].z, dataController.data.channel[i].x, dataController.data.channel[i].y, dataController.data.channelID[i]] = dataController.data.channelGroupID[i];
            }
            assembleChannels ();
            for (int i = 0; i < dataController.data.channelAmounts.Count; i++) {
                string[] as_string = dataController.data.channelAmounts[i].Split(',');
                int[] as_int = new int[as_string.Length];
                for (int ii = 0; ii < as_string.Length; ii++) {
                    int.TryParse(as_string[ii], out as_int[ii]);
                }
                // This loop runs over the live channel's entries, not over the saved string. A
                // saved string with fewer values throws into the catch. Each value is clamped to
                // channelMax; unparsable values become 0.
                for (int ii = 0; ii < channels[i].Count; ii++) {
                    channelAmount[i][ii] = as_int[ii];
                    if (channelAmount[i][ii] > channelMax[i][ii]) {
                        channelAmount[i][ii] = channelMax[i][ii];
                    }
                }
            }
        } catch {
            Debug.LogError("!!!ERROR!!! Could not load channels correctly, something went wrong");
            // Logs each saved amount string next to the current live amounts for that index, so a
            // mismatch can be compared.
            for (int i = 0; i < dataController.data.channelAmounts.Count; i++) {
                Debug.Log(dataController.data.channelAmounts[i]);
                string as_String = string.Empty;
                if (channelAmount.Length > i) {
                    for (int ii = 0; ii < channelAmount[i].Count; ii++) {
                        as_String += channelAmount[i][ii].ToString() + ",";
                    }
                }
                Debug.Log(as_String);
            }
        }
    }

    async void loadBulkheads () {
        try {
            for (int i = 0; i < dataController.data.bulkhead.Count; i ++) {
                int index = -1;
                // A saved bulkhead with no matching live bulkhead is skipped. An index past the
                // end of clearance stops the whole loop.
                index = bulkheads.IndexOf(new cord(dataController.data.bulkhead[i]));
                if (index!=-1) {
                    if (index < clearance.Count) {
                        clearance[index] = new int[meeple.roles.Length];
                        for (int ii = 0; ii < dataController.data.clearances[i].Length; ii++) {
                            // Each character of the clearance string is one role's level. For
                            // example, "0120" gives roles 0..3 levels 0, 1, 2 and 0. A non-digit
                            // character makes int.Parse throw, which aborts the remaining
                            // bulkheads.
                            clearance[index][ii] = int.Parse(new string(dataController.data.clearances[i][ii], 1));
                        }
                    } else {
                        break;
                    }
                }
            }
        } catch {
            Debug.LogError("!!!ERROR!!! Could not load clearance levels, something went wrong");
        }
    }

    async void loadInventory () {
        try {
            // Storage is reset and recomputed before editItem restores each saved item count.
            inventory.storage = 0;
            inventory.self.updateStorage();
            for (int i = 0; i < dataController.data.inventory.Length; i++) {
                if (i >= inventory.inv.Length) {
                    Debug.LogError("!!! ERROR !!! resources stored incorrectly (too many IDs)");
                    break;
                }
                inventory.editItem(i, dataController.data.inventory[i], false);
            }
            for (int i = 0; i < dataController.data.areaMinerals.Count; i++) {
                // In areaMinerals, x is the mineral and y is the asteroid area. Richness is added
                // only when a new mineral is added, which keeps the two per-area lists aligned
                // index for index.
                if (!asteroidResources[dataController.data.areaMinerals[i].y].Contains(dataController.data.areaMinerals[i].x)) {
                    asteroidResources[dataController.data.areaMinerals[i].y].Add(dataController.data.areaMinerals[i].x);
                    asteroidRichness[dataController.data.areaRichness[i].y].Add(dataController.data.areaRichness[i].x);
                }
            }
            for (int i = 0; i < dataController.data.manufactureRequests.Length; i++) {
                // Only as many manufacturing entries are copied as the live arrays hold. The
                // minimum and mode arrays are assumed to be at least that long.
                if(inventory.manufacturingRequest.Length > i) {
                    inventory.manufacturingRequest[i] = dataController.data.manufactureRequests[i];
                    inventory.manufacturingMinimum[i] = dataController.data.manufactureMinimums[i];
                    inventory.manufacturingMode[i] = dataController.data.manufactureMode[i];
                }
            }
        } catch {
            Debug.LogError("!!!ERROR!!! Could not load tickets and resources, something went wrong");
        }
    }
	
	async void loadShips () {
        try {
            // Trade ships load before the station's own ships spawn. Either call failing skips any
            // that remain.
            trader.self.loadTradeShips();
            shipHandler.self.spawnStationShips();
        } catch {
            Debug.LogError( "!!!ERROR!!! Could not load ships, something went wrong");
        }
    }

    async void loadBombers () {
        // This repeats the caller's bomber check, so the loader is also safe to call directly.
        if (dataController.data.numberOfBombers > 0) {
            bomberHandler.self.spawnBombers(dataController.data.numberOfBombers, dataController.data.bomberHealth, dataController.data.bomberTimer, dataController.data.bomberDirection);
        }
    }

    async void loadResearch () {
        // Tech progress is keyed by list index. Indices with no tech are skipped, and progress is
        // capped at the tech's length.
        builderUI.researchAssigned = dataController.data.researchAssigned;
        for (int i = 0; i < dataController.data.researchProgress.Count; i++) {
            if (builderUI.techs.ContainsKey(i)) {
                builderUI.techs[i].progress = dataController.data.researchProgress[i];
                if (builderUI.techs[i].progress > builderUI.techs[i].length) {
                    builderUI.techs[i].progress = builderUI.techs[i].length;
                }
            }
        }
    }

    async void spawnOtherStationsLoaded () {
        // Starts the idle logic clock. It then marks the body that each previously saved station
        // occupies, using that station's file name.
        startIdleLogicClock();
        for (int i = 0; i < dataController.previousStations.Count; i ++) {
            planetHandler.systemLocations[dataController.previousStations[i].systemLocation].bodies[dataController.previousStations[i].systemBody].occupant = 1;
            planetHandler.systemLocations[dataController.previousStations[i].systemLocation].bodies[dataController.previousStations[i].systemBody].occupantName=dataController.previousStations[i].stationFileName;
        }
    }

    async void tutorialCheck () {
        tutorial.doingTutorial = dataController.data.doingTutorial;
        tutorial.node = dataController.data.tutorialProgress;
        // Regeneration happens only on a node that is a multiple of 100 while the tutorial is
        // active. Node 0 or 200 rebuilds the fixed tutorial system; node 150 does not.
        if (tutorial.node % 100 == 0 && tutorial.doingTutorial == true) {
            Debug.Log ("generating");
            planetHandler.generateNewSystem (0, 8);
            dataController.data.stationName = "Tutorial Station";
            dataController.data.stationFileName = "0";
            dataController.data.systemName = "Vacarro";
            dataController.data.systemLocation = 3;
            dataController.data.systemBody = 0;
            // The station name and file name are written to both data and maindata. The body at
            // location 3, index 0 is marked occupied with file name "0" before the system is
            // generated from the locations.
            dataController.maindata.currentStation = dataController.data.stationFileName;
            dataController.maindata.currentStationName = dataController.data.stationName;
            planetHandler.systemLocations[3].bodies[0].occupant = 1;
            planetHandler.systemLocations[3].bodies[0].occupantName = "0";
            planetHandler.self.generateSystemFromLocations ();
            FactionHandler.GenerateMainFactions ();
        }
        // Runs on every load, whether or not the system was regenerated.
        tutorial.tutorialCheck();
    }

    async void campaignCheck () {
        Debug.Log ("Campaign checking");
        Campaign.doingCampaign = dataController.data.campaign;
        Campaign.Flag = dataController.data.campaignFlag;
        Campaign.FlagTimer = dataController.data.campaignFlagTimer;
        Campaign.custom = dataController.data.campaignCustom;
        Campaign.stored = dataController.data.campaignStored;
        // An active campaign that still has flag 0 fires TriggerFlag(0, 1). ShowGoal runs in every
        // case.
        if (Campaign.doingCampaign == true && Campaign.Flag == 0) {
            Debug.Log ("Campaign flag == 0 triggering");
            Campaign.TriggerFlag (0, 1);
        }
        Campaign.ShowGoal ();
    }

    IEnumerator startLoadingMission () {
        // Waits one frame before loading.
        yield return null;
        if (dataController.data.inventory.Length > 1) {
            // The inventory loader runs only when more than one saved entry exists.
            loadInventory();
        }
        loadShips();
        if (dataController.data.meeprole.Count > 0) {
            // The meeples must exist before updateHierarchy runs, which the comment on the next
            // line ties to the crew's officer posts.
            spawnLoadedMeeples(); 
        }
        builderUI.self.updateHierarchy(); //the officer posts of the loaded crew
        if (dataController.data.gasses.Count > 0) {
            loadGasses();
        }
        if (dataController.data.numberOfBombers > 0) {
            loadBombers();
        }
        if (dataController.data.channel.Count > 0) {
            loadRooms ();
        }
        actualTimestamp = dataController.data.actualTimestamp;  // this needs to be after meeple sleep states loaded
        if (dataController.data.bulkhead.Count > 0) {
            // Clearances can attach only to bulkheads found in the live bulkheads list.
            loadBulkheads();
        }
        if (dataController.data.mobcord.Count > 0) {
            spawnLoadedMobs ();
        }
        loadResearch ();
        // Runs last among the world loaders. The tutorial check can regenerate the system, and the
        // campaign state is applied after that.
        spawnOtherStationsLoaded();
        tutorialCheck();
        campaignCheck ();
    }
}
