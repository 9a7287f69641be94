/*
 * Holds the static 32×64×64 grids, indexed [z, x, y], for the live station and a parallel
 * blueprint copy, and rebuilds the live station from dataController.data when a save loads.
 * ReCaller pauses the game and starts LoadingCoroutine, which shows a loading screen and runs one
 * load step per frame with a progress label. When jobTasking is false, the coroutine sets up a
 * fresh inventory and camera; otherwise it rebuilds tiles, furniture, docks, jobs and the rest
 * from the saved lists. LoadTiles and LoadItems also migrate older save data in place, and some of
 * it is appended to the item and channel lists. LoadTiles must run before LoadItems so that
 * LoadItems places the items LoadTiles appends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
public partial class playerBuilder : MonoBehaviour
{
#region blueprints
    //contains the data from a specific blueprint;
    //this can be loaded from the blueprint file in save folder
    //or saved from the current template
    public static List<int> blueprintTiles = new List<int>(); //list of tiles for the blueprint
    public static List<int> blueprintItems = new List<int>(); //list of items for the blueprint
/// <summary>
/// Blueprint grids mirror the live grids further down, use the same [z, x, y] order and the same 32
/// levels of 64 by 64 cells, so a blueprint can be copied cell by cell without any index
/// conversion.
/// </summary>
public static int[,,] BcellID = new int[32, 64, 64]; //tile wall flore terrain id
public static int[,,] BLwallID = new int[32, 64, 64]; //tile wall left id
public static int[,,] BRwallID = new int[32, 64, 64]; //tile wall right id
public static int[,,] BCwallID = new int[32, 64, 64]; //tile wall center id
public static int[,,] BitemID = new int[32, 64, 64]; //tile furniture/item id
public static int[,,] BitemRot = new int[32, 64, 64]; //tile furniture/item rotation
    //room data
    public static int[,,] BroomID = new int[32, 64, 64]; //channel roomscanning number
    public static int[,,] BareaID = new int[32, 64, 64];
public static List<int> BroomOxygen = new List<int>(); //present oxygen in each channel
    /// <summary>
    /// Bdocks and BdockStatus are read as a pair: the status at an index belongs to the dock at the
    /// same index.
    /// </summary>
    public static List<cord> Bdocks = new List<cord>(); //blueprint docking sensor location
    public static List<int> BdockStatus = new List<int>(); //stores the status of each blueprint docking sensor
    //containers and references
    //graphics
    //all in coords (z, x, y)
    //the physical object templates
    //collections of objects from different renderers ideally, but the same will do
    public static GameObject[,,] tilesB = new GameObject[32, 64, 64];
    public static GameObject[,,] itemsB = new GameObject[32, 64, 64];
    //components of tiles the sprites
    public static SpriteRenderer[,,] itemRensB = new SpriteRenderer[32, 64, 64];
//items cordinate in 3d
    public static SpriteRenderer[,,] tileRensB = new SpriteRenderer[32, 64, 64];
    public static SpriteRenderer[,,] LwallRensB = new SpriteRenderer[32, 64, 64]; //each stored in 3D arrays
    public static SpriteRenderer[,,] RwallRensB = new SpriteRenderer[32, 64, 64];
    public static SpriteRenderer[,,] CwallRensB = new SpriteRenderer[32, 64, 64];
    //logic and functions
    //data
    //all of the channels are stored in these lists
    public static List<List<cord>> Brooms = new List<List<cord>>();
    public static List<List<cord>> Bareas = new List<List<cord>>();
    public static List<idleLogic> otherstations = new List<idleLogic>(); //the large stations and buildings where alternate idle logic is used - the station we want to update to match all the stations ingame
    public static bool showingUtilities = false; //toggle on and off with the hardset binds
    public static List<job> modJob = new List<job>();
    public static List<int> modJobInput = new List<int>(); //itemID for the input
    public static List<string> modJobConditions = new List<string>(); //string that triggers mod-job conditionals
    public static List<string> modJobStats = new List<string>(); //changed betwen: speeds, proximityEffectsALARMMODE!, hullIntegrity, etc.
    public static List<string> modJobFinish = new List<string>(); //changed between: altIdle, switch object status ON, switch object status OFF
    /// <summary>
    /// Height of one z level in world units; the new-game camera height is derived from it in
    /// LoadingCoroutine.
    /// </summary>
    public static float zdiff = 1.3125f; //the position change per z level
    public static float xdiff = 1f; //for walls: left +, right -, these cannot be 0
    public static float ydiff = 0.5f; //for walls: left +, right -, these cannot be 0
    /// <summary>
    /// The method is marked async but awaits nothing, so it runs synchronously. Setting timeScale
    /// to 0 does not stall the coroutine, because yield return null waits one rendered frame
    /// whatever the time scale is.
    /// </summary>
    public async void ReCaller()
    {
        Time.timeScale = 0;
        builderUI.self.toggleSpeed();
        StartCoroutine(LoadingCoroutine());
    }
    /// <summary>
    /// Each yield return null hands back one frame, so the loading label is drawn before the next
    /// step, which may block. The step order matters: tiles come before items, and items come
    /// before dock status, jobs and storage.
    /// </summary>
    IEnumerator LoadingCoroutine()
    {
        loading = true;
        loadingScreen.SetActive(true);
        CameraController.self.loading = true;
        loadingText.text = locHandler.getUItranslation("loading misc stats...");
        yield return null;
        LoadMiscStats();
        loadingText.text = locHandler.getUItranslation("re-allocating stuff...");
        yield return null;
        runningReset();
        loadingText.text = locHandler.getUItranslation("setting up cool planets...");
        yield return null;
        LoadPlanetData();
        loadingText.text = locHandler.getUItranslation("loading factions...");
        yield return null;
        LoadFactionData();
        // A false jobTasking takes the new-game path. Inventory is built from the saved
        // difficulty, time resumes and the camera is placed above level 16; none of the saved
        // world is read.
        if (!jobTasking)
        {
            inventory.self.setNewGameInv(dataController.data.difficulty);
            loading = false;
            CameraController.self.loading = false;
            Time.timeScale = 1f;
            builderUI.self.toggleSpeed();
            Vector3 camerapos = CameraController.self.mainCamera.transform.position;
            // Worked value: 26 + 1.3125 × 16 = 26 + 21 = 47 world units.
            camerapos.y = 26 + (zdiff * 16);
            CameraController.self.mainCamera.transform.position = camerapos;
            setLayer(16);
        }
        else
        {
            loadingText.text = locHandler.getUItranslation("setting camera and event timers...");
            yield return null;
            // From here to the end of the branch, every step reads the matching saved lists in
            // dataController.data.
            LoadCameraAndEvents();
            loadingText.text = locHandler.getUItranslation("creating tiles...");
            yield return null;
            // LoadTiles must come before LoadItems, because it appends converted floors, ceilings
            // and cell 2 entries to the saved item lists.
            LoadTiles();
            loadingText.text = locHandler.getUItranslation("creating furniture...");
            yield return null;
            LoadItems();
            loadingText.text = locHandler.getUItranslation("organising docks and airlocks...");
            yield return null;
            // LoadAirlockData only updates docks already present in the docks list, so it runs
            // after furniture is placed.
            LoadAirlockData();
            loadingText.text = locHandler.getUItranslation("loading job assignments...");
            yield return null;
            LoadJobData();
            loadingText.text = locHandler.getUItranslation("calculating storage space...");
            yield return null;
            inventory.self.updateStorage();
            loadingText.text = locHandler.getUItranslation("loading meeple...");
            yield return null;
            spawnLoadedMeeples();
            loadingText.text = locHandler.getUItranslation("loading mobs...");
            yield return null;
            spawnLoadedMobs();
            loadingText.text = locHandler.getUItranslation("loading environmentals...");
            yield return null;
            loadGasses();
            loadingText.text = locHandler.getUItranslation("collating areas and channels...");
            yield return null;
            loadRooms();
            loadingText.text = locHandler.getUItranslation("loading clearances...");
            yield return null;
            LoadClearances();
            loadingText.text = locHandler.getUItranslation("loading inventory and resources...");
            yield return null;
            loadInventory();
            loadingText.text = locHandler.getUItranslation("loading main ships...");
            yield return null;
            loadShips();
            loadingText.text = locHandler.getUItranslation("loading bombers...");
            yield return null;
            loadBombers();
            loadingText.text = locHandler.getUItranslation("retrieving research...");
            yield return null;
            loadResearch();
            loadingText.text = locHandler.getUItranslation("setting alternate station idle logic...");
            yield return null;
            LoadIdleLogics();
            loadingText.text = locHandler.getUItranslation("finalising...");
            yield return null;
            TutorialCheck();
            CampaignCheck();
            builderUI.self.updateCredits();
            builderUI.self.updateRenown(false);
        }
        // Both paths end here. On the new-game path this call follows setLayer(16), so the layer
        // that stays is whatever lastLayer holds.
        loading = false;
        CameraController.self.loading = false;
        setLayer(dataController.data.lastLayer);
        CheckVersion();
        furnitureAnimator.self.endLoadScreen();
    }
    #endregion blueprints
#region variables
    [HideInInspector] public static int shieldPower = 0;
    [HideInInspector] public static int shieldPowerMax = 0;
    [HideInInspector] public static int maxIgnition = 0;
    [HideInInspector] public static int maxInjection = 0;
    public static int capableIgnition = 0;
    public static int capableInjection = 0;
    //the grid4d
    //static makes them universal, private(or no wrote anything) makes them private in that class
public static int[,,] cellID = new int[32, 64, 64]; //tile wall flore terrain id
public static int[,,] LwallID = new int[32, 64, 64]; //tile wall left id
public static int[,,] RwallID = new int[32, 64, 64]; //tile wall right id
public static int[,,] CwallID = new int[32, 64, 64]; //tile wall center id
    //room data
    public static int[,,] roomID = new int[32, 64, 64]; //channel roomscanning number
    public static int[,,] areaID = new int[32, 64, 64];
/// <summary>
/// Per-channel lists are addressed by the channel number stored in roomID.
/// </summary>
public static List<int> roomOxygen = new List<int>(); //present oxygen in each channel
public static List<bool> roomIsRecreational = new List<bool>();
public static List<bool> roomIsBreached = new List<bool>();
    //important cords
    //all of the channels are stored in these lists
    public static List<List<cord>> rooms = new List<List<cord>>();
    public static List<List<cord>> areas = new List<List<cord>>();
    public static List<cord> shieldGenerators = new List<cord>();
    public static List<cord> suits = new List<cord>();
    public static List<cord> medicalSupplies = new List<cord>();
    public static List<cord> oreDetectors = new List<cord>();
    public static List<cord> seating = new List<cord>();
    public static List<cord> pillboxes = new List<cord>();
    public static List<cord> crates = new List<cord>();
    public static List<cord> hyperdrives = new List<cord>();
    public static List<cord> beds = new List<cord>();
    public static List<cord> foodSources = new List<cord>();
    public static List<cord> bathrooms = new List<cord>();
    public static List<cord> medicalBeds = new List<cord>();
    public static List<cord> bins = new List<cord>();
    public static List<bool> privateBed = new List<bool>();
    public static List<cord> desks = new List<cord>();
    public static List<cord> bulkheads = new List<cord>();
    public static List<cord> relays = new List<cord>();
    public static List<cord> cutoffItems = new List<cord>();
    public static List<cord> largeTurret = new List<cord>();
    public static List<bool> largeTurretReady = new List<bool>(); //this can't be a constant, because of charging, so needs to be a list, not an id
    public static List<int[]> clearance = new List<int[]>();
    public static List<cord> consumptives = new List<cord>(); //anything in this gets put inside other things (saves the code doing a full object search
    //graphics
    //all in coords (z, x, y)
    //the physical object ID
public static int[,,] itemID = new int[32, 64, 64]; //tile furniture/item id
public static int[,,] itemRotation = new int[32, 64, 64]; //tile furniture/item rotation
/// <summary>
/// LoadTiles sets breached flags from cellbreached; a cell with no saved flag keeps its current
/// value.
/// </summary>
public static bool[,,] breachedTile = new bool[32, 64, 64];
    public static List<cord> producingItems = new List<cord>();
    //items cordinate in 3d
    public static SpriteRenderer[,,] itemRens = new SpriteRenderer[32, 64, 64];
    //collections of objects from different renderers ideally, but the same will do
    //the physical object templates
    public static GameObject[,,] tiles = new GameObject[32, 64, 64];
    public static GameObject[,,] items = new GameObject[32, 64, 64];
    public static GameObject[,,] jobTiles = new GameObject[32, 64, 64];
    public static GameObject[,,] powerIcons = new GameObject[32, 64, 64];
    public static GameObject[,,] scaffold = new GameObject[32, 64, 64];
    //components of tiles the sprites
    public static SpriteRenderer[,,] tileRens = new SpriteRenderer[32, 64, 64];
    public static SpriteRenderer[,,] LwallRens = new SpriteRenderer[32, 64, 64]; //each stored in 3D arrays
    public static SpriteRenderer[,,] RwallRens = new SpriteRenderer[32, 64, 64];
    public static SpriteRenderer[,,] CwallRens = new SpriteRenderer[32, 64, 64];
    public static SpriteRenderer[,,] scaffoldRens = new SpriteRenderer[32, 64, 64];
    public static SpriteRenderer[,,] jobRens = new SpriteRenderer[32, 64, 64];
    public static List<cord> airlocks = new List<cord>();
    public static List<cord> docks = new List<cord>(); //docking sensor location, gets checked when an object moves over it
    /// <summary>
    /// LoadAirlockData writes dockStatus at docks.IndexOf(cord), so docks and dockStatus must keep
    /// the same length and order.
    /// </summary>
    public static List<int> dockStatus = new List<int>(); //stores the status of each docking sensor
    //logic and functions
    //data
    public static int clearanceID = 0; //add cordinates to clearance when present
    public static int viewSettingTop = 0;
    public static int viewSettingBot = 0;
    //usefull toggles
    public static bool startingBlueprint = false;
    public static bool devTools = false;
    public static bool showRoof = false;
    public static bool alwaysCutoffWalls = false;
    //constants
    public static float hyperChargeMax = 3000;
    public static int difficulty = 0; //0 = easy, 1=normal, 2=hard, 3=nightmare, 4=idiot
#endregion variables
#region startfunctions
    //miscellaneous beginning functions
    public async void LoadFactionData()
    {
        if (!string.IsNullOrEmpty(saveAndLoad.currentSaveDirectory))
        {
            FactionHandler.LoadFactions(Path.Combine(saveAndLoad.mainDirectory, "[SAVE]" + saveAndLoad.currentSaveDirectory));
        }
    }
    /// <summary>
    /// Makes two passes over parallel saved lists, where cellID, cellxcord, cellycord, cellzcord
    /// and the optional wall and breach lists share one index. The first pass places cells and
    /// migrates old IDs; the second writes the wall grids and refreshes sprites. Each entry has its
    /// own try, so a bad entry logs an error and loading goes on.
    /// </summary>
    async void LoadTiles()
    {
        for (int i = 0; i < dataController.data.cellID.Count; i++)
        {
            try
            {
                // IDs 5 through 8 are dropped. The continue also skips the breach flag lower in
                // the loop, so that flag is not restored for these cells.
                if (dataController.data.cellID[i] > 4 && dataController.data.cellID[i] < 9)
                {
                    //because floor dividers have been removed, these are to be removed
                    continue;
                }
                // A cell ID of 0 places nothing in this pass, but its breach flag is still read
                // and pass two may still refresh its sprite.
                if (dataController.data.cellID[i] > 0)
                {
                    bool addedAsItem = false;
                    // An index past the end of the saved LwallID list means this entry has no wall
                    // data. Cell IDs 3 and 4 then become items 75 and 76 (72 + ID) and are not
                    // placed as cells.
                    if (dataController.data.LwallID.Count <= i)
                    {
                        //added floors and ceilings
                        if (dataController.data.cellID[i] == 3 || dataController.data.cellID[i] == 4)
                        {
                            // All five item lists are appended together, because LoadItems reads
                            // them by one shared index. Doing so at the end lets the later
                            // LoadItems loop place these items too.
                            dataController.data.itemID.Add(72 + dataController.data.cellID[i]);
                            dataController.data.itemRotation.Add(0);
                            dataController.data.itemxcord.Add(dataController.data.cellxcord[i]);
                            dataController.data.itemycord.Add(dataController.data.cellycord[i]);
                            dataController.data.itemzcord.Add(dataController.data.cellzcord[i]);
                            addedAsItem = true;
                        }
                    }
                    // Cell 2 becomes item 77 on the same spot and the cell itself is rewritten to
                    // 1, whether or not wall data exists. The floor is then placed as cell 1 just
                    // below.
                    if (dataController.data.cellID[i] == 2)
                    {
                        dataController.data.itemID.Add(77);
                        dataController.data.itemRotation.Add(0);
                        dataController.data.itemxcord.Add(dataController.data.cellxcord[i]);
                        dataController.data.itemycord.Add(dataController.data.cellycord[i]);
                        dataController.data.itemzcord.Add(dataController.data.cellzcord[i]);
                        dataController.data.cellID[i] = 1;
                    }
                    if (!addedAsItem)
                    {
                        CommissionCellChange(dataController.data.cellxcord[i], dataController.data.cellycord[i], dataController.data.cellzcord[i], dataController.data.cellID[i]);
                    }
                } 
                // cellbreached may be shorter than cellID in saves that lack it; cells beyond its
                // end are left alone.
                if (i < dataController.data.cellbreached.Count)
                {
                    breachedTile[dataController.data.cellzcord[i], dataController.data.cellxcord[i], dataController.data.cellycord[i]] = dataController.data.cellbreached[i];
                }

            }
            catch
            {
                Debug.LogError("!!!ERROR!!! Could not load a tile, something went wrong");
            }
        }
        // Walls are written only after every cell from the first pass has been placed.
        for (int i = 0; i < dataController.data.cellID.Count; i++)
        { //second pass for the walls
            try
            {
                // Only indices covered by the saved LwallID list get walls. RwallID and CwallID
                // are read at the same index; if either is shorter, the catch below logs it and
                // skips the entry.
                if (i < dataController.data.LwallID.Count)
                {
                    LwallID[dataController.data.cellzcord[i], dataController.data.cellxcord[i], dataController.data.cellycord[i]]
                        = dataController.data.LwallID[i];
                    RwallID[dataController.data.cellzcord[i], dataController.data.cellxcord[i], dataController.data.cellycord[i]]
                      = dataController.data.RwallID[i];
                    CwallID[dataController.data.cellzcord[i], dataController.data.cellxcord[i], dataController.data.cellycord[i]]
                       = dataController.data.CwallID[i];
                    // The sprite is refreshed for an empty cell or for any cell with at least one
                    // wall; a filled cell with no walls keeps the sprite set when it was placed.
                    if (dataController.data.cellID[i] == 0 ||
                        dataController.data.LwallID[i] != 0 ||
                        dataController.data.RwallID[i] != 0 ||
                        dataController.data.CwallID[i] != 0)
                    {
                        setDynamicTileSprite(dataController.data.cellxcord[i], dataController.data.cellycord[i], dataController.data.cellzcord[i], false);
                    }
                }
            }
            catch
            {
                Debug.LogError("!!!ERROR!!! Could not load a wall, something went wrong");
            }
        }
    }
    /// <summary>
    /// The save version is packed as version × 1000 + major × 100 + minor, so version 0, major 6,
    /// minor 2 gives 602. The checks below run in order, and a save old enough can pass through
    /// every migration.
    /// </summary>
    async void LoadItems()
    {
        for (int i = 0; i < dataController.data.itemID.Count; i++)
        {
            try
            {
                // For saves at 615 or older, items 23 and 24 are skipped and never placed.
                if (dataController.maindata.version * 1000 + dataController.maindata.major * 100 + dataController.maindata.minor <= 615)
                {
                    //24 and 23 have been removed for .615
                    if (dataController.data.itemID[i] == 23 
                        || dataController.data.itemID[i] == 24)
                    {
                        continue;
                    }
                }
                // For saves at 602 or older, items 21, 29 and 35 are not placed. Each becomes a
                // channel entry at its coordinates with channelID 1, 2 or 3 and group 1, appended
                // to all three channel lists together.
                if (dataController.maindata.version * 1000 + dataController.maindata.major * 100 + dataController.maindata.minor <= 602)
                {
                    //old doors are turned into channels
                    if (dataController.data.itemID[i] == 21)
                    {
                        dataController.data.channel.Add(new Vector3Int(dataController.data.itemxcord[i], dataController.data.itemycord[i], dataController.data.itemzcord[i]));
                        dataController.data.channelID.Add(1);
                        dataController.data.channelGroupID.Add(1);
                        continue;
                    }
                    else if (dataController.data.itemID[i] == 29)
                    {
                        dataController.data.channel.Add(new Vector3Int(dataController.data.itemxcord[i], dataController.data.itemycord[i], dataController.data.itemzcord[i]));
                        dataController.data.channelID.Add(2);
                        dataController.data.channelGroupID.Add(1);
                        continue;
                    }
                    if (dataController.data.itemID[i] == 35)
                    {
                        dataController.data.channel.Add(new Vector3Int(dataController.data.itemxcord[i], dataController.data.itemycord[i], dataController.data.itemzcord[i]));
                        dataController.data.channelID.Add(3);
                        dataController.data.channelGroupID.Add(1);
                        continue;
                    }
                }
                // For saves below 618, item 48 is skipped. Items 46 and 47 have their rotation
                // shifted back one step: 0 to 3, 1 to 0, 2 to 1 and 3 to 2. Any other rotation
                // value is left as it is.
                if (dataController.maindata.version * 1000 + dataController.maindata.major * 100 + dataController.maindata.minor < 618)
                {
                    if (dataController.data.itemID[i] == 48)
                    {
                        continue;
                    }
                    if (dataController.data.itemID[i] == 46 ||
                        dataController.data.itemID[i] == 47)
                    {
                        //assumes old clockwise rotation model, change it to counter clock
                        switch (dataController.data.itemRotation[i])
                        {
                            case 0:
                                dataController.data.itemRotation[i] = 3;
                                break;
                            case 1:
                                dataController.data.itemRotation[i] = 0;
                                break;
                            case 2:
                                dataController.data.itemRotation[i] = 1;
                                break;
                            case 3:
                                dataController.data.itemRotation[i] = 2;
                                break;
                        }
                    }
                }
                // The arguments are passed as x, y, z, while the grids are indexed [z, x, y].
                CommissionItemChange(dataController.data.itemxcord[i], dataController.data.itemycord[i], dataController.data.itemzcord[i],
                    dataController.data.itemID[i], dataController.data.itemRotation[i]);
            }
            catch
            {
                // Coordinates and ID go to the log before the error, so the failing entry can be
                // found.
                Debug.Log(dataController.data.itemxcord[i] + ", " + dataController.data.itemycord[i] + ", " + dataController.data.itemzcord[i]);
                Debug.Log("item ID = " + dataController.data.itemID[i]);
                Debug.LogError("!!!ERROR!!! Could not load a piece of furniture, something went wrong");
            }
        }
    }
    /// <summary>
    /// The whole loop shares one try, so a failure ends processing of every remaining dock. A saved
    /// dock with no matching status entry defaults to 0, a saved dock not in the live docks list is
    /// ignored, and a live dock missing from the save keeps its current status.
    /// </summary>
    async void LoadAirlockData()
    {
        try
        {
            for (int i = 0; i < dataController.data.docks.Count; i++)
            {
                int val = 0;
                if (i < dataController.data.dockStatus.Count)
                {
                    val = dataController.data.dockStatus[i];
                }
                cord c = new cord(dataController.data.docks[i]);
                if (docks.Contains(c))
                {
                    dockStatus[docks.IndexOf(c)] = val;
                }
            }
        }
        catch
        {
            Debug.LogError("!!!ERROR!!! something went wrong trying to load airlock data");
        }
    }
    /// <summary>
    /// Builds one job per saved jobRole index. jobcord, jobProgress, jobNewCell, jobCellType,
    /// jobRotation, jobAssigned, jobStartingProgress and jobSuspended must each have an entry at
    /// that index, or the entry fails and is logged. jobCol1, jobAdjacents and jobText may be
    /// shorter, as in older saves.
    /// </summary>
    public async void LoadJobData()
    {
        for (int i = 0; i < dataController.data.jobRole.Count; i++)
        {
            try
            {
                // For saves at 615 or older, role 6 jobs are dropped.
                if (dataController.maindata.version * 1000 + dataController.maindata.major * 100 + dataController.maindata.minor <= 615)
                {
                    //job 6 has been removed in .615 so don't add 
                    if (dataController.data.jobRole[i] == 6)
                    {
                        continue;
                    }
                }
                job j = new job(new cord(dataController.data.jobcord[i]), dataController.data.jobRole[i],
                    dataController.data.jobProgress[i], dataController.data.jobNewCell[i], dataController.data.jobCellType[i],
                    dataController.data.jobRotation[i]);
                j.assigned = dataController.data.jobAssigned[i];
                j.startingProgress = dataController.data.jobStartingProgress[i];
                j.suspended = dataController.data.jobSuspended[i];
                // jobCol2 is read under the jobCol1 length check, so it is expected to be at least
                // as long.
                if (dataController.data.jobCol1.Count > i)
                {
                    j.col1 = dataController.data.jobCol1[i];
                    j.col2 = dataController.data.jobCol2[i];
                }
                if (dataController.data.jobAdjacents.Count > i)
                {
                    j.adjacents = dataController.data.jobAdjacents[i].Cords();
                }
                if (dataController.data.jobText.Count > i)
                {
                    j.text = dataController.data.jobText[i];
                }
                // Suspended jobs with role 3, 4, 5, 6 or 8 are loaded as unsuspended with an empty
                // noPathID; suspended jobs with other roles keep their saved state.
                if (dataController.data.jobSuspended[i])
                {
                    if (dataController.data.jobRole[i] == 3 || dataController.data.jobRole[i] == 4 || dataController.data.jobRole[i] == 6 || dataController.data.jobRole[i] == 8 || dataController.data.jobRole[i] == 5)
                    {
                        j.suspended = false;
                        j.noPathID.Clear();
                    }
                }
                // The job is added before its cell is updated, so updateJobCell runs once the job
                // is registered.
                meeple.addJob(j);
                updateJobCell(dataController.data.jobcord[i].x, dataController.data.jobcord[i].y, dataController.data.jobcord[i].z, false);
            }
            catch
            {
                Debug.LogError("!!!ERROR!!! Could not load a job order, something went wrong");
            }
        }
    }
#endregion startfunctions
}
