/*
 * Sets up the builder and switches its state. One MonoBehaviour instance, reachable through the
 * static self, holds the grid data arrays, UI handles and timers. Awake registers the instance and
 * loads the shared layer materials. Start creates the main and blueprint object parents, loads
 * prefabs, starts the repeating coroutines and lays out the buttons for either the pre-launch
 * blueprint phase or normal play. toggleBlueprints exchanges every live grid array and list with
 * its blueprint counterpart, so code that reads cellID, channels and the rest afterwards sees the
 * other set. newGameSetup, launchGameButton and startGame take a new game from the blueprint phase
 * into play, and runFirstTimeSetup builds the first terrain over several frames before filling
 * rooms and channels.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

     //this class handles all placement, movement and rotation of tiles/objects

public partial class playerBuilder : MonoBehaviour
{
    //SERIALIZED VARIABLES
    [SerializeField] private GameObject[] hideUIgroup;
    [SerializeField] private GameObject saveGameBtn;
    [SerializeField] private GameObject loadGameBtn;

    //lane
    private List<SpriteRenderer> lanewayGhosts = new List<SpriteRenderer>();
    [SerializeField] private GameObject lanewayGhostPrefab;
    
    
    [SerializeField] private GameObject newPatchDialog;
    
    
    [SerializeField] private GameObject[] screenshotHideUI;
    private SpriteRenderer[] blueGhostRens;
    [SerializeField] private Text FPStxt;
    private int frameCounter;
    [SerializeField] private GameObject launchConfirmDialog;
    public RectTransform sidePanelRect;
    public Transform mainObjectParent, blueprintObjectParent;
    [SerializeField] private GameObject mainButtons;
    [SerializeField] private GameObject blueprintButtons,blueprintButtonsMain,blueprintingToggleButton;
    [SerializeField] private GameObject blueprintButton;
    [SerializeField] private GameObject launchButton;
    [SerializeField] private GameObject checklistMenu;

    //BLUEPRINT ASSIGNMENTS
    public static int[,,,] BchannelID;

    /// <summary>
    /// Blueprint counterparts of channelID and the channel lists below. toggleBlueprints exchanges
    /// them with the live ones, and builds them sized on channelID's channel count while BchannelID
    /// is still null.
    /// </summary>
    public static List<int>[] BchannelAmount;
    public static List<int>[] BchannelsMax;
    public static List<List<cord>>[] Bchannels;
    [SerializeField] private GameObject layerScroller;
    [SerializeField] private RectTransform layerScrollerReferenceRect;
    private IEnumerator layerScrollCoroutine;

    private GameObject[] poops;
    private List<SpriteRenderer> spawnedPoops = new List<SpriteRenderer>();
    
    private LineRenderer ghostLine;
    public GameObject proInfoPrefab;
    public Transform proInfoContent;
    /// <summary>
    /// One flag for each of the ten channels in channelName order. Start sets every flag to true
    /// when jobTasking, so the false at index 1 only lasts when jobTasking is off.
    /// </summary>
    public bool[] productionInfoToggle = { true, false, true, true, true, true, true, true, true, true };
    public int[] lastChannelProduction = new int[10];
    private List<productionInfoListItem> productionInfoListItems = new List<productionInfoListItem>();
    private List<SpriteRenderer> lineNodes = new List<SpriteRenderer>();
    private List<LineRenderer> lineRens = new List<LineRenderer>();
    private GameObject linePrefab;
    public List<List<cord>>[] channelUtilityPaths;
    public List<cord>[] channelUtilityNodes, channelUtilityJobNodes, channelUtilityRemoveNodes;

    //LAYER ASSIGNMENTS
    private int wallDragDirection = 0;
    private List<cord> lastLayer = new List<cord>();
    /// <summary>
    /// Index into terrainGenerator.ruins used by spawnRuins. -1 means no layout is chosen yet, and
    /// the next call then starts at the last layout.
    /// </summary>
    private int ruinsCycle = -1;


    private bool highlightingNew;
    private List<cord> cursorOmitted = new List<cord>();
    public List<Color> cursorOmittedColors = new List<Color>();
    private List<cord> omit = new List<cord>();
    /// <summary>
    /// Static, so the 32 materials loaded by setLayerMaterials are shared by every instance. They
    /// are loaded only while the array is null or empty.
    /// </summary>
    public static Material[] layerMaterials;

    //CAMERA MOVEMENT CONSTANTS
    private float camAcceleration = 0.1666f;
    private float maxCamVelocity = 0.5f;
    private int tweenSpeed = 7;
    private int tweenStep;
    private IEnumerator tweenCoroutine;
    //BUILD-MODE ASSIGNMENTS
    public List<cord> allDraggedTiles = new List<cord>();

    public GameObject[] UIgroup;
    public GameObject ghostCell;
    private List<SpriteRenderer> ghostCells = new List<SpriteRenderer>();
    private int trackNum = 0;
    public AudioClip[] loadedtracks;

    public bool multiplayer = false, serverHost = false;
    public GameObject highlighter;
    private SpriteRenderer highlighterRen;
    private SpriteRenderer[] highlighterRens;

    public GameObject grid;
    public Text txt;
    public Text pointerInfo;
    private bool hoveringOnDepthMeter;

    public GameObject loadingScreen;
    public Text loadingText;

    //STATE DATA
    public int eventClock;

    //RESOURCES DATA
    public int[] mapResources = new int[7];
    public int oxygenProduction;
    public int _foodProTick, foodProduction;
    private int _proTick;

    //PREFAB ASSIGNMENTS
    public GameObject tilePrefabs;
    public GameObject furniturePrefab;
    public GameObject jobGridPrefab;
    public GameObject meeplePrefab, mobPrefab, powericonPrefab;
    public List<SpriteRenderer> noPowerIcon = new List<SpriteRenderer>();
    public Color suspendedColor = Color.red, idleColor = Color.yellow, assignedColor = Color.green;

    //CHANNEL LOGIC ASSIGNMENTS
    public static List<List<cord>>[] channels;
    /// <summary>
    /// Sized [32, 64, 64, channel count] like the other grid ID arrays, with z first and the
    /// channel type last. channels, channelAmount and channelMax are indexed by channel type and
    /// then by entry, and entry 0 is created as an empty list with amount and max 0.
    /// </summary>
    public static int[,,,] channelID;
    public static List<int>[] channelProduction;
    public static List<int>[] channelAmount;
    public static List<int>[] channelMax;
    /// <summary>
    /// Ten channels. channelUnitName uses the same order, so index 5 is Heat in both arrays.
    /// </summary>
    public static string[] channelName = { "Oxygen", "Food", "Electricity", "Water", "Spice", "Heat", "Hydrogen", "Metals", "Minerals", "Volatiles" };
    public static string[] channelUnitName = { "Oxygen production", "Food production", "Power production", "Water stored", "Spice produced", "Heat dissipated", "Fuel pressure", "Metals stored", "Minerals stored", "Volatiles stored" };
    public static int stationValue;
    public Sprite normalSelector, workSelector, workSelectorItem;
    public Sprite salvageSelector;
    public Sprite salvageWallSelectorLEFT, salvageWallSelectorRIGHT, salvageWallSelectoColumn;
    public Sprite cancelSelector, blueprintSelector, rallySelector;
    public Sprite utilityNodeSprite, utilityNodeSpriteSmall;
    
    private int hoveringOnRoom = -1, hoveringOnArea = -1;
    private bool showingArea = true;
    private bool hoveringOnChannel = false;

    public float lastSpeed = 1;

    /// <summary>
    /// alert and dragStart start at (-1,-1,-1), which lies outside every index of the 32×64×64 grid
    /// arrays.
    /// </summary>
    public cord alert = new cord(-1, -1,-1), p, lastp, actualp, dragStart = new cord(-1,-1,-1),
        selectedBed;

    //CURRENT CURSOR CONDITION ASSIGNMENTS
    public bool dragging;
    public int currentRoom, currentArea, currentCircuit, currentHighCircuit, currentFuelLine;
    int lastx, lasty, lastz;
    
    public float moveX=0.0f, moveY=0.0f;
    private float scrollAxis=0.0f;

    private List<cord> adjacents = new List<cord>();
    private List<Color> adjacentColors = new List<Color>();

    //CURRENT PLACING CONDITION ASSIGNMENTS
    public int placingNumber = 0;
    public int placingType = 0;
    public int rotation = 0;
    public bool placing = true;

    //PRODUCTION / JOB MODE TOGGLE
    public bool jobTasking = true;
    public bool blueprinting;

    //CAMERA MOVEMENT TOGGLES
    private bool moveCameraUp;
    private bool moveCameraDown;
    private bool moveCameraLeft;
    private bool moveCameraRight;

    //CAMERA FOLLOW TARGET
    public meeple camFollowID;
    public Text camFollowBehaviour;
    int repairFlashCount;
    private int camTick;

    //CINEMATIC BLEND
    public IEnumerator camBlend;
    private IEnumerator meteorCoroutine;
    private float camBlendInc;

    /// <summary>
    /// loading starts true; runFirstTimeSetup sets it true again while it generates terrain and
    /// false when it finishes.
    /// </summary>
    public bool loading = true, travelling;

    bool buildable;
    public List<cord> asteroid = new List<cord>();

    //HYPER STORAGE
    public bool showingHyperdrive, chargingHyperdrive;
    public int hyperCharge;

    //METEOR SHOWER STORAGE
    public bool showingAsteroid, showingClearance;
    public int asteroidType = 0;
    bool meteorShower;
    /// <summary>
    /// runFirstTimeSetup sets this to -1000 once the first station is built.
    /// </summary>
    public int meteorTimer = 0;
    private GameObject meteorText;

    //PLANET RESOURCES
    public List<int>[] asteroidResources = new List<int>[12];
    /// <summary>
    /// Like asteroidResources above, these are twelve slots whose lists stay null until something
    /// assigns them.
    /// </summary>
    public List<int>[] asteroidRichness = new List<int>[12];

    //environmental danger levels
    public int climateDanger;
    public int pirateDanger;

    //Singleton instance
    public static playerBuilder self;
    
    /// <summary>
    /// Captures a 16×16 patch around origin on all 32 layers and appends it to four text files as
    /// comma-separated list literals, one block per call. Only cells with a non-zero cell or item
    /// ID are kept. The four lists stay index-aligned, so entry i in each file describes the same
    /// tile.
    /// </summary>
    public void saveDebris(cord origin)
    {
        List<int> cellID = new List<int>(), itemID = new List<int>(), itemRot = new List<int>();
        List<cord> cords = new List<cord>();

        for (int z = 0; z < 32; z++)
        {
            for (int y = -8; y < 8; y++)
            {
                for (int x = -8; x < 8; x++)
                {
                    // The loop variables are crossed: y shifts the x axis and x shifts the y axis.
                    // With origin (30,30) and y = x = -8, the cell checked is (38,38,z).
                    cord check = new cord(origin.x - y, origin.y - x, z);
                    // Stores the offset from origin rather than the absolute cell, which works out
                    // to (y, x, z). For the example above that is (-8,-8,z), and each axis stays
                    // in the range -8 to 7.
                    cord normalize = new cord(origin.x - check.x, origin.y - check.y, z);


                    // Skips cells that fall off the grid when origin is near an edge.
                    if (cellInRange(check))
                    {
                        if (playerBuilder.cellID[z, check.x, check.y] != 0 || playerBuilder.itemID[z, check.x, check.y] != 0)
                        {
                            cords.Add(normalize);
                            cellID.Add(playerBuilder.cellID[z, check.x, check.y]);
                            itemID.Add(playerBuilder.itemID[z, check.x, check.y]);
                            itemRot.Add(playerBuilder.itemRotation[z, check.x, check.y]);
                        }
                    }
                }
            }
        }

        // Each block opens on a new line with a list header. The closing "}," added after the loop
        // lets blocks from later calls follow as further entries.
        string compiledCords = System.Environment.NewLine + "new List<cord>{";
        string compiledCells = System.Environment.NewLine + "new List<int>{";
        string compiledItems = System.Environment.NewLine + "new List<int>{";
        string compiledRots = System.Environment.NewLine + "new List<int>{";

        for (int i = 0; i < cords.Count; i++)
        {
            compiledCords += "new cord(" + cords[i].x + "," + cords[i].y + "," + cords[i].z + ")";
            compiledCells += cellID[i];
            compiledItems += itemID[i];
            compiledRots += itemRot[i];

            // Commas go only between entries, so a capture with no non-empty cells writes "{}".
            if (i < cords.Count - 1)
            {
                compiledCords += ",";
                compiledCells += ",";
                compiledItems += ",";
                compiledRots += ",";
            }
        }

        compiledCords += "},";
        compiledCells += "},";
        compiledItems += "},";
        compiledRots += "},";


        string existingCords = string.Empty;
        string existingCells = string.Empty;
        string existingItems = string.Empty;
        string existingRots = string.Empty;

        // The files live in Unity's persistentDataPath, and WriteAllText creates any that do not
        // exist yet.
        string path = Path.Combine(Application.persistentDataPath, "debrisCords.txt");
        string path2 = Path.Combine(Application.persistentDataPath, "debrisCells.txt");
        string path3 = Path.Combine(Application.persistentDataPath, "debrisItems.txt");
        string path4 = Path.Combine(Application.persistentDataPath, "debrisItemRots.txt");

        if (File.Exists(path))
            existingCords = File.ReadAllText(path);

        if (File.Exists(path2))
            existingCells = File.ReadAllText(path2);

        if (File.Exists(path3))
            existingItems = File.ReadAllText(path3);

        if (File.Exists(path4))
            existingRots = File.ReadAllText(path4);

        // Every file gains exactly one block per call, which keeps block n of each file describing
        // the same capture.
        existingCords += compiledCords;
        existingRots += compiledRots;
        existingCells += compiledCells;
        existingItems += compiledItems;

        File.WriteAllText(path, existingCords);
        File.WriteAllText(path2, existingCells);
        File.WriteAllText(path3, existingItems);
        File.WriteAllText(path4, existingRots);
    }
    
    /// <summary>
    /// Stamps one stored ruin layout from terrainGenerator at pos, moving backwards through the
    /// layouts across calls. Offsets are added to pos on x and y, while z is used as an absolute
    /// layer. Cells and items are placed through CommissionCellChange and CommissionItemChange, the
    /// same cell call runFirstTimeSetup uses for terrain.
    /// </summary>
    public void spawnRuins(cord pos)
    {
        // With no layouts loaded, ruinsCycle would become -1 below and indexing ruins[-1] would
        // throw.
        if (terrainGenerator.ruins.Count == 0)
            return;

        if (ruinsCycle == -1)
            ruinsCycle = terrainGenerator.ruins.Count - 1;
        
        for (int i = 0; i < terrainGenerator.ruins[ruinsCycle].Count; i++)
        {
            cord check = new cord(pos.x + terrainGenerator.ruins[ruinsCycle][i].x, 
                                pos.y + terrainGenerator.ruins[ruinsCycle][i].y, 
                                terrainGenerator.ruins[ruinsCycle][i].z);

            if (cellInRange(check))
            {
                // Zero entries are skipped, so whatever cell or item is already at that spot stays
                // as it was.
                if (terrainGenerator.ruinsCells[ruinsCycle][i] != 0)
                    CommissionCellChange(check.x, check.y, check.z, terrainGenerator.ruinsCells[ruinsCycle][i]);

                if (terrainGenerator.ruinsItems[ruinsCycle][i] != 0)
                    CommissionItemChange(check.x, check.y, check.z, 
                    terrainGenerator.ruinsItems[ruinsCycle][i], terrainGenerator.ruinsRotations[ruinsCycle][i], null);
            }
        }
        
        // After layout 0 this reaches -1, so the next call wraps back to the last layout. With
        // three layouts, the calls use 2, 1, 0, 2, and so on.
        ruinsCycle--;
    }

    /// <summary>
    /// Awake runs before Start, so self is set before other components' Start methods read
    /// playerBuilder.self.
    /// </summary>
    private void Awake()
    {
        self = this;
               

        if (layerMaterials == null || layerMaterials.Length == 0)
            setLayerMaterials();
    }

    /// <summary>
    /// Loads Materials/layer0 through Materials/layer31 from Resources: 32 entries, matching the 32
    /// z layers of the grid arrays.
    /// </summary>
    void setLayerMaterials()
    {
        layerMaterials = new Material[32];

        for (int i = 0; i < layerMaterials.Length; i++)
            layerMaterials[i] = Resources.Load<Material>("Materials/layer"+i);
    }

    /// <summary>
    /// Exchanges the live and blueprint data sets and shows whichever object parent was hidden, so
    /// calling it twice restores the original assignment. It does nothing in the pre-launch phase.
    /// Before the exchange it sets game speed to 0, clears the current placement selection and
    /// stops the blueprint ghost rendering.
    /// </summary>
    public void toggleBlueprints()
    {
        if (startingBlueprint)
            return;

        builderUI.self.setSpeed(0);
        placingType = 0;
        placingNumber = 0;
        blueprintGhoster.self.stopRender();

        // On first use the blueprint channel buffers are built with channelID's channel count.
        // Each type holds one entry with amount and max 0, so the exchange below never hands null
        // channel data to the live side.
        if (BchannelID == null || Bchannels.Length == 0)
        {
            BchannelAmount = new List<int>[channelID.GetLength(3)];
            BchannelID = new int[32, 64, 64, channelID.GetLength(3)];

            Bchannels = new List<List<cord>>[channelID.GetLength(3)];

            BchannelsMax = new List<int>[channelID.GetLength(3)];

            for (int u = 0; u < Bchannels.Length; u++)
            {
                Bchannels[u] = new List<List<cord>>();
                Bchannels[u].Add(new List<cord>());

                BchannelAmount[u] = new List<int>();
                BchannelsMax[u] = new List<int>();
                BchannelAmount[u].Add(0);
                BchannelsMax[u].Add(0);
            }
        }

        // Read before Bdocks and BdockStatus are overwritten. If no blueprint dock status exists
        // yet, fresh empty lists go to the live side instead of null.
        List<cord> bdocks = BdockStatus == null ? new List<cord>() : Bdocks;
        List<int> bdockstatus = BdockStatus == null ? new List<int>() : BdockStatus;
        
        cursorOmitted.Clear();
        cursorOmittedColors.Clear();
        hideAsteroid();
        hideRoom(currentRoom);

        //COLLECT TEMP DATA FROM BLUEPRINT PARENT (BUFFER)
        int[,,] tempcellID = BcellID;
        int[,,] tempLwallID = BLwallID;
        int[,,] tempRwallID = BRwallID;
        int[,,] tempCwallID = BCwallID;
        int[,,] tempItemID = BitemID;
        int[,,] tempItemRot = BitemRot;
        int[,,,] tempchannelID = BchannelID;
        int[,,] temproomID = BroomID;
        int[,,] tempareaID = BareaID;
        GameObject[,,] temptiles = tilesB;
        GameObject[,,] tempitems = itemsB;
        SpriteRenderer[,,] tempItemRens = itemRensB;
        SpriteRenderer[,,] temptileRens = tileRensB;
        SpriteRenderer[,,] tempLwallRens = LwallRensB;
        SpriteRenderer[,,] tempRwallRens = RwallRensB;
        SpriteRenderer[,,] tempCwallRens = CwallRensB;
        List<List<cord>>[] tempChannels = Bchannels;
        List<List<cord>> temprooms = Brooms;
        List<List<cord>> tempareas = Bareas;
        List<int> temproomOxygen = BroomOxygen;
        List<int>[] tempchannelAmount = BchannelAmount;
        List<int>[] tempchannelMax = BchannelsMax;



        //DUMP MAIN DATA IN BLUEPRINT PARENT (BUFFER)
        Bdocks = docks;
        // The live set now becomes the stored blueprint set.
        BdockStatus = dockStatus;
        BcellID = cellID;
        BLwallID = LwallID;
        BRwallID = RwallID;
        BCwallID = CwallID;
        BitemID = itemID;
        BitemRot = itemRotation;
        BchannelID = channelID;
        BroomID = roomID;
        BareaID = areaID;
        tilesB = tiles;
        itemsB = items;
        itemRensB = itemRens;
        tileRensB = tileRens;
        LwallRensB = LwallRens;
        RwallRensB = RwallRens;
        CwallRensB = CwallRens;
        Brooms = rooms;
        Bareas = areas;
        Bchannels = channels;
        BchannelsMax = channelMax;
        BroomOxygen = roomOxygen;
        BchannelAmount = channelAmount;
        





        //RETRIEVE TEMP DATA INTO MAIN OBJECT PARENT
        docks = bdocks;
        // The held blueprint set becomes live, which completes the exchange.
        dockStatus = bdockstatus;
        cellID = tempcellID;
        LwallID = tempLwallID;
        RwallID = tempRwallID;
        CwallID = tempCwallID;
        itemID = tempItemID;
        itemRotation = tempItemRot;
        channelID = tempchannelID;
        roomID = temproomID;
        areaID = tempareaID;
        tiles = temptiles;
        items = tempitems;
        itemRens = tempItemRens;
        tileRens = temptileRens;
        LwallRens = tempLwallRens;
        RwallRens = tempRwallRens;
        CwallRens = tempCwallRens;
        rooms = temprooms;
        areas = tempareas;
        channels = tempChannels;
        roomOxygen = temproomOxygen;
        channelAmount = tempchannelAmount;
        channelMax = tempchannelMax;




        // The blueprint parent's active flag flips on each call and decides everything below.
        blueprintObjectParent.gameObject.SetActive(!blueprintObjectParent.gameObject.activeSelf);

        // While the blueprint parent is shown, the main parent is moved 9999 units up rather than
        // deactivated. It returns to the origin when the blueprint parent is hidden.
        if (!blueprintObjectParent.gameObject.activeSelf)
            mainObjectParent.gameObject.transform.position = new Vector3(0, 0, 0);
        else
            mainObjectParent.gameObject.transform.position = new Vector3(0, 9999, 0);

        // Job tasking and the main buttons are on only while the blueprint parent is hidden; the
        // blueprint buttons follow the opposite state.
        jobTasking = !blueprintObjectParent.gameObject.activeSelf;
        mainButtons.SetActive(!blueprintObjectParent.gameObject.activeSelf);
        blueprintButtonsMain.SetActive(blueprintObjectParent.gameObject.activeSelf);
        // Redraws the current layer from the newly live arrays, then forces the side panel layout
        // to update at once for the changed buttons.
        setLayer(p.z);
        LayoutRebuilder.ForceRebuildLayoutImmediate(sidePanelRect);
    }

    /// <summary>
    /// Empties the live grid ID arrays, channel data and room data, but only while blueprinting or
    /// in the pre-launch phase. It first calls checklist.clearBuilt.
    /// </summary>
    public void clearBlueprint()
    {
        if (!isBlueprinting() && !startingBlueprint)
            return;



        checklist.clearBuilt();

        // Only objects whose two grid indices lie between 15 and 47 are hidden, yet the arrays
        // below are replaced at full 64×64 size on all 32 layers.
        for (int z = 0; z < 32; z++)
            for (int y = 15; y < 48; y++)
                for (int x = 15; x < 48; x++)
                {
                    // Null checks are needed because not every grid slot holds a tile or item
                    // object.
                    if (tiles[z, y, x] != null)
                        tiles[z, y, x].SetActive(false);

                    if (items[z, y, x] != null)
                        items[z, y, x].SetActive(false);
                }

        cellID = new int[32, 64, 64];
        LwallID = new int[32, 64, 64];
        RwallID = new int[32, 64, 64];
        CwallID = new int[32, 64, 64];
        itemID = new int[32, 64, 64];

        // channelAmount is sized from the old channelID before that array is replaced. The new
        // channelID keeps the same channel count, so both sizes agree.
        channelAmount = new List<int>[channelID.GetLength(3)];
        channelID = new int[32, 64, 64, channelID.GetLength(3)];
        channels = new List<List<cord>>[channelID.GetLength(3)];
        channelMax = new List<int>[channelID.GetLength(3)];

        // Each channel type gets the same single placeholder entry that toggleBlueprints creates
        // for the blueprint buffers.
        for (int u = 0; u < channels.Length; u++)
        {
            channels[u] = new List<List<cord>>();
            channels[u].Add(new List<cord>());

            channelAmount[u] = new List<int>();
            channelMax[u] = new List<int>();
            channelAmount[u].Add(0);
            channelMax[u].Add(0);
        }

        // Room IDs, room tile lists and room oxygen are reset together so their indices stay
        // aligned.
        roomID = new int[32, 64, 64];
        rooms = new List<List<cord>>();
        roomOxygen = new List<int>();
    }

    // Use this for initialization
    void Start()
    {
        // Creates both parents at runtime, replacing any inspector references. The local variable
        // is reused: it first holds the main parent, then the blueprint parent.
        GameObject blueprintParentObject = new GameObject("MainObjectParent");
        mainObjectParent = blueprintParentObject.transform;

        blueprintParentObject = new GameObject("BlueprintObjectParent");
        blueprintObjectParent = blueprintParentObject.transform;

        // Only one parent starts active, chosen by jobTasking.
        if (jobTasking)
            blueprintObjectParent.gameObject.SetActive(false);
        else
            mainObjectParent.gameObject.SetActive(false);

        mainButtons.SetActive(mainObjectParent.gameObject.activeSelf);
        blueprintButtons.SetActive(blueprintObjectParent.gameObject.activeSelf);
        // The blueprint toggle is hidden whenever the blueprint buttons are showing.
        if (blueprintButtons.activeSelf)
            blueprintingToggleButton.SetActive(false);

        LayoutRebuilder.ForceRebuildLayoutImmediate(sidePanelRect);

        // The ghost line comes from the same utilityLine prefab that linePrefab loads below, and
        // it starts hidden.
        if (ghostLine == null)
            ghostLine = Instantiate((GameObject)Resources.Load("Prefabs/utilityLine"), transform.position, Quaternion.identity).GetComponent<LineRenderer>();

        ghostLine.gameObject.SetActive(false);

        // Loads prefabs poop1 to poop6 into slots 0 to 5.
        poops = new GameObject[6];

        for (int i = 0; i < poops.Length; i++)
            poops[i] = (GameObject)Resources.Load("Prefabs/poop" + (i + 1));

        linePrefab = (GameObject)Resources.Load("Prefabs/utilityLine");

        grid = builderUI.self.grid;
        txt = builderUI.self.xyzText;
        meteorText = builderUI.self.meteorText;

        highlighterRen = highlighter.GetComponent<SpriteRenderer>();

        firstCellOrigin = builderUI.self.firstCellOrigin.position;

        loadingScreen.SetActive(true);
        Time.timeScale = 1f;
        builderUI.self.toggleSpeed();

        // These coroutines start in both modes; productionClock below starts only when jobTasking.
        StartCoroutine(circuitPowerCheck());
        StartCoroutine(meteorClock());
        StartCoroutine(eventTimer());
        StartCoroutine(productionMeasurer());
        StartCoroutine(frameRateDisplay());
        StartCoroutine(HyperdriveCharger());

        
        if (jobTasking)
        {
            StartCoroutine(productionClock());
            // Turns on every production info flag, overriding the initial false at index 1.
            for (int p = 0; p < productionInfoToggle.Length; p++)
                productionInfoToggle[p] = true;
        }

        StartCoroutine(moveCam());

        if (jobTasking)
        {
            if (!dataController.data.doingTutorial)
            {
                saveAndLoad.self.startAutosaveClock();
                tipHandler.addTip(16);
            }
        }

        else
        {
            tipHandler.addTip(21);
            tipHandler.addTip(22);
            tipHandler.addTip(23);
        }

        // In play, the current track starts now, the next is scheduled after its length, and
        // trackNum advances. Otherwise playNextTrack starts with an argument of 5 and trackNum
        // stays as it is.
        if (trackNum < loadedtracks.Length)
        {
            if (jobTasking)
            {
                AudioHandler.self.newSoundtrack(loadedtracks[trackNum], true);
                StartCoroutine(playNextTrack(loadedtracks[trackNum].length));
                trackNum++;
            }
            else
            {
                StartCoroutine(playNextTrack(5));
            }
        }

        // The pre-launch phase overrides the buttons set above: saving and loading are hidden, and
        // the launch, checklist and blueprint controls are shown.
        if (startingBlueprint)
        {
            jobTasking = false;
            saveGameBtn.SetActive(false);
            loadGameBtn.SetActive(false);
            blueprintButton.SetActive(true);
            launchButton.SetActive(true);
            checklistMenu.SetActive(true);
            blueprintButtons.SetActive(true);
            blueprintingToggleButton.SetActive(false); //SO THAT YOU CANNOT ACCESS IT WHILE YOU ARE TOGGLED TO BLUEPRINT MODE FIRST, BUT IS NOT UNTIL AFTER LAUNCH
            mainButtons.SetActive(false);

            //generate a random set of names
            for (int i = 0; i < builderUI.self.firstMeepNames.Length; i++)
            {
                builderUI.self.firstMeepNames[i] = nameList.getRandomName();
            }
        }
        
        else
        {
            blueprintButton.SetActive(false);
            launchButton.SetActive(false);
            checklistMenu.SetActive(false);
            saveGameBtn.SetActive(true);
            loadGameBtn.SetActive(true);
        }
        
        LayoutRebuilder.ForceRebuildLayoutImmediate(sidePanelRect);
    }

    /// <summary>
    /// Prepares a fresh game in the pre-launch phase. It generates a system, creates new gameData
    /// with fixed starting names at location 3, body 0, marks that body as occupied under the
    /// station's file name, sets difficulty 0 everywhere and gives a new-game inventory. The main
    /// parent becomes active with jobTasking off, so building works on the live arrays, and the
    /// buttons match the startingBlueprint branch of Start.
    /// </summary>
    public void newGameSetup()
    {
        string text = "First Station";
        planetHandler.generateNewSystem(0, 8);

        dataController.data = new gameData();
        dataController.data.stationName = text;
        dataController.data.stationFileName = "0";
        dataController.data.systemName = "Vacarro";
        dataController.data.systemLocation = 3;
        dataController.data.systemBody = 0;

        dataController.maindata.currentStation = dataController.data.stationFileName;
        dataController.maindata.currentStationName = dataController.data.stationName;
        planetHandler.systemLocations[3].bodies[0].occupant = 1;
        planetHandler.systemLocations[3].bodies[0].occupantName = dataController.data.stationFileName;

        // While this is true, toggleBlueprints does nothing and clearBlueprint runs even outside
        // blueprinting; startGame clears it.
        startingBlueprint = true;

        inventory.self.setNewGameInv(0);

        dataController.data.difficulty = 0;
        dataController.maindata.difficulty = 0;
        

        difficulty = 0;

        mainObjectParent.gameObject.SetActive(true);
        blueprintObjectParent.gameObject.SetActive(false);
        jobTasking = false;
        blueprintButton.SetActive(true);
        saveGameBtn.SetActive(false);
        loadGameBtn.SetActive(false);
        launchButton.SetActive(true);
        checklistMenu.SetActive(true);
        blueprintButtons.SetActive(true);
        blueprintingToggleButton.SetActive(false);
        mainButtons.SetActive(false);

        //generate a random set of names
        for (int i = 0; i < builderUI.self.firstMeepNames.Length; i++)
        {
            builderUI.self.firstMeepNames[i] = nameList.getRandomName(); 
        }

        FactionHandler.GenerateMainFactions();

        LayoutRebuilder.ForceRebuildLayoutImmediate(sidePanelRect);
    }

    public void launchGameButton()
    {
        // Goes to crew setup only when every checklist entry is set, and otherwise shows the
        // confirm dialog. An empty checklist counts as ready.
        bool ready = true;

        for (int i = 0; i < checklist.got.Length; i++)
            if (!checklist.got[i])
            {
                ready = false;
                break;
            }

        if (ready)
            builderUI.self.toggleMeepSetup();

        else
            toggleLaunchConfirmDialog();
    }

    /// <summary>
    /// Shows the dialog if it is hidden and hides it if it is shown.
    /// </summary>
    public void toggleLaunchConfirmDialog()
    {
        launchConfirmDialog.SetActive(!launchConfirmDialog.activeSelf);
    }

    /// <summary>
    /// Leaves the pre-launch phase. It restores the play buttons, turns jobTasking on and clears
    /// startingBlueprint so toggleBlueprints works again, then builds the first station over
    /// several frames.
    /// </summary>
    public void startGame()
    {
        builderUI.self.hideTooltip();
        jobTasking = true;
        saveGameBtn.SetActive(true);
        loadGameBtn.SetActive(true);
        blueprintButton.SetActive(false);
        launchButton.SetActive(false);
        checklistMenu.SetActive(false);
        blueprintButtons.SetActive(false);
        blueprintingToggleButton.SetActive(true);
        mainButtons.SetActive(true);
        startingBlueprint = false;
        LayoutRebuilder.ForceRebuildLayoutImmediate(sidePanelRect);

        StartCoroutine(runFirstTimeSetup());
    }

    private IEnumerator runFirstTimeSetup()
    {
        loadingScreen.SetActive(true);
        // Yields a frame so the loading screen is drawn before the heavy work; the second yield
        // does the same for the new text.
        yield return null;

        loading = true;
        loadingText.text = locHandler.getUItranslation("Setting up first station...");
        yield return null;

        // The current game data is set aside and replaced with a blank object, which
        // generateFirstLocation fills with parallel cell lists. The data set aside here is
        // restored further down.
        gameData tempdata = dataController.data;
        dataController.data = new gameData();
        terrainGenerator.generateFirstLocation();
        //program terrain projection into dataController.data.cellID
        
        int incrementalWait = 0;

        // The lists are parallel: entry i of cellxcord, cellycord, cellzcord and cellID describes
        // one cell.
        for (int i = 0; i < dataController.data.cellID.Count; i++)
        {
            CommissionCellChange(dataController.data.cellxcord[i], dataController.data.cellycord[i], dataController.data.cellzcord[i], 
                dataController.data.cellID[i]);

            incrementalWait++;
            // Yields once every 22 cells: the counter reaches 22 on the 22nd cell, passes 21 and
            // resets. With 100 cells that gives 4 yields, and the last 12 cells finish in the
            // final frame.
            if (incrementalWait > 21)
            {
                incrementalWait = 0;
                yield return null;
            }
        }

        shipHandler.ships.Clear();

        planetHandler.self.generateSystemFromLocations();
        // The data set aside earlier goes back before saving, so the save is made from it rather
        // than from the terrain-only object.
        dataController.data = tempdata;
        dataController.saveGameData(false);
        // Areas, rooms and then channels are recalculated from the new grid before rooms and
        // channels are filled below.
        calibrateAreaAssignment();
        calibrateRoomAssignment();
        calibrateChannelAssignments();

        meteorTimer = -1000; //no asteroids til new station placed

        // Room 0 is skipped. Each other room gets 100 oxygen per tile, so a 12-tile room starts at
        // 1200.
        for (int i = 1; i < rooms.Count; i++)
        {
            if (rooms[i].Count > 0 && roomOxygen.Count > 0)
                    roomOxygen[i] = rooms[i].Count * 100;
        }

        for (int i = 1; i < channelMax.Length; i++)
        {
            // Index 5 is skipped, and index 0 too because the loop starts at 1; in channelName
            // order those are Heat and Oxygen.
            if (i == 5)
                continue;

            for (int j = 0; j < channelMax[i].Count; j++)
            {
                // Every remaining channel entry starts full, with its amount equal to its max.
                channelAmount[i][j] = channelMax[i][j];

            }
        }

        // Crew, the loading flag and starter resources are handled next, and CampaignCheck runs
        // last.
        builderUI.self.spawnStartingMeepleToStation();
        loading = false;
        loadingScreen.SetActive(false);
        inventory.AddStarterResources();

        CampaignCheck();
    }
    
    /// <summary>
    /// Loads this event at most once per game data: flag 0 is set to 1 after loading, so later
    /// calls do nothing.
    /// </summary>
    public void FirstSquidcheck()
    {
        if (dataController.data.gameFlags[0] == 0)
        {
            EventSystemHandler.LoadEvent("TentacleyGuests0", 0);
            dataController.data.gameFlags[0] = 1;
        }
    }

    /// <summary>
    /// Same one-time gate as FirstSquidcheck, using flag 1 and the second event.
    /// </summary>
    public void FirstBigSquidcheck()
    {
        if (dataController.data.gameFlags[1] == 0)
        {
            EventSystemHandler.LoadEvent("TentacleyGuests1", 0);
            dataController.data.gameFlags[1] = 1;
        }
    }
}
