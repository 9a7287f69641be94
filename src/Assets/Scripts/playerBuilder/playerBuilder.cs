using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

public partial class playerBuilder : MonoBehaviour
{
    // Game Trigger
    IEnumerator eventTimer() {
        eventClock ++;
        yield return new WaitForSeconds(1);
        if (eventClock > 300 && !tutorial.doingTutorial) {
            eventClock = 0;
            if (Campaign.doingCampaign && Campaign.Flag < 100) {
                StartCoroutine(eventTimer());
                yield break;
            }
            if (Random.Range(0,4) == 0 && !startingBlueprint) {
                List<int> decisionTree = new List<int>();
                
                // safe encounters
                if (Random.Range(0,3)==0) {
                    decisionTree.Add(0); //space bugs
                    decisionTree.Add(3); //lost robots
                    decisionTree.Add(1); //bugs + outlaw
                    decisionTree.Add(2); //bugs + bounty hunter

                    if (builderUI.GetRenown() > 100) {
                        decisionTree.Add(20); //big bugs
                        decisionTree.Add(21); //big bugs + outlaw
                        decisionTree.Add(22); //big bugs + bounty hunter
                        decisionTree.Add(23); //big bugs + lost robots
                    }

                }
                // special encounters
                if (Random.Range(0,100)==0) {
                    decisionTree.Add(100); //stranded humans
                }
                if (Random.Range(0,200)==0) {
                    decisionTree.Add(101); //mayday
                }
                if (Random.Range(0,200)==0) {
                    decisionTree.Add(102); //avision crew
                }

                int totalMeep = 0;
                if (FactionHandler.Factions.Count > 3)
                {
                    for (int i = 0; i < FactionHandler.Factions[3].Stations.Count; i++)
                    {
                        totalMeep += FactionHandler.Factions[3].Stations[i].meepName.Count;
                    }
                }


                // wealthy station
                int tributeAmount = builderUI.credits / 10;
                if (tributeAmount < 500)
                {
                    tributeAmount = 500;
                }
                int alliance = FactionHandler.Factions.Count > 3?FactionHandler.Factions[3].Alliance:100;
                if (builderUI.GetRenown() > 100) {
                    if (dataController.data.gameFlags[0] == 1) {
                        if (alliance < 10) {
                            if (totalMeep >= 20 )
                                decisionTree.Add(10); //strong army
                        } else if (alliance < 20) {
                            if (totalMeep >= 10 )
                                decisionTree.Add(11); //trader went rogue
                        } else if (alliance < 40) {
                            if (totalMeep >= 5 )
                                decisionTree.Add(12); //pirates
                        }
                            

                    } else if (dataController.data.gameFlags[0] == 0) {
                        if (builderUI.credits > (tributeAmount)) {
                            decisionTree.Add(9); //traders
                        } 
                    } else if (dataController.data.gameFlags[0] == 2) {
                        if (builderUI.credits > tributeAmount) {
                            decisionTree.Add(8); //ultimatum
                        } 
                    }
                }




                //non-human factions (is your station strong enough)

                for (int i = 0; i < 3; i++)
                {
                    if (FactionHandler.Factions[i].Alliance < 10+FactionHandler.Factions[i].Personality * 10) {
                        int station = 0;
                        for (int e = 0; e < FactionHandler.Factions[i].Stations.Count; e++) {
                            station += FactionHandler.Factions[i].Stations[e].meepName.Count;
                        }
                        if (station > 10) {
                            decisionTree.Add(13+i);
                        }
                    }
                }

                if (decisionTree.Count > 0) {
                    int decision = decisionTree[0]; 
                    if (decisionTree.Count > 1) {
                        decision = decisionTree[Random.Range(0,decisionTree.Count)];
                    }
                    int amount = Random.Range(5,12);
                    cord edge = randomEdgeCord();

                    switch (decision)
                    {
                        case 0:
                            FirstSquidcheck();
                            for (int i = 0; i < amount; i++) {
                                spawnMob(0, edge);
                            }
                            break;
                        case 1:
                            FirstSquidcheck();
                            for (int i = 0; i < amount; i++) {
                                spawnMob(1, edge);
                            }
                            break;
                        case 2:
                            FirstSquidcheck();
                            for (int i = 0; i < amount; i++) {
                                spawnMob(2, edge);
                            }
                            break;
                        case 3:
                            FirstSquidcheck();
                            for (int i = 0; i < amount; i++) {
                                spawnMob(3, edge);
                            }
                            break;
                        case 4:
                            //scallywags
                            break;
                        case 5:
                            //god wraith
                            break;
                        case 6:
                            //frost giant
                            break;
                        case 7:
                            //star burn
                            break;
                        case 8:
                            EventSystemHandler.self.args = new string[] { tributeAmount.ToString() } ;
                            EventSystemHandler.LoadEvent("WeDemandTribute1");
                            break;
                        case 9:
                            EventSystemHandler.self.args = new string[] { tributeAmount.ToString() } ;
                            EventSystemHandler.LoadEvent("WeDemandTribute0");
                            break;
                        case 10:
                            amount = 2 + (totalMeep /5);
                            for (int i = 0; i < amount; i++) {
                                spawnMob(5, edge);
                            }

                            break;
                        case 11:
                            trader.self.spawnTrader(3, 2);
                            break;
                        case 12:
                            bomberHandler.self.spawnBombers(Random.Range(1, 1 + (totalMeep / 10)));
                            break;
                        case 13:
                            trader.self.spawnTrader(0, 2);
                            break;
                        case 14:
                            trader.self.spawnTrader(1, 2);
                            break;
                        case 15:
                            trader.self.spawnTrader(2, 2);
                            break;

                        case 20:
                            FirstBigSquidcheck();
                            amount = Random.Range(3,8);
                            for (int i = 0; i < amount; i++) {
                                spawnMob(10, edge);
                            }
                            break;
                        case 21:
                            FirstBigSquidcheck();
                            amount = Random.Range(3,8);
                            for (int i = 0; i < amount; i++) {
                                spawnMob(11, edge);
                            }
                            break;
                        case 22:
                            FirstBigSquidcheck();
                            amount = Random.Range(3,8);
                            for (int i = 0; i < amount; i++) {
                                spawnMob(12, edge);
                            }
                            break;
                        case 23:
                            FirstBigSquidcheck();
                            amount = Random.Range(3,8);
                            for (int i = 0; i < amount; i++) {
                                spawnMob(13, edge);
                            }
                            break;
                        case 100:
                            EventSystemHandler.LoadEvent("Stranded");
                            break;
                        case 101:
                            EventSystemHandler.LoadEvent("Mayday0");
                            break;
                        case 102:
                            EventSystemHandler.LoadEvent("Mayday1");
                            break;
                        default:
                            break;
                    }
                }


            }
        }


        StartCoroutine(eventTimer());
    }



    public cord randomEdgeCord() {
        
        int x = Random.Range(0,64);
        int y = Random.Range(0,64);
        int z = Random.Range(6,10);


        int edge = Random.Range(0,4);

        if (edge == 0) {
            x = 0;
        } else if (edge == 1) {
            y = 0;
        } else if (edge == 2) {
            x = 63;
        } else if (edge == 3) {
            y = 63;
        }

        cord randomEdgeCord = new cord(x,y,z);
        return randomEdgeCord;
    }

    public void spawnMob(int id, cord pos) {
        Vector3 spawnPos = getCellPosition(pos.x, pos.y, pos.z);
        spawnPos.z -= .005f;
        GameObject newMob = Instantiate(mobPrefab, spawnPos, Quaternion.identity, mainObjectParent);
        mob newMobComp = newMob.GetComponent<mob>();
        newMobComp.p = pos;
        newMobComp.generateMobFromID(id);
        newMobComp.setTransparency();
    }
    public mob spawnAndReturnMob (int id, cord pos)
    {
        Vector3 spawnPos = getCellPosition(pos.x, pos.y, pos.z);
        spawnPos.z -= .005f;
        GameObject newMob = Instantiate(mobPrefab, spawnPos, Quaternion.identity, mainObjectParent);
        mob newMobComp = newMob.GetComponent<mob>();
        newMobComp.p = pos;
        newMobComp.generateMobFromID(id);
        newMobComp.setTransparency();
        return newMobComp;
    }

    public static cord getRandomTile() {
        //grabs a random tile within the station living space
        if (rooms.Count>0) {
            int rand = Random.Range(0, rooms.Count - 1);
            if (rooms[rand].Count==0) {
                //get each room that has interior
                List<int> validRooms = new List<int>();
                for(int i = 0; i < rooms.Count; i++) {
                    if (rooms[i].Count > 0) {
                        validRooms.Add(i);
                    }
                }
                //if there is any
                if (validRooms.Count > 0) {
                    //pick a room
                    rand = validRooms[Random.Range(0, validRooms.Count - 1)];
                }
            }
            //if the room chosen [or selected] has interior
            if (rooms[rand].Count > 0) {
                //get the room
                int rand2 = Random.Range(0, rooms[rand].Count - 1);
                //return the tile
                return new cord(rooms[rand][rand2]);
            }
        }
        
        //else return a null cord
        return new cord(-1, -1, -1);
    }

    public static cord getRandomFreeTile()
    {
        //grabs a random unfilled tile within the station living space
        List<cord> freeTiles = new List<cord>();
        //if there are any rooms
        if (rooms.Count > 0)
        {
            //look at each room
            for (int i = 0; i < rooms.Count; i++)
            {
                //if the room has any tiles
                if (rooms[i].Count > 0)
                {
                    //look at each tile
                    for (int e = 0; e < rooms[i].Count; e++)
                    {
                        //if the tile is empty
                        if (itemID[rooms[i][e].z, rooms[i][e].x, rooms[i][e].y] == 0)
                        {
                            //add it to the list of empty tiles
                            freeTiles.Add(rooms[i][e]);
                        } else if (builderUI.walkableFurniture.Contains(itemID[rooms[i][e].z, rooms[i][e].x, rooms[i][e].y]))
                        {
                            freeTiles.Add(rooms[i][e]);
                        }
                    }
                }
            }
        }

        //if there are any empty tiles
        if (freeTiles.Count > 0)
        {
            //pick one at random
            return freeTiles[Random.Range(0, freeTiles.Count - 1)];
        }

        //else return a null cord
        return new cord(-1, -1, -1);
    }

    // Ambient Events

    IEnumerator meteorClock() {
        yield return new WaitForSeconds(1);
        if (loading == false && planetHandler.systemLocations[3].bodies[0].meteors && jobTasking) {
            meteorTimer += 10;
            if (!meteorShower && meteorTimer > 1200) {
                startMeteorShower(5+(difficulty*4));
                meteorTimer = 0;
                meteorText.SetActive(true);
            } else if (meteorTimer == 1170) {
               AudioHandler.self.newSoundtrack((AudioClip)Resources.Load("Audio/tracks/METEORS"), true);
            }
        }
        StartCoroutine(meteorClock());

        builderUI.self.updateRenown(true);
    }

    public void startMeteorShower(int num)
    {
        meteorCoroutine = meteorDoom(num);
        StartCoroutine(meteorCoroutine);
    }

    IEnumerator meteorDoom(int length) {
        int amount = 0;
        while (amount < length) {
            yield return new WaitForSeconds(Random.Range(0.4f,3.1f));
            //if there are interior cells
            if (rooms.Count>0) {

                int rand = Random.Range(0, rooms.Count - 1);
                if (rooms[rand].Count==0) {
                    //get each room that has interior
                    List<int> validRooms = new List<int>();
                    for(int i = 0; i < rooms.Count; i++) {
                        if (rooms[i].Count > 0) {
                            validRooms.Add(i);
                        }
                    }
                    //if there is any
                    if (validRooms.Count > 0) {
                        //pick a room
                        rand = validRooms[Random.Range(0, validRooms.Count - 1)];
                    }
                }
                //if the room chosen [or selected] has interior
                if (rooms[rand].Count > 0) {
                    //get the room
                    int rand2 = Random.Range(0, rooms[rand].Count - 1);

                    int x = Random.Range(-2,3);
                    int y = Random.Range(-2,3);
                    cord meteorPos = new cord(rooms[rand][rand2], x, y, 0);
                    //spawn a meteor at the cord
                    builderUI.self.spawnMeteor(meteorPos);
                }
            }
            amount++;
        }    
        tutorial.triggerNode(106, 107);
        meteorText.SetActive(false);
    }

    public void runningReset()
    {
        Debug.Log("Running Reset");

        tutorial.node = 0;
        tutorial.nextNode = 0;
        tutorial.stuff = 0;
        meepleAnimator.self.clearCoroutines();

        //clear these lists
        privateBed.Clear();
        beds.Clear();
        bulkheads.Clear();
        largeTurret.Clear();
        largeTurretReady.Clear();
        clearance.Clear();
        airlocks.Clear();
        docks.Clear();
        dockStatus.Clear();
        seating.Clear();
        pillboxes.Clear();
        crates.Clear();
        hyperdrives.Clear();
        relays.Clear();
        cutoffItems.Clear();
        foodSources.Clear();
        bathrooms.Clear();
        bins.Clear();
        suits.Clear();
        medicalSupplies.Clear();
        medicalBeds.Clear();
        oreDetectors.Clear();
        desks.Clear();
        shieldGenerators.Clear();

        consumptives.Clear();
        builderUI.refineries.Clear();
        builderUI.smelters.Clear();
        builderUI.kitchens.Clear();
        builderUI.researchers.Clear();
        builderUI.crushers.Clear();
        builderUI.smelters.Clear();
        builderUI.filters.Clear();

        startingCrewListItem.crewListItems.Clear();
        shipHandler.shipObjects.Clear();
        producingItems.Clear();
        otherstations.Clear(); //startIdleLogicClock adds the other stations anew at each load
        MapMarker.ClearMarkers();

        for (int i = 0; i < asteroidResources.Length; i++)
        {
            asteroidResources[i] = new List<int>();
            asteroidRichness[i] = new List<int>();
        }

        for (int i = 0; i < lineRens.Count; i++)
        {
            if (lineRens[i] == null)
            {
                lineRens.Clear();
                break;
            }
        }

        IDictionaryEnumerator locators = builderUI.techs.GetEnumerator();
        builderUI.researchAssigned = -1;
        while (locators.MoveNext())
        {
            int techindex = (int)locators.Key;
            builderUI.techs[techindex].progress = 0;
        }

        cellID = new int[32, 64, 64];
        roomID = new int[32, 64, 64];
        LwallID = new int[32, 64, 64];
        RwallID = new int[32, 64, 64];
        CwallID = new int[32, 64, 64];

        channelID = new int[32, 64, 64, channelID.GetLength(3)];

        stationValue = 0;
        roomOxygen.Clear();
        roomIsRecreational.Clear();
        roomIsBreached.Clear();
        rooms.Clear();

        itemID = new int[32,64,64];
        itemRotation = new  int[32,64,64];
        breachedTile = new bool[32,64,64];
        itemRens = new SpriteRenderer[32,64,64];
        tiles = new GameObject[32,64,64];
        items = new GameObject[32,64,64];
        jobTiles = new GameObject[32,64,64];
        powerIcons = new GameObject[32,64,64];
        scaffold = new GameObject[32,64,64];

        tileRens = new SpriteRenderer[32,64,64];
        LwallRens = new SpriteRenderer[32,64,64];
        RwallRens = new SpriteRenderer[32,64,64];
        CwallRens = new SpriteRenderer[32,64,64];
        scaffoldRens = new SpriteRenderer[32,64,64];
        jobRens = new SpriteRenderer[32,64,64];

        //meeple reset
        meeple.laser.Clear();
        mob.lasers.Clear();

        meeple.jobs = new Dictionary<cord, List<job>>[meeple.roles.Length];
            for (int i = 0; i < meeple.jobs.Length; i++)
                meeple.jobs[i] = new Dictionary<cord, List<job>>();

        for (int i = 0; i < meeple.meeps.Count; i++)
        {
            if (meeple.meeps[i] != null)
            {
                Destroy(meeple.meeps[i].gameObject);
            }

        }

        for (int i = 0; i < mob.mobs.Count; i++)
        {
            if (mob.mobs[i] != null)
            {
                Destroy(mob.mobs[i].gameObject);
            }

        }

        for (int i = 0; i < gas.gasses.Count; i++)
        {
            if (gas.gasses[i] != null)
            {
                Destroy(gas.gasses[i].gameObject);
            }

        }
        gas.gasses.Clear();
        meeple.meeps.Clear();
        mob.mobs.Clear();

    }

    public async void startLoadSequence() {

        loading = true;
        instanceCount = 0;
        Debug.Log("starting load sequence");

        await Task.Delay(1); //wait for roleCall.self.CheckRole() to run under dontdestroy
                                
        Debug.Log("loading misc stats");
        LoadMiscStats();
        runningReset(); //clear the last station's lists and fill asteroidResources, as TA's LoadingCoroutine does
        if (!jobTasking) inventory.self.setNewGameInv(difficulty); //a new game's starting blueprint: credits by difficulty (as ReCaller's load does)
        Debug.Log("loading planet data");
        LoadPlanetData(); //wouldn't work on planetHandler instance

        LoadFactionData();
        await Task.Delay(1); //for locHandler to place planets

        Debug.Log("loading camera and events");
        LoadCameraAndEvents(); //wouldn't work on Camera instance

        LoadTiles();
        LoadItems();
        LoadAirlockData();
        LoadJobData();
        StartCoroutine(startLoadingMission()); //meeple, mobs, gasses, rooms and channels, inventory, ships, bombers, research
        LoadClearances();
        LoadIdleLogics();

        TutorialCheck();
        CampaignCheck();
        loading = false;
        CameraController.self.loading = false;
    }

    public static int GetRoomOxygenPercentage(int id)
    {
        int roomO2 = 0;

        if (id < roomOxygen.Count && id < rooms.Count && roomOxygen[id] > 0 && rooms[id].Count > 0 && roomOxygen[id] > 0)
            roomO2 = roomOxygen[id] / rooms[id].Count;
        return roomO2;
    }
    private void CheckVersion()
    {
        if (!tutorial.doingTutorial && dataController.maindata.version * 1000 + dataController.maindata.major * 100 + dataController.maindata.minor < titleUI.major * 100 + titleUI.minor)
        {
            newPatchDialog.SetActive(true);
        }
    }

    private void LoadMiscStats()
    {
        placingType = 0;
        placingNumber = 0;
        placing = false;

        difficulty = dataController.maindata.difficulty;
        pirateDanger = dataController.data.pirateDanger;
        climateDanger = dataController.data.climateDanger;
        trader.tradeBonus = dataController.data.tradeBonus;

        mapResources = new int[dataController.data.mapResources.Length];
        for (int i = 0; i < dataController.data.mapResources.Length; i++)
        {
            mapResources[i] = dataController.data.mapResources[i];
        }
        builderUI.renown = dataController.data.renown;
        builderUI.credits = dataController.data.credits;
        builderUI.self.updateCredits();
        builderUI.self.updateRenown(false);
        hyperCharge = dataController.data.hyperCharge;
        shieldPower = dataController.data.shieldCharge;
        chargingHyperdrive = dataController.data.hyperCharging;
    }

    private void LoadPlanetData()
    {
        //try generating the new system
         try
         {
			if (jobTasking || tutorial.doingTutorial)
			{
				 planetHandler.self.generateSystemFromLocations();
			}
            dataController.maindata.location = dataController.data.systemLocation;
            dataController.maindata.body = dataController.data.systemBody;
        }
         catch
         {
             Debug.LogError("!!!ERROR!!! something went wrong trying to generate system from data locations");
         }
    }

    private void LoadCameraAndEvents()
    {
        //try setting the layer and events
        try
        {
            //set the cameras layer to whatever it was then
            Vector3 camPos = CameraController.self.mainCamera.transform.position;
            camPos.y = 26+zdiff*dataController.data.lastLayer;
            CameraController.self.mainCamera.transform.position = camPos;
            setLayer(dataController.data.lastLayer);

            CameraController.self.loading = true;

            //load the events timers to remember how close you were
            meteorTimer = dataController.data.meteorTimer;
            eventClock = dataController.data.eventClock;
        }
        catch
        {
            Debug.LogError("!!!ERROR!!! something went wrong trying to load. Likely the locHandler has not been initialised");
        }
    }

#if OTHER_SAVE_LAYOUT //loaders written against another save and meeple layout; the DataController piece loads what dataController.saveGameData writes (README)
    private async void LoadMeeple()
    {
        await Task.Delay(1);
        Debug.Log("loading meeple async");
        //copy over meeple
        for (int i = 0; i < dataController.data.meeps.Length; i++)
        {
            int job = System.Array.IndexOf(meeple.roles, dataController.data.meepJobs[i]);
            cord pos = new cord(dataController.data.meepX[i], dataController.data.meepY[i], dataController.data.meepZ[i]);

            GameObject newMeeple = Instantiate(meepObj, getCellPosition(pos), Quaternion.identity, mainObjectParent);
            meeple meepleComp = newMeeple.GetComponent<meeple>();

            meepleComp.gameObject.SetActive(!tutorial.doingTutorial);
            Vector3 camPos = CameraController.self.mainCamera.transform.position;
            camPos.x = newMeeple.transform.position.x;
            camPos.y = newMeeple.transform.position.y;
            CameraController.self.mainCamera.transform.position = camPos;

            meepleComp.p = pos;

            meepleComp.FirstName = dataController.data.meepNames1[i];
            meepleComp.SecondName = dataController.data.meepNames2[i];
            meepleComp.Gender = dataController.data.meepGenders[i];

            meepleComp.AppendToNameStrings();

            meepleComp.headID = dataController.data.meeps[i];
            meepleComp.bodyID = System.Math.Abs(dataController.data.meeps[i] - 1);
            meepleComp.AccessoryID = 0;
            meepleComp.BirthCode = dataController.data.meepBCode[i];
            meepleComp.GainTrait(dataController.data.meepTraits[i], true);
            if (job < 0) {
                job = 0;
            }
            meepleComp.mrole = meeple.roles[job];
            meepleComp.oxygen = dataController.data.meepOxy[i];
            meepleComp.temp = dataController.data.meepTemp[i];
            meepleComp.water = dataController.data.meepWater[i];
            meepleComp.energy = dataController.data.meepFood[i];
            meepleComp.XP = dataController.data.meepXP[i];
            meepleComp.ZColor = dataController.data.meepClr[i];

            meepleComp.hyperRev = dataController.data.meepHyper[i];

            meepleComp.recalculateBrutalityLevel();

            //must be last
            meeple.meeps.Add(meepleComp);
            
        }
    }

    private async void LoadMobs()
    {
        await Task.Delay(1);
        Debug.Log("loading mobs async");
        //copy over mobs
        for (int i = 0; i < dataController.data.mobs.Length; i++)
        {
            cord pos = new cord(dataController.data.mobX[i], dataController.data.mobY[i], dataController.data.mobZ[i]);
            Vector3 spawnPos = getCellPosition(dataController.data.mobX[i], dataController.data.mobY[i], dataController.data.mobZ[i]);
            spawnPos.z -= 0.005f;
            GameObject newMob = Instantiate(mobPrefab, spawnPos, Quaternion.identity, mainObjectParent);
            mob mobComp = newMob.GetComponent<mob>();

            mobComp.p = pos;
            mobComp.herdGUID = dataController.data.mobHerd[i];
            mobComp.BirthCode = dataController.data.mobBCode[i];
            mobComp.generateMobFromID(dataController.data.mobs[i]);

            mobComp.xp = dataController.data.mobXP[i];
            mobComp.level = dataController.data.mobLvl[i];
            mobComp.ModuleSlots = dataController.data.mobModules[i];
            mobComp.health = dataController.data.mobHP[i];

            mobComp.recalculateSize();
            mobComp.setModuleIconPositions();

            mob.mobs.Add(mobComp);
        }
    }

    private async void LoadEnvironmentals()
    {
        await Task.Delay(10);
        //copy over gasses
        for (int i = 0; i < dataController.data.gas.Length; i++)
        {
            cord pos = new cord(dataController.data.gasX[i], dataController.data.gasY[i], dataController.data.gasZ[i]);
            Vector3 spawnPos = getCellPosition(dataController.data.gasX[i], dataController.data.gasY[i], dataController.data.gasZ[i]);
            spawnPos.z -= 0.005f;
            GameObject newGas = Instantiate(gasPrefab, spawnPos, Quaternion.identity, mainObjectParent);
            gas gasComp = newGas.GetComponent<gas>();

            gasComp.p = pos;
            gasComp.generateGasFromID(dataController.data.gas[i]);

            gasComp.Lifetime = dataController.data.gasLife[i];

            gas.gasses.Add(gasComp);
        }
    }

    private async void LoadRoomsAndChannels()
    {
        await Task.Delay(1);
        Debug.Log("loading rooms async");
        //copy over channels
        channelID = new int[cellID.GetLength(0), cellID.GetLength(1), cellID.GetLength(2), 5];
        for (int i = 0; i < channelID.GetLength(1); i++)
        {
            for (int e = 0; e < channelID.GetLength(2); e++)
            {
                for (int z = 0; z < channelID.GetLength(0); z++)
                {
                    //set the channelID[x][y] = to the last session ones
                    int channelSize = 5;
                    int pos = z * cellID.GetLength(1) * cellID.GetLength(2) + i * cellID.GetLength(2) + e;
                    for (int j = 0; j < channelSize; j++)
                    {
                        int pos2 = pos * channelSize + j;
                        if (dataController.data.terrain.channel.Length > pos2)
                        {
                            channelID[z, i, e, j] = dataController.data.terrain.channel[pos * channelSize + j];
                        }
                    }
                }
            }
        }

        //copy over rooms
        for (int i = 0; i < dataController.data.rooms.Length; i++)
        {
            //create a new room
            List<cord> newRoom = new List<cord>();

            //for each tile
            for (int e = 0; e < dataController.data.rooms[i].Length; e++)
            {
                //convert it back into a cord
                byte x = dataController.data.rooms[i][e];
                byte y = dataController.data.roomsY[i][e];
                int z = dataController.data.roomsZ[i];
        
                //add the tile
                newRoom.Add(new cord(x, y, z));

                //if the tile has an item
                if (itemID[z, x, y] > 0)
                {
                    //if the item is is board chairs, tables, or library
                    if ((itemID[z, x, y] == 66 || itemID[z, x, y] == 68 || itemID[z, x, y] == 80) && seating.Contains(new cord(x, y, z)) == false)
                    {
                        //add it to the seating list
                        seating.Add(new cord(x, y, z));
                    }
                    else if (itemID[z, x, y] == 12 && medicalSupplies.Contains(new cord(x, y, z)) == false)
                    {
                        medicalSupplies.Add(new cord(x, y, z));
                    }
                    else if (itemID[z, x, y] == 56 && foodSources.Contains(new cord(x, y, z)) == false)
                    {
                        if (!foodSources.Contains(new cord(x, y, z)))
                            foodSources.Add(new cord(x, y, z));
                    }
                    else if (itemID[z, x, y] == 69 && recreation.Contains(new cord(x, y, z)) == false)
                    {
                        if (!recreation.Contains(new cord(x, y, z)))
                            recreation.Add(new cord(x, y, z));
                    }
                    else if (itemID[z, x, y] == 70 && medicalBeds.Contains(new cord(x, y, z)) == false)
                    {
                        if (!medicalBeds.Contains(new cord(x, y, z)))
                            medicalBeds.Add(new cord(x, y, z));
                    }
                }
                else if (x > 0 && (RwallID[z, x, y] != 0 || LwallID[z, x, y] != 0 || CwallID[z, x, y] != 0))
                {
                    //if the wall is where is hide the furniture (just like 1 unite) add it as furniture
                    if ((int)dataController.data.terrain.cell[z * cellID.GetLength(1) * cellID.GetLength(2) + x * cellID.GetLength(2) + y] == 5)
                    {
                        //to is say it is a hidden chair
                        if (!seating.Contains(new cord(x, y, z)))
                            seating.Add(new cord(x, y, z));
                    }
                    else if ((int)dataController.data.terrain.cell[z * cellID.GetLength(1) * cellID.GetLength(2) + x * cellID.GetLength(2) + y] == 12)
                    {
                        if (!medicalSupplies.Contains(new cord(x, y, z)))
                            medicalSupplies.Add(new cord(x, y, z));
                    }
                }
            }

            //if the room is not empty
            if (newRoom.Count > 0)
            {
                //save it
                rooms.Add(newRoom);
            }
        }

    }

#endif
    private async void LoadClearances()
    {
        await Task.Delay(100);
        //save the clearance stuff at the end
        Debug.Log("loading clearances async");
        builderUI.self.applyBulkheadClearance();
    }

#if OTHER_SAVE_LAYOUT //loaders written against another save and meeple layout; the DataController piece loads what dataController.saveGameData writes (README)
    private async void LoadInventory()
    {
        await Task.Delay(2250);

        Debug.Log("loading inventory async");
        //Load inventory, this was originally under techtree.LoadClick since you had to be clicked in to copy it over
        for (int i = 0; i < dataController.data.inventory.Length; i++)
        {
            inventory[i].amount = dataController.data.inventory[i];
            inventory[i].ID = i;
        }
        updateTotes();
        invClick.setResources();
        invClick.setCreditsResource();
    }

    private async void LoadShips()
    {
        //load in ships
        await Task.Delay(500);
        Debug.Log("loading ships async");
        for (int i = 0; i < dataController.data.ships.Length; i++)
        {
            //create a ship id
            int shipID = dataController.data.ships[i][0];
            cord startpos = shipController.self.startPos;
            Vector3 pos = planetHandler.getPosWithScatter(0);


            if (trader.self.spawnList.Count <= shipID+1)
            {
                while (trader.self.spawnList.Count <= shipID + 1)
                {
                    trader.self.spawnList.Add(null);
                }
            }

            //tell the trader what data to give the ship
            trader.self.vistedShipData = new List<int[]>(); // for refunds

            trader.self.shipID = 0;
            foreach (int[] c in trader.validShips)
            {
                if (c[0] == shipID)
                {
                    trader.self.shipID = c[1];
                    startpos = shipController.self.startPosList[c[2]];
                    break;

                }
            }
            trader.self.arrived = true;
            trader.self.data = dataController.data.ships[i];

            if (builderUI.adminMode)
            {
                Debug.LogError("Spawned trader type" + trader.self.shipID.ToString());
                for (int element = 0; element < trader.self.data.Length; element++)
                {
                    Debug.Log(dataController.internalNames[trader.self.data[element]] + " " + trader.self.data[element]);
                }
            }

            //spawn in the ship at the trader's selected position for the ship type
            ship newShip = Instantiate(shipPrefab, pos, Quaternion.identity, mainObjectParent).GetComponent<ship>();
                    
            //apply the data
            newShip.p = new cord(startpos);
                    
            newShip.shipType = shipID;

            newShip.hp = 100;
            if (dataController.data.fleetHP[i] > 0)
            {
                newShip.hp = dataController.data.fleetHP[i];
            }
            newShip.hyper = dataController.data.fleetH[i];

            shipHandler.shipObjects.Add(newShip);
                    
        }
    }

    private async void LoadBombers()
    {
        //load in bombers
        await Task.Delay(1000);
        Debug.Log("loading bombers async");
        for (int i = 0; i < dataController.data.bombers.Length; i++)
        {
            //SPAWN A BOMBER
            bomberHandler.spawnBomber(dataController.data.bombers[i], new cord((int)dataController.data.bomberStation[i], (int)dataController.data.bomberStationY[i], 0));
        }
    }

#endif
    private async void LoadResearch()
    {
        await Task.Delay(1000);
        Debug.Log("loading research async");
        //copy over techtree progress
        techTreeLocations.self.LoadClick();
    }

    private async void LoadIdleLogics()
    {
        //execute idle logics every second
        Debug.Log("loadin idle logics");
        while (true)
        {
            await Task.Delay(1000); 
			if (!titleUI.self.bricking && titleUI.self.started && playerBuilder.instanceCount != 1)
			{
                builderUI.self.selectMaintainence();
                titleUI.self.resetBricking();
            }
            int count = producingItems.Count;
            while (count > 0)
            {
                count--;
                itemComponentHandler.self.doOperation(producingItems[count]);
            }
            decisionActions.actionFrame();
        }
    }

    private async void TutorialCheck()
    {
        //perform tutorial logic if in the tutorial

        if (tutorial.doingTutorial)
        {
            tutorial.tutorialCheck();
        }

        if (tutorial.node > 50 || devTools)
        {
            builderUI.self.loadStationUI();
        }
    }

    private async void CampaignCheck()
    {
        if (Campaign.doingCampaign)
        {
            await Task.Delay(2500);
            MapMarker.UpdateAllMarkers();
            Campaign.ShowGoal();
        }
    }

	IEnumerator playNextTrack(float wait) {
		yield return new WaitForSecondsRealtime(wait);

        
		bool success = false;
		AudioHandler.self.newSoundtrack(loadedtracks[trackNum], false, out success);
		
		if (success) {
			StartCoroutine(playNextTrack(loadedtracks[trackNum].length));
			trackNum ++;
			if (trackNum >= loadedtracks.Length){
				trackNum = 0;
			}
		} else {
			StartCoroutine(playNextTrack(5));
		}
	}

    public void HyperJumpRandom()
    {
        hyperCharge = 0;
        chargingHyperdrive = false;
        
        if (Campaign.doingCampaign)
		{
            AudioHandler.self.ExitAllSounds();
		}
        AudioHandler.PlaySoundPitched("Misc/warpJump2", .7f);
        builderUI.self.whiteScreen.gameObject.SetActive(true);
        builderUI.self.whiteScreen.color = Color.white;
        if (planetHandler.self.mapMenu.activeSelf)
            planetHandler.self.toggleMapMenu();
        StartCoroutine(loadTerrain());
    }

    private void wipeTerrain()
    {
        bomberHandler.self.removeThreat();

        if (meteorCoroutine != null){
            StopCoroutine(meteorCoroutine);
        }
        for (int i = 0; i < builderUI.self.meteors.Count; i++)
        {
            builderUI.self.meteors[i].SetActive(false);
        }

        //for each layer
        for (int i = 0; i < cellID.GetLength(1); i++)
        {
            for (int e = 0; e < cellID.GetLength(2); e++)
            {
                //cut cell off at z
                bool border = false;
                if (i > 15 && i < 48 && e > 15 && e < 48)
                {
                    border = true;
                }
                if (!border)
                {
                    for (int z = 0; z < cellID.GetLength(0); z++)
                    {
                        //if the item exists
                        if (cellID[z, i, e] != 0)
                        {
                            //destroy it
                            cellID[z, i, e] = 0;

                            RwallID[z, i, e] = 0;
                            LwallID[z, i, e] = 0;
                            CwallID[z, i, e] = 0;

                            updateCell(i, e, z, true);
                        }
                        //if the item exists
                        if (itemID[z, i, e] != 0)
                        {
                            //destroy it
                            itemID[z, i, e] = 0;
                            itemRotation[z, i, e] = 0;

                            updateItem(i, e, z);
                        }

                    }
                }

            }
        }
        //each meeple
        bool leftMeeps = false;

        for (int i = 0; i < meeple.meeps.Count; i++)
        {

            //if the tile was outside
            if (!cellInMainRange(meeple.meeps[i].p))
            {
                //destroy the meeple
                runTimeLog.self.log(meeple.meeps[i].meepName + " " + locHandler.getMeeptranslation("was left behind"));
                meeple.meeps[i].dieAndRemove("dead");
                leftMeeps = true;
            }
        }

        //dialog that some meeps got left outside
        if (leftMeeps)
        {
            tipHandler.addAlert("Lost Crew", "One or more of your meeple were outside and too far away from the station when you jumped. They were left behind... oops.");
        }

        //tell each job to stop assigning meeps
        for (int i = 0; i < meeple.jobs.Length; i++)
        {
            IDictionaryEnumerator locators = meeple.jobs[i].GetEnumerator();

            while (locators.MoveNext())
            {
                cord locator = (cord)locators.Key;
                if (!cellInMainRange(locator))
                {
                    meeple.cancelTasks(locator);
                }
            }
        }
    }
    IEnumerator loadTerrain()
    {
        //get a free position in space
        int attempts = 0;
        foreach (KeyValuePair<int, List<int>> kvp in channelsFromSpace)
        {
            if (kvp.Value.Count > 1)
            {
                List<Cell> freeSpace = new List<Cell>();
                string listvalues = "";
                //look at each channel that is touching space
                for (int i = 0; i < kvp.Value.Count; i++)
                {
                    listvalues += kvp.Value[i].ToString() + ",";
                    List<Cell> spaces = builderUI.self.getChannelSpacesTouchingSpace(kvp.Value[i]);
                    if (spaces.Count > 0)
                    {
                        for (int e = 0; e < spaces.Count; e++)
                        {
                            freeSpace.Add(spaces[e]);
                        }
                    }
                }
                if (freeSpace.Count > 0)
                {
                    break;
                }
                else
                {
                    Debug.LogError("!!!ERROR!!!no spaces for channels, something has gone horrendously wrong" + listvalues);
                    break;
                }

            }
            else if (attempts > 500)
            {
                Debug.LogError("failed to find a path to space");
            }
            yield return new WaitForSecondsRealtime(0.02f);
            attempts++;
        }

        //save the data
        dataController.saveGameData(true);
        wipeTerrain();

        for (int i = 0; i < furnitureCheck.Length; i++)
        {
            furnitureCheck[i] = -1;
        }

        //create a new system
        planetHandler.self.JumpToSystem();
        runTimeLog.self.log(locHandler.getMeeptranslation("waking up at") + " " + planetHandler.getLocatorName(planetHandler.self.activeLocation.location) + " " + locHandler.getMeeptranslation("system"));
        stationStartTimer = planetHandler.self.resetStationStartTimer();


        iTween.CameraFadeTo(titleUI.fadeOutColour, 1f);

        startingBlueprint = false;
        startNewSession();

        builderUI.self.StationNameGen();
        eventClock = 0;
        yield return new WaitForSeconds(1);

        builderUI.self.whiteScreen.gameObject.SetActive(false);
		lastSpeed = 1;

        yield return new WaitForSecondsRealtime(3);
        StartCoroutine(generateNewGame());
    }

    public void camUpdate()
    {
        if (camFollowID != null) {
            camFollowBehaviour.gameObject.SetActive(true);
            Vector3 vec = camFollowID.transform.position;
            vec.z = -11 + (-1 * camFollowID.p.z);
            CameraController.self.mainCamera.transform.position = vec;
            if (camFollowID.p.z != p.z) {
                setLayer(camFollowID.p.z);
            }
        }
    }

    IEnumerator cameraBlend(float ideal){
        camBlendInc = (ideal-CameraController.self.mainCamera.orthographicSize)/60;
        for(int i = 0; i < 60; i ++){
            if (CameraController.self.transitioningCamera)
            {
                camBlend = null;
                yield break;
            }
            CameraController.self.mainCamera.orthographicSize += camBlendInc;
            yield return new WaitForSecondsRealtime(0.01f);

        }
        camBlend = null;
    }

    IEnumerator moveCam()
    {
        yield return new WaitForSecondsRealtime(0.01f);

        camTick++;

        StartCoroutine(moveCam());
    }

    IEnumerator frameRateDisplay()
    {
        yield return new WaitForSecondsRealtime(1);

        if (devTools)
        {
            var text = new System.Text.StringBuilder();
            text.Append("FPS ").Append(frameCounter);
            FPStxt.text = text.ToString();
        }

        frameCounter = 0;

        StartCoroutine(frameRateDisplay());
    }
}
