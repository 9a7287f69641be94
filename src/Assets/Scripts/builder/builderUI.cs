using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class builderUI : MonoBehaviour
{
    //Naming panel variables
    [SerializeField] GameObject namingPanel;
    [SerializeField] Text namingCaptain, namingFaction, namingStation;
    [SerializeField] InputField namingCaptainInput, namingFactionInput, namingStationInput;


    //Faction hostile message reminders
    IEnumerator alertpointing;
    [SerializeField] GameObject alertPointer;

    //Faction docking UI
    [SerializeField] GameObject hyperJumpConfirm;

    //Hyperjumping variables.
    [SerializeField] GameObject hyperChargePanel;
    [SerializeField] Image hyperChargeBar;
    [SerializeField] GameObject hyperChargeBtn;

    //Communication control
    public GameObject commsPanel;
    public bool commsOpen;
    [SerializeField] GameObject commsPanelListItemPrefab;
    [SerializeField] Transform commsPanelListItemParent;
    /// <summary>
    /// Unity serializes this private list, so the list saved with the scene or prefab replaces the
    /// one created by this initializer.
    /// </summary>
    [SerializeField] List<commsPanelListItem> commsPanelListItems = new List<commsPanelListItem>();

    //New ShipConstruction Menu
    [SerializeField] Text ShipConstructionDetailsText;
    [SerializeField] InputField ShipConstructionNameField;
    [SerializeField] Image ShipConstructionMainDisplay, ShipConstructionAltDisplay, ShipConstructionLinesDisplay;
    [SerializeField] RectTransform ShipConstructionMainDisplayRect, ShipConstructionAltDisplayRect, ShipConstructionLinesDisplayRect;
    /// <summary>
    /// Not serialized, so this list and the cost list below start empty on every load and are
    /// filled only at runtime.
    /// </summary>
    List<ShipClassListItem> ShipClassListItems = new List<ShipClassListItem>();
    List<Text> ShipConstructionCostItems = new List<Text>();
    [SerializeField] GameObject ShipConstructionResourceListPrefab, ShipConstructionShipListPrefab;
    [SerializeField] Transform ShipConstructionResourceList, ShipConstructionShipList;

    //Meeple recruitment through communication panel
    public MigrantPanel migrantPanel;
    public generatedStats awaitingMigrant;
    public playerShipObject awaitingMigrantShip;
    public Vector3Int awaitingMigrantID;
    int awaitingMeepleMainRole = 0;

    //Ship Color
    [SerializeField]
    RGBPicker shipColorPicker, constructionColorPicker;
    
    //First meeple set up. these arrays are to be filled manually.
    public int[,] firstMeepAttributes = new int[4, 4]
    {
        { 1, 3, 3, 2 },
        { 3, 1, 2, 3 },
        { 3, 4, 1, 1 },
        { 2, 2, 3, 2 },
    };

    /// <summary>
    /// Unity does not serialize multidimensional arrays. These first-meeple tables never appear in
    /// the Inspector, so the initializers here are the only source of their values. Each row of the
    /// attribute table above sums to 9, for example 1+3+3+2 and 3+4+1+1. The declared sizes must
    /// match the initializer exactly, so adding a column to a row also means changing 13, or the
    /// code will not compile.
    /// </summary>
    public int[,] firstMeepSkills = new int[4, 13]
    {
        { 1, 1, 1, 1, 1, 2, 2, 2, 2, 2, 3, 3, 3 },
        { 1, 1, 1, 1, 2, 2, 2, 2, 1, 3, 3, 3, 3 },
        { 1, 1, 1, 1, 1, 2, 2, 1, 1, 3, 3, 2, 2 },
        { 1, 1, 1, 1, 1, 2, 2, 1, 1, 3, 3, 2, 1 },
    };

    /// <summary>
    /// Every row holds seven 1s out of 18 entries, and columns 5, 10, 13 and 17 are set in all four
    /// rows. All three tables have four rows, but C# checks each one only against its own declared
    /// size, so nothing here keeps their row counts equal.
    /// </summary>
    public int[,] firstMeepTraits = new int[4, 18]
    {
        { 0, 1, 0, 0, 1, 1, 0, 1, 0, 0, 1, 0, 0, 1, 0, 0, 0, 1 },
        { 0, 0, 1, 0, 0, 1, 1, 1, 0, 0, 1, 0, 0, 1, 0, 0, 0, 1 },
        { 0, 0, 1, 0, 1, 1, 0, 0, 1, 0, 1, 0, 0, 1, 0, 0, 0, 1 },
        { 0, 1, 0, 0, 1, 1, 0, 0, 0, 1, 1, 0, 0, 1, 0, 0, 0, 1 }
    };

    /// <summary>
    /// Unlike the tables above, this one-dimensional array is serialized. Its length and contents
    /// come from the Inspector, and nothing here ties it to the four table rows.
    /// </summary>
    public string[] firstMeepNames;

    [SerializeField] Canvas canvas;
    [SerializeField] RectTransform statsGroupRect;

    public int selectedDock;
    [SerializeField] Sprite rotateIcon;

    [SerializeField] Transform clearanceContentList;
    [SerializeField] GameObject clearanceSlotPrefab;
    public List<clearanceSlot> clearanceSlots;
    //Multi-placing variables. For instance wires, belts, and scaffolds.
    public GameObject cellPointerPrefab;
    /// <summary>
    /// Private, not serialized and with no initializer, so this is null until assigned. The same
    /// holds for meepleSlots, traderListItems, setupTraitListItems, setupSkillListItems,
    /// creditIcons and meepleRoleCost.
    /// </summary>
    List<GameObject> cellPointers;

    //Meeple menu
    List<meepJobSlot> meepJobSlots = new List<meepJobSlot>();
    List<skillViewListItem> meepSkillSlots = new List<skillViewListItem>();
    List<traitLine> meepTraitLines = new List<traitLine>();
    [SerializeField] GameObject meepJobSlotPrefab;

    //The tooltip for the utility panel
    public GameObject utilityMenu;
    public Text utilityHeader;

    public GameObject tooltip;
    [SerializeField] GameObject tooltipRecipeLinePrefab, tooltipImageLinePrefab;
    [SerializeField] Text tooltipMinor, tooltipTitle, tooltipDescription;
    [SerializeField] Transform tooltipRecipeList, tooltipImageList;
    List<tooltipImgLine> tooltipImageLines = new List<tooltipImgLine>();
    List<tooltipRecipeLine> tooltipRecipeLines = new List<tooltipRecipeLine>();

    //research
    public GameObject researchMenu;
    [SerializeField] GameObject researchButtonPrefab;
    public Transform researchPanel;
    /// <summary>
    /// Public lists are serialized by Unity, so after loading they hold the Inspector contents, or
    /// are empty, rather than null.
    /// </summary>
    public List<researchButton> researchButtons;

    //Channels
    public List<Image> channelListItem;
    public List<Text> channelListItemtxt;
    public GameObject channelListPrefab;
    public Transform channelList;

    //Docking menu
    public int lastSelectedDock;
    public bool showingDockInfo;
    public GameObject dockingMenu;
    public GameObject dockingMainMenu;
    public GameObject dockingConstructionMenu;
    int viewedShipToBuild;
    public GameObject dockingShipMenu;
    public Text dockingConstructionRecipe;
    public Button dockingConstructionButton;
    public Button tradeButton;
    public Text tradeButtonTxt;
    public Text tradeStatus;

    //Docking meeple
    public Image meepHead;
    public Image[] meepTorso;
    public Image[] meepLeftleg;
    public Image[] meepLeftarm;
    public Image[] meepRightleg;
    public Image[] meepRightarm;

    public GameObject whitePlane;
    public Sprite noSlotIcon;
    public Transform cat1parent, cat2parent, cat3parent, cat4parent;
    public Text cat1txt, cat2txt, cat3txt, cat4txt;   //For Category Names
    public float buildSlotDiameter;

    //Miscellaneous displays
    public Text creditDisplay;
    public Text buildingCredits;
    
    public GameObject hierarchyMenu;
    public positionButton[] positionButtons;
    public InputField newNameField;
    public GameObject evictBTN;

    #region player quarters
    public GameObject quarterMenu;
    public Text quarterMenuStatus;
    public Text quarterMenuValue;
    public Text quarterMenuOwner;
    public bool showingQuartInfo;
    public bool assigningQuarters;
    public bool assigningCrew;
    #endregion

    #region wiki
    public GameObject wikiMenu;
    public GameObject openTopic;
    public GameObject openCategory;
    #endregion

    public Image whiteScreen;
    public Text whiteScreenText;

    public GameObject bob;

    public GameObject researchNotify;
    public Text techsText;

    public GameObject clearanceMenu;
    public GameObject clearanceInfo;
    public Image[] clearanceInfoimg;
    public Text[] clearanceInfotxt;
    public Image[] clearanceimg;
    public Text[] clearancetxt;

    #region faction and tech levels
    /// <summary>
    /// Static fields belong to the type, not to this component. They are shared by every builderUI,
    /// are not serialized, and keep their values when the object is destroyed or a scene is
    /// reloaded.
    /// </summary>
    public static int credits;
    public static int renown;
    public static int creditRenown;  //Total accumulated over the playerShip's life.
    /// <summary>
    /// Unity does not serialize dictionaries, and this field is static as well, so it is filled
    /// only by code.
    /// </summary>
    public static Dictionary<int, tech> techs;    //For the trees and special recipe requirements
    public static int researchAssigned;
    public static int rank;
    public static int[] ranks; //The required renowns for each rank.
    #endregion

    public GameObject blueprintMenu;

    public GameObject loadingScreen;

    //Particle effects

    public List<GameObject> meteors;
    public List<GameObject> bombs;
    public List<GameObject> largeLasers;
    public List<GameObject> shieldEffects;
    /// <summary>
    /// Unity does not serialize nested lists, so this field does not appear in the Inspector and
    /// stays null until assigned.
    /// </summary>
    public List<List<GameObject>> cachedChunks;

    private List<SpriteRenderer> creditIcons;
    public GameObject creditIconPrefab;
    public GameObject[] help;

    public RectTransform tooltipRect;
    public Text cursorInfo;
    public Text xyzText;

    //renown UI
    public Text renownText;
    public RectTransform renownRect;
    public RectTransform rankSize;
    public RectTransform rankSmallSize;
    public Image newRankIcon;
    public Image rankThumbnail;
    public Sprite[] rankSprites;

    //Recipe info
    public GameObject recipeInfo;
    public Text[] recipeText;

    //Assigning tasks
    public GameObject rolesMenu;
    public Button[] roleButtons;
    
    //Meeple Setup Menu
    public GameObject meeplePrefab;
    public GameObject meepMenuSetup;

    [SerializeField] Text meepSetupTraitsBtnText;
    
    [SerializeField] GameObject meepMenuSetupTraits;
    [SerializeField] GameObject meepSetupTraitLinePrefab, meepSetupAcquiredTraitLinePrefab;
    [SerializeField] GameObject meepSetupSkillLinePrefab;

    /// <summary>
    /// Header attaches to the following field, meepSetupName, and only labels the Inspector; it has
    /// no effect at runtime.
    /// </summary>
    [Header("Setup Info Left Panel")]

    [SerializeField] InputField meepSetupName;
    [SerializeField] Text meepSetupTraitCount;
    [SerializeField] Text meepSetupPointsText;
    [SerializeField] Transform meepSetupAcquiredTraitList;
    
    [Header("Setup Pips Middle Panel")]

    [SerializeField] Image meepSetupPhysBar;
    [SerializeField] Image meepSetupWillBar;
    [SerializeField] Image meepSetupIntBar;
    [SerializeField] Image meepSetupSocBar;
    
    [SerializeField] Text meepSetupPhysText;
    [SerializeField] Text meepSetupWillText;
    [SerializeField] Text meepSetupIntText;
    [SerializeField] Text meepSetupSocText;

    [SerializeField] Button meepSetupPhysPlus, meepSetupPhysMinus, meepSetupWillPlus, meepSetupWillMinus, meepSetupIntPlus, meepSetupIntMinus, meepSetupSocPlus, meepSetupSocMinus;
    
    [Header("Setup Skills Right Panel")]

    [SerializeField] Transform meepSetupSkillList;

    [Header("Setup Trait List Panel")]

    [SerializeField] Transform meepSetupTraitList;

    /// <summary>
    /// Both attributes apply to setupAcquiredTrait1 on the next declaration; the blank lines in
    /// between do not change that. The header is drawn above that field in the Inspector.
    /// </summary>
    [SerializeField]
    [Header("Setup Tab Buttons Panel")]

    setupAcquiredTraitListItem setupAcquiredTrait1;

    [SerializeField] setupAcquiredTraitListItem setupAcquiredTrait2;
    
    /// <summary>
    /// Private and not serialized, so this array is null until some code assigns it.
    /// </summary>
    int[] meepSetupPoints;   //{physical, social, intel, will}

    /// <summary>
    /// HideInInspector only hides the field. It is public and still serialized, so a value saved
    /// with the scene is loaded over the default of 0.
    /// </summary>
    [HideInInspector] public int selectedSetupMeep;
    /// <summary>
    /// At 6 per attribute, the 18 starting points below pay for three attributes. Both values are
    /// static and not readonly, so a change at runtime affects every builderUI and lasts until the
    /// program ends.
    /// </summary>
    static int addAttributeCost = 6;
    static int setupMeepleStartingPoints = 18;

    /*
    Setup traits will be tracked in the baseMeepController as well as in playerShip for colony wide distributions.
    */
    List<int> orderedTraitsList = new List<int>();
    List<setupTraitListItem> setupTraitListItems;
    List<setupSkillListItem> setupSkillListItems;


    //Meeple menu (management)
    public GameObject meepMenuList;
    public GameObject meepMenuStats;
    public GameObject meepMenuHealth;
    public GameObject meepMenuJobs;
    public GameObject meepMenuLogs;
    
    [SerializeField] GameObject meepListLinePrefab, meepTraitLinePrefab, meepSkillLinePrefab;
    [SerializeField] Transform meepContentList;
    [SerializeField] Transform meepContentJobList;
    [SerializeField] Transform meepContentTraitList;
    [SerializeField] Transform meepContentSkillList;

    [SerializeField] Text numberOfMeeple;
    [SerializeField] InputField selectedMeepName;
    [SerializeField] Text selectedMeepRole;
    [SerializeField] Text selectedMeepInjuries, selectedMeepActivityLog, selectedMeepRelationships;

    [SerializeField] Text selectedMeepSocialNum;
    [SerializeField] Image selectedMeepSocialPips;
    
    [SerializeField] Text selectedMeepPhysicalNum;
    [SerializeField] Image selectedMeepPhysicalPips;

    [SerializeField] Text selectedMeepIntelNum;
    [SerializeField] Image selectedMeepIntelPips;
    
    [SerializeField] Text selectedMeepWillNum;
    [SerializeField] Image selectedMeepWillPips;

    [SerializeField] Image selectedMeepStress;
    [SerializeField] Image selectedMeepMood;
    [SerializeField] Image selectedMeepOxygen;
    [SerializeField] Image selectedMeepHunger;
    [SerializeField] Image selectedMeepHygiene;
    [SerializeField] Image selectedMeepStamina;

    [SerializeField] Image selectedMeepStressFrame;
    [SerializeField] Image selectedMeepMoodFrame;
    [SerializeField] Image selectedMeepOxygenFrame;
    [SerializeField] Image selectedMeepHungerFrame;
    [SerializeField] Image selectedMeepHygieneFrame;
    [SerializeField] Image selectedMeepStaminaFrame;
    
    
    [SerializeField] InputField selectedMeepRenameInput;
    
    List<meepleSlot> meepleSlots;

    //Traders
    public static playerShipObject currentTrader; //The ship you are looking at the menu of. This may or may not be the same as the ship you are docking at.
    public Text traderCreditDisplay;
    public Text playerCreditDisplay;

    //Transfer
    public Sprite[,] meepleRoleIcon;

    List<int> meepleRoleCost;
    public static List<int> meepleTechRequired;
    public static List<int> meepleOfficerRequired;
    public static List<bool> meepleOfficerAcquired;

    //Trading
    public GameObject tradeMenu;
    public GameObject traderListItemPrefab;
    public GameObject tradeMenuContent;
    public Text tradeMenuFactionText;
    List<traderListItem> traderListItems;

    public GameObject buildMenu;
    public GameObject[] categoryMenu;
    public Button leftArrow, rightArrow;
    public Image[] categoryImages;
    public Button[] categoryButtons;

    int page;
    int placingType, placingNumber; //1 = tiles, 2 = items
    /// <summary>
    /// As with alertpointing, keeping the enumerator allows StopCoroutine on the running instance.
    /// </summary>
    IEnumerator cursorCoroutine;

    public GameObject refineryMenu;
    public Text[] requestText;
    public static List<cord> refineries, smelters, kitchens, crushers, researchers, filters;
    public static int[] assignedRequests;

    #region The building menu
    public bool hovering;
    /*The current building inventory menu. Items and tiles have exclusive menus. Theres also more buildings than can fit on the build menu, hence the page number.
    Each different number for each category and their contents correspond to the index of which item goes in which position on the screen. meow.*/
    public static string[] tileNames, tileDescriptions;
    public static string[] itemNames, itemDescriptions;
    public static int[] itemStatusValue, tileStatusValue;
    //for category buttons
    public static string cat1name;
    /// <summary>
    /// Static lists without an initializer are null until some code assigns them, and reading one
    /// earlier throws NullReferenceException.
    /// </summary>
    public static List<int> category1, cat1type, cat1tech;
    public static string cat2name;
    public static List<int> category2, cat2type, cat2tech;
    public static string cat3name;
    public static List<int> category3, cat3type, cat3tech;
    public static string cat4name;
    public static List<int> category4, cat4type, cat4tech;

    public static List<Vector2Int>[] itemRecipes;
    public static List<Vector2Int>[] tileRecipes;
    public static List<Vector2Int>[] channelRecipes;

    public Transform firstCellOrigin;
    public GameObject grid;

    public static List<int> asteroidTiles;
    public static List<int> OmissionExemptTiles;
    public static List<int> OmissionExemptItems;
    public static List<int> cutoffWallItem;
    public static List<int> utilityTiles;
    public static List<int> utilityItems;
    public static List<int> offsetUtilityTiles;
    public static List<int> offsetUtilityItems;
    public static List<int> itemHoldableTiles;
    public static List<int> conduitHoldableTiles;
    public static List<int> interiorTiles;
    public static List<int> exteriorTiles;
    public static List<int> walkableTiles;
    public static List<int> climableTiles;
    public static List<int> flyableTiles;
    public static List<int> conductableTile;
    public static List<int> highPowerTile;
    public static List<int> powerProducingTile;
    public static List<int> demandableTile;
    public static List<int> quickBuildTile;
    public static List<int> verticalTile;
    public static List<int> simpleTile;     //Tiles that render like Items ie. Wooden Crate, platforms
    public static List<int> resistantHull;
    public static List<int> hyperdriveFurnitre;
    public static List<int> walkableFurniture;
    public static List<int> flyableFurniture;
    public static List<int> outdoorBuildAllowedFurniture;
    public static List<int> outdoorFurniture;
    public static List<int> largeScaffoldFurniture;
    public static List<int> suitableFurniture;
    public static List<int> airlockExitfurniture;   //Meeple will immediately exit the area if on it.
    public static List<int> airlockEntrancefurniture;
    public static List<int> pillbox;
    public static List<int> sleepableFurniture;
    public static List<int> rockCrusherFurniture;
    public static List<int> refineryFurniture;
    public static List<int> kitchenFurniture;
    public static List<int> wasteprocessFurniture;
    public static List<int> smelterFurniture;
    public static List<int> researchFurniture;
    public static List<int> seatFurniture;
    public static List<int> relayFurniture;
    public static List<int> tableFurniture;
    public static List<int> deskFurniture;
    public static List<int> foodUnits;      // Food
    public static List<int> foodHoldingUnit;    //Furniture
    public static List<int> bathrooms;      //Water is delivered in times when meeple move through, due to the random nature of movement this interval will not matter.
    public static List<int> medicalBed;
    public static List<int> wasteBin;
    public static List<int> qualityFood;        //Different food does different things. 
    public static List<int> oxygenUnits;
    public static List<int> nonwallFurniture;   //meaning it will have a sprite change on rotation if not adjacent to a wall
    public static List<int> demandableItem;     //This applies only to power consuming items
    public static List<int> openableItems;      //This is a special list that requires you to press an action to open. This list also contains the closed states (if any)
    public static List<int> spriteStageItem;    //Over time their durability will decrease, having its sprite change to a visible damage stage until demolished & refunded
    public static List<int> fixedRotation;      //They do not rotate upon their origin.
    public static List<int> bulkheadFurniture;  //Items that are designed to be walled
    public static List<int> doorFurniture;      //Item that claims to be walled, but must not interefere with walking.
    public static List<int> indoorAndOutdoorFurniture;  //Items that block movement but both the meeple and Item will still be considered indoors or outdoors.
    public static List<int> quickBuildItem;
    public static List<int> largeStorage;       //Storage of 5
    public static List<int> smallStorage;       //Storage of    10 bigger storage
    public static List<int> clearanceFurniture; //Furniture that play an accessible role if player has appropriate security clearance
    public static List<int> dynamicFurniture;   //Furniture that is technically a unit, but must interact differently.
    public static List<int> productiveItem;     //Can store requests
    public static List<int> shieldpowerOutput;    
    public static List<int> oxygenOutput;
    public static List<int> resourceOutput;
    public static List<int> resourceConsumption;
    public static List<int> creditOutput;
    public static List<float> outputRate;       //FIXED REST PERIODS: IE KITCHEN & WASTEPROCESSOR, ETC. Since refineries have batches this is not for them.
    public static List<int> outputType;         //0 for food, 1 for halite etc.
    public static List<int> toggleAnimation;
    public static List<int> medicalSupply;      //For storing the medpacks to insert in medical beds.
    public static List<int> oreDetector;        //Indicators of concentration
    public static List<int> dockingDestination; //What station are you going
    public static List<int> ceilingItem;
    public static List<int> tradeDockExempt;    //These items won't create trade docks
    public static List<int> plantingBay;        //Any one of them will fill a unit of plantlife
    public static List<int> plantingBayGrowthRate; //Twice the lapse duration * one of the produce must be processed
    public static List<int> plantingBayProduct; //The plants growing if adjacent to the bay and if it is self replenishing
    public static List<List<int>> channelOutput;  //Seperated by :.One job at a time.
    public static List<List<int>> channelFurniture;  //Seperated by :.One job at a time.
    public static List<List<int>> channelTile;  //Seperated by :.One job at a time.
    public static List<List<int>> channelStorage;    //Meep internal storage only
    public static List<List<int>> channelStorageAmount;  //The quantity of storage space will take up within each of the meeple item slots.
    public static List<int> channelConsumptive;
    public static List<int> shieldGenerator, shieldGeneratorPart;
    #endregion

    //For the building system #GridMethod.
    /*The cords to be aware of on the playing field. Index refers to which is currently being viewed*/
    public static int viewSettingTop, viewSettingBot;
    public GameObject[] chunks;
    public cord p, selected;
    public static bool onUI;

    //top / bot view state.
    public Image gridState;
    public Sprite[] gridSpriteState;
    public Image roofState;
    public Sprite[] roofSpriteState;

    public Image topViewState, botViewState;
    public Sprite[] topViewSprites, botViewSprites;

    //Time zone UI
    public Image[] clockState;
    public Sprite[] clockSpriteActive, clockSpriteInactive;

    /// <summary>
    /// A static field holds a single reference for the whole program, so only one builderUI
    /// instance can be reached through it at a time.
    /// </summary>
    public static builderUI self;

    public GameObject pausedText;
    public GameObject meteorText;
    public GameObject bomberText;

    //For naming new ships.
    List<string> nameConsonants = new List<string>();
    /// <summary>
    /// Like nameConsonants above, this list starts empty and is not serialized, so it holds only
    /// what runtime code adds.
    /// </summary>
    List<string> nameVowels = new List<string>();

    public int lastSelectedMeep;
    public bool changingPosition;
    public int newPosition;
}
