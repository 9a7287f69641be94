using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Text;

public class shipHandler : MonoBehaviour
{
    /// <summary>
    /// Filled by loadShipSprites with four slots per ship type, so a sprite is addressed as type *
    /// 4 + frame, the same value getSpriteID returns; the Alt and Lines arrays use the same layout.
    /// </summary>
    public Sprite[] shipSpritesMain;
    public Sprite[] shipSpritesAlt;
    public Sprite[] shipSpritesLines;
    /// <summary>
    /// Colour picker for the settings pane: refreshShipSettingsPage pushes the selected ship's
    /// colours into it, and UpdateShipColorFromRGBPicker reads them back out.
    /// </summary>
    [SerializeField] private RGBPicker RGBmain = null;
    [SerializeField] private RGBPicker RGBbuilder = null;

    //creating variables to put loaded ship data into - these MIGHT better exist on a save level, but i dont want to mess things up this late. so keep it static.
    static public List<playerShip> ships = new List<playerShip>();
    //keep a list of objects, you cant track id's against the planets etc, because planets get destroyed more often than ships do. because of this, we need to store a seperate list that stores the objects.
    static public List<playerShipObject> shipObjects = new List<playerShipObject>();

    //create a set of data that stores the type of ship.
    static public string[] shipName = { "Pelican", "Finch", "Albatross", "Condor" };
    /// <summary>
    /// Every per-type table here is indexed by playerShip.type (0 to 3), so a new type must be
    /// added to each array at the same position; shipName.Length also sizes the sprite tables in
    /// loadShipSprites.
    /// </summary>
    static public string[] shipClassName = { "Transport", "Scout", "Trade", "Cargo" };
    static public string[] shipDescription = { string.Empty, string.Empty, string.Empty, string.Empty };

    /// <summary>
    /// Cargo capacity, compared against the summed resource counts of a ship: in the cargo text of
    /// the settings pane, the mining full-hold check, the raid loot clamp and the blueprint size
    /// check.
    /// </summary>
    static public int[] shipStorage =       { 1000, 200, 5000, 20000 };
    /// <summary>
    /// Crew capacity; the shown code uses it only for the "n / max" crew text in the settings pane.
    /// </summary>
    static public int[] shipMaxCrew =       { 5, 2, 10, 16 };
    static public int[] shipSpeed =         { 60, 120, 40, 30 };
    /// <summary>
    /// Multiplier applied last in GetfuelCost, so a type-1 ship (0.2) pays a fifth of the base cost
    /// and a type-3 ship (2.0) pays double.
    /// </summary>
    static public float[] shipFuelEfficiency ={ 1.0f, 0.2f, 1.2f, 2.0f };
    static public int[] shipMaxFuel =       { 500, 250, 1200, 5000};
    static public float[] shipOffset =      { 2.0f, 1.0f, 3.0f, 3.0f };
    static public int[] shipTech = { -1, -1, 39,40};

    /// <summary>
    /// One list of integer pairs per ship type, in the same order as the other per-type tables.
    /// </summary>
    static public List<Vector2Int>[] shipRecipe = new List<Vector2Int>[] {
        //type 0
        new List<Vector2Int> {
            new Vector2Int(15,300),
            new Vector2Int(22,50),
            new Vector2Int(23,20),
            new Vector2Int(24,10),
            new Vector2Int(33,5),
        },
        //type 1
        new List<Vector2Int> {
            new Vector2Int(15,100),
            new Vector2Int(14,30),
            new Vector2Int(22,20),
            new Vector2Int(24,5),
            new Vector2Int(33,2),
        },
        //type 2
        new List<Vector2Int> {
            new Vector2Int(16,500),
            new Vector2Int(17,50),
            new Vector2Int(22,100),
            new Vector2Int(24,20),
            new Vector2Int(33,10),
        },
        //type 3
        new List<Vector2Int> {
            new Vector2Int(16,1000),
            new Vector2Int(17,100),
            new Vector2Int(22,200),
            new Vector2Int(24,40),
            new Vector2Int(33,20),
        },
    };

    /// <summary>
    /// Assigned in Start, so it stays null until the component has started; the static methods in
    /// this class work on the static lists and do not go through it.
    /// </summary>
    static public shipHandler self;

    //this simply links to the ships component on the station.
    public GameObject menu;
    public GameObject constructMenu;
    public GameObject listMenu;
    //this is the prefab used to create the list of ships when you click the ships button.
    [SerializeField] private GameObject shipLinePrefab = null;
    [SerializeField] private InputField shipNameInput = null;
    [SerializeField] private Text shipClassNameText = null;
    [SerializeField] private Text shipNumber = null;
    //a link to the ship list, which is where we create all the ships - this allows us to slide the canvas without the ship list having to move.
    [SerializeField] private Transform shipList = null;
    [SerializeField] private Text shipStats = null;
    [SerializeField] private Image shipIcon = null;
    [SerializeField] private Image shipIconSecond = null;
    [SerializeField] private Image shipIconLines = null;
    [SerializeField] private RectTransform shipIconRect = null;
    [SerializeField] private RectTransform shipIconSecondRect = null;
    [SerializeField] private RectTransform shipIconLinesRect = null;
    //prefab for the crew list item
    [SerializeField] private GameObject cargoListItemPrefab = null;
    [SerializeField] private GameObject crewListItemPrefab = null;
    /// <summary>
    /// Its text is rebuilt by refreshShipSettingsPage and then copied into the stats block, so it
    /// must be set before shipStats is built.
    /// </summary>
    public Text cargoHold;
    public Text crewHold;
    [SerializeField] private Transform cargoList = null;
    [SerializeField] private Transform crewList = null;
    [SerializeField] private Button travelButton = null;
    public AnimationCurve travelCurve;

    /// <summary>
    /// Pooled crew rows; a row that is inactive counts as free and getCrewListItem hands it out
    /// again before it instantiates a new one.
    /// </summary>
    public List<crewListItem> crewListItems = new List<crewListItem>();
    /// <summary>
    /// Pooled cargo rows, reused the same way as the crew rows by getCargoListItem.
    /// </summary>
    public List<cargoListItem> cargoListItems = new List<cargoListItem>();
    /// <summary>
    /// Pooled ship-list rows, reused by getShipListtem; each row's id field holds the ships index
    /// it shows.
    /// </summary>
    public List<shipListItem> shipListItems = new List<shipListItem>();

    /// <summary>
    /// Shared buffer for the JSON file: loadShipData replaces it with the parsed file and
    /// saveShipData rebuilds it from scratch before writing.
    /// </summary>
    static private shipData data = new shipData();

    /// <summary>
    /// Sets self before anything else, fills the sprite tables, then starts the one-second clock;
    /// the clock restarts itself on every tick, so this is its only entry point.
    /// </summary>
    private void Start()
    {
        self = this;
        loadShipSprites();
        StartCoroutine(shipTransitClock());
    }

    /// <summary>
    /// For each type i, loads the three sliced sheets ShipMain_i, ShipAlt_i and ShipLines_i and
    /// copies slice id into slot 4 * i + id; for example type 2, slice 3 lands at index 11.
    /// </summary>
    private void loadShipSprites()
    {
        shipSpritesMain = new Sprite[shipName.Length * 4];
        shipSpritesAlt = new Sprite[shipName.Length * 4];
        shipSpritesLines = new Sprite[shipName.Length * 4];
        for (int i = 0; i < shipName.Length; i++)
        {
            Sprite[] uselessMain = Resources.LoadAll<Sprite>("Sprites/ships/types/ShipMain_" + i.ToString());
            Sprite[] uselessAlt = Resources.LoadAll<Sprite>("Sprites/ships/types/ShipAlt_" + i.ToString());
            Sprite[] uselessLines = Resources.LoadAll<Sprite>("Sprites/ships/types/ShipLines_" + i.ToString());
            // The loop count comes from the main sheet, and the same index is used to read the alt
            // and line sheets.
            for (int id= 0; id < uselessMain.Length; id++)
            {
                shipSpritesMain[(4 * i) + id] = uselessMain[id];
                shipSpritesAlt[(4 * i) + id] = uselessAlt[id];
                shipSpritesLines[(4 * i) + id] = uselessLines[id];
            }
        }
    }

    /// <summary>
    /// Acts only while the settings pane is open, which refreshShipSettingsPage allows only with a
    /// selected ship; it writes both colours into the ship record and then repaints the ship's
    /// scene object from that record.
    /// </summary>
    public void UpdateShipColorFromRGBPicker()
    {
        if(menu.activeSelf)
        {
            ships[currentShip].primary = RGBmain.GetPrimary();
            ships[currentShip].secondary = RGBmain.GetSecondary();
            updateShipColor(currentShip);
        }
    }

    /// <summary>
    /// Hides the current scene objects and empties shipObjects without destroying anything, then
    /// asks createShipObject for each ship; that method skips ships not docked at this station, so
    /// only those get new objects.
    /// </summary>
    public void spawnStationShips()
    {
        hideAllShips();
        shipObjects.Clear();
        for(int i = 0; i < ships.Count; i++)
        {
            createShipObject(i);
        }
    }

    //open or close the ship list menu - good for button integration.
    public void toggleMenu()
    {
        // Flips the list panel; opening it closes the other builder menus and rebuilds the list,
        // while closing it also clears the selection and hides the settings pane.
        listMenu.SetActive(!listMenu.activeSelf);
        if (listMenu.activeSelf)
        {
            tutorial.triggerNode(624, 625);
            tutorial.triggerNode(635, 636);
            builderUI.self.closeAllMenus(listMenu);
            refreshShipSettingsPage();
        }
        else
        {
            // Clearing the selection here means the next open of the list shows no settings pane
            // until a ship is picked.
            currentShip = -1;
            menu.SetActive(false);
        }
    }

    //hide the ship list (for when we disable or enable it)
    private void hideShipList()
    {
        // Hiding every row marks the whole pool as free before the list is rebuilt.
        for (int i = 0; i < shipListItems.Count; i++)
        {
            shipListItems[i].gameObject.SetActive(false);
        }
    }

    //get a ship list item, from the active list if possible, an item from the list that arent active, or create a new item.
    private int getShipListtem()
    {
        for (int i = 0; i < shipListItems.Count; i++)
        {
            if (!shipListItems[i].gameObject.activeSelf)
            {
                return i;
            }
        }
        int newListItem = -1;

        GameObject tempItem = Instantiate(shipLinePrefab, shipList);
        shipListItems.Add(tempItem.GetComponent<shipListItem>());
        newListItem = shipListItems.Count - 1;
        return newListItem;
    }

    //select a ship from the ship list
    public void selectShip(int id)
    {
        currentShip = id;
        Debug.Log("this ship is headed to: " + ships[currentShip].destinationLocation.ToString() + "," + ships[currentShip].destinationBody.ToString());
        Debug.Log("this ship is home to: " + ships[currentShip].homeLocation.ToString() + "," + ships[currentShip].homeBody.ToString());
        menu.SetActive(listMenu.activeSelf);
        refreshShipSettingsPage();
        tutorial.triggerNode(625, 626);
        tutorial.triggerNode(636, 637);
    }

    /// <summary>
    /// Index into ships of the ship shown in the settings pane, or -1 for none; it must be reset
    /// whenever that ship is removed, as DismantleShip does.
    /// </summary>
    public int currentShip = -1;

    //settingsPage refreshing
    public void refreshShipSettingsPage()
    {
        //show the number of ships.
        shipNumber.text = ships.Count.ToString();

        //sort out the ship list
        hideShipList();
        // Rows are taken from the pool and activated at the end of each pass, so getShipListtem
        // never hands out the same row twice.
        for (int i = 0; i < ships.Count; i++)
        {
            int listItemID = getShipListtem();
            string destination = string.Empty;
            bool homeDestination = false;
            // When GetBody reports homeDestination through its out value, the destination name
            // stays empty in the status text.
            systemBody body = planetHandler.self.GetBody(
                    ships[i].destinationBody,
                    ships[i].destinationLocation,
                    0,out homeDestination);
            if(!homeDestination)
            {
                destination = body.bodyName;
            }
            shipListItems[listItemID].id = i;
            shipListItems[listItemID].shipName.text = ships[i].shipName;
            // Any state other than 0 starts as TRANSIT; state 3 overwrites this label below with
            // the objective.
            shipListItems[listItemID].status.text = ships[i].travelState == 0 ? "DOCKED" : "<color=yellow>TRANSIT</color>";
            if(ships[i].travelState == 0)
            {
                shipListItems[listItemID].subStatus.text = string.Empty;
            } else
            {
                bool useTimer = true;
                string secondaryStatus = "Arriving at " + destination + " in: ";
                // Outbound progress counts up toward distance, so what remains is the difference:
                // distance 90 with progress 30 leaves 60 seconds, shown as 1:00.
                int timeInSeconds = ships[i].distance - ships[i].progress;
                if (ships[i].travelState == 2)
                {
                    // While returning, progress counts down toward 0, so progress itself is the
                    // time left.
                    timeInSeconds = ships[i].progress;
                    secondaryStatus = "Returning from " + destination + " in: ";
                }else if (ships[i].travelState == 3)
                {
                    timeInSeconds = ships[i].progress;
                    if (ships[i].objective == 0)
                    {
                        shipListItems[listItemID].status.text = "<color=yellow>EXPLORING ";
                        secondaryStatus = string.Empty;
                    }
                    else if (ships[i].objective == 1)
                    {
                        // Mining progress counts up rather than down, so no countdown is shown for
                        // it.
                        shipListItems[listItemID].status.text = "<color=yellow>MINING ";
                        secondaryStatus = string.Empty;
                        useTimer = false;
                    }
                    else if (ships[i].objective == 3)
                    {
                        shipListItems[listItemID].status.text = "<color=red>RAIDING ";
                        secondaryStatus = string.Empty;
                    }
                    shipListItems[listItemID].status.text += destination + "</color>";
                }
                // Minutes and zero-padded seconds: 65 seconds becomes "1" and "05", shown as 1:05.
                string minutes = (timeInSeconds / 60).ToString();
                string seconds = (timeInSeconds % 60).ToString();
                if((timeInSeconds % 60) < 10)
                {
                    seconds = "0" + seconds;
                }
                if (useTimer)
                {
                    shipListItems[listItemID].subStatus.text = secondaryStatus + minutes + ":" + seconds;
                }
                else
                {
                    shipListItems[listItemID].subStatus.text = secondaryStatus;
                }
            }
            shipListItems[listItemID].gameObject.SetActive(true);
        }
        
        //show or hide the settings page. if there are no ships, hide it.
        if (currentShip == -1)
        {
            // With no selection the detail pane stays hidden, even while the list is open.
            menu.SetActive(false);
        } else
        {
            //show the ship icon
            int shipID = ships[currentShip].type;

            //set the ship icon graphics here.
            shipIcon.sprite = Resources.LoadAll<Sprite>("Sprites/ships/types/ShipMain_" + shipID.ToString())[3];
            shipIconSecond.sprite = Resources.LoadAll<Sprite>("Sprites/ships/types/ShipAlt_" + shipID.ToString())[3];
            shipIconLines.sprite = Resources.LoadAll<Sprite>("Sprites/ships/types/ShipLines_" + shipID.ToString())[3];
            shipIcon.color = ships[currentShip].primary;
            shipIconSecond.color = ships[currentShip].secondary;
            RGBmain.SetColors(ships[currentShip].primary, ships[currentShip].secondary);

            //adjust the icon size relative to 32* the sprite size
            float shipIconSizeX = shipIcon.sprite.bounds.size.x;
            float shipIconSizeY = shipIcon.sprite.bounds.size.y;

            Vector2 newShipSize = new Vector2(
                shipIconSizeX*32,
                shipIconSizeY*32);

            shipIconRect.sizeDelta = newShipSize;
            shipIconSecondRect.sizeDelta = newShipSize;
            shipIconLinesRect.sizeDelta = newShipSize;
            
            // A crew member whose role is 12 counts as the pilot; without one the text says PILOT
            // REQUIRED and the travel button is disabled.
            string shipStatus = "<color=red>PILOT REQUIRED</color>";
            bool hasPilot = false;
            for(int i = 0; i<ships[currentShip].crew.Count;i++)
            {
                if(ships[currentShip].crew[i].role == 12)
                {
                    shipStatus = "<color=lime>PILOT READY</color>";
                    hasPilot = true;
                    break;
                }
            }

            travelButton.interactable = hasPilot;

            //set the ship settings page rename field
            if(!inputDetector.isInputSelected())
            {
                shipNameInput.text = ships[currentShip].shipName;
            }

            //set the ship class text
            shipClassNameText.text = shipClassName[shipID];

            //sort the crew list here.
            hideAllListItems();
            for (int i = 0; i < ships[currentShip].crew.Count; i++)
            {
                //add a new list item but passing the ID to it.
                int listItemID = getCrewListItem();
                // Each row stores the crew index it shows, and its refresh works from that index.
                crewListItems[listItemID].id = i;
                crewListItems[listItemID].refresh();
                crewListItems[listItemID].gameObject.SetActive(true);
            }
            crewHold.text = ships[currentShip].crew.Count.ToString() + " / " + shipMaxCrew[shipID].ToString();

            //sort the cargo list here.
            int totalCargoAmount = 0;
            // One cargo row per resource slot, including empty ones, while the loop sums the
            // amounts for the hold total.
            for (int i = 0; i < ships[currentShip].resources.Length; i++)
            {
                int listItemID = getCargoListItem();
                cargoListItems[listItemID].id = i;
                cargoListItems[listItemID].refresh();
                cargoListItems[listItemID].gameObject.SetActive(true);
                totalCargoAmount += ships[currentShip].resources[i];
            }
            // Shows the summed cargo against the type's capacity, for example 1200 / 5000 for a
            // type-2 ship.
            cargoHold.text = totalCargoAmount.ToString() + " / " + shipStorage[shipID].ToString();

            //sort the config list (fuel etc)
            StringBuilder ShipStats = new StringBuilder();
            // The stats block reuses the crew and cargo strings built above, so it must come after
            // them, and then adds fuel as "current / max".
            ShipStats.Append(crewHold.text)
                .AppendLine()
                .Append(cargoHold.text)
                .AppendLine()
                .Append(ships[currentShip].fuel.ToString())
                .Append(" / ")
                .Append(ships[currentShip].maxFuel)
                ;
            shipStats.text = ShipStats.ToString();

            menu.SetActive(true);
        }
    }

    //hide all of the crew and cargo items.
    private void hideAllListItems()
    {
        for (int i = 0; i < crewListItems.Count; i++)
        {
            crewListItems[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < cargoListItems.Count; i++)
        {
            cargoListItems[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Same pooling as getShipListtem, for cargo rows under cargoList.
    /// </summary>
    private int getCargoListItem()
    {
        for (int i = 0; i < cargoListItems.Count; i++)
        {
            if (!cargoListItems[i].gameObject.activeSelf)
            {
                return i;
            }
        }
        int newListItem = -1;

        GameObject tempItem = Instantiate(cargoListItemPrefab, cargoList);
        cargoListItems.Add(tempItem.GetComponent<cargoListItem>());
        newListItem = cargoListItems.Count - 1;
        return newListItem;
    }

    /// <summary>
    /// Same pooling as getShipListtem, for crew rows under crewList.
    /// </summary>
    private int getCrewListItem()
    {
        for (int i = 0; i < crewListItems.Count; i++)
        {
            if (!crewListItems[i].gameObject.activeSelf)
            {
                return i;
            }
        }
        int newListItem = -1;

        GameObject tempItem = Instantiate(crewListItemPrefab, crewList);
        crewListItems.Add(tempItem.GetComponent<crewListItem>());
        newListItem = crewListItems.Count - 1;
        return newListItem;
    }

    //add a new crew list item to the ship, we do this from the actual ships page, because it simplifies things a lot.
    public void addNewCrewToShip()
    {
        if (ships[currentShip].progress != 0)
        {
            builderUI.self.showCursorInfo("SHIP IN TRANSIT",Color.red);
            return;
        }
        if(ships[currentShip].destinationBody != dataController.maindata.body ||
            ships[currentShip].destinationLocation != dataController.maindata.location)
        {
            builderUI.self.showCursorInfo("SHIP IS DOCKED ELSEWHERE",Color.red);
            return;
        }

        //close list
        listMenu.SetActive(false);
        builderUI.self.beginAssignCrew();
    }

    //make a ship travel to a new location/body and deploy its contents
    public void travelShip()
    {
        if (ships[currentShip].progress != 0)
        {
            builderUI.self.showCursorInfo("SHIP IN TRANSIT",Color.red);
            return;
        }
        if (ships[currentShip].homeBody != dataController.maindata.body ||
            ships[currentShip].homeLocation != dataController.maindata.location)
        {
            builderUI.self.showCursorInfo("SHIP IS DOCKED ELSEWHERE",Color.red);
            return;
        }
        planetHandler.self.toggleMapMenu();
        tutorial.triggerNode(637,638);
    }

    /// <summary>
    /// With hidden false, only ships whose home is this station and whose travel state is 0 get an
    /// object; hidden true skips both checks so getShipObjectID can build an invisible object for a
    /// ship in transit. In both cases the object is appended to shipObjects, coloured, placed at
    /// the station point and rotated.
    /// </summary>
    public void createShipObject(int id, bool hidden = false)
    {
        if(!hidden)
        {
            //make sure the ship is at THIS station only.
            if(ships[id].homeLocation != dataController.data.systemLocation || ships[id].homeBody != dataController.data.systemBody)
            {
                return;
            }
            //and that its actually staying here.
            if(ships[id].travelState != 0)
            {
                return;
            }
        }
        //if the station doesnt contain the dock, find a new one.
        if(!builderUI.dockingDestination.Contains(playerBuilder.getItemID(ships[id].dock)))
        {
            Debug.Log("Ship docked at invalid dock location, finding a new one");
            cord freeDock = getFreedock(dataController.maindata.location, dataController.maindata.body);
            if (freeDock.x >= 0)
            {
                ships[id].dock = freeDock;
            }
        }

        //create the ship object on the station, hide it though if we need to.
        GameObject tempShip = Instantiate((GameObject)Resources.Load("Prefabs/ships/ShipType_" + ships[id].type.ToString()), transform.position, Quaternion.identity, playerBuilder.self.mainObjectParent);
        playerShipObject tempShipObject = tempShip.GetComponent<playerShipObject>();
        //store the object.
        shipObjects.Add(tempShipObject);

        //set up the initial offset and position.
        tempShipObject.id = id;
        tempShipObject.offside = ships[id].offside;
        tempShipObject.airlock = ships[id].dock;
        tempShipObject.tier = ships[id].type;

        //set the colors.
        updateShipColor(id, shipObjects.Count - 1);

        if(hidden)
        {
            tempShip.SetActive(false);
        }
        
        //set the initial position.
        Vector3 dockPosition = trader.GetShipMovementPositions(tempShipObject)[1];
        tempShip.transform.position = dockPosition;

        //set the dock status to 3 (NE) and sprite to airlock.
        int dockIndex = playerBuilder.docks.IndexOf(ships[id].dock);
        if (dockIndex >= 0)
        {
            playerBuilder.dockStatus[dockIndex] = 3;
        }
        // Rotation is applied last, after the dock and offside values it depends on have been
        // copied onto the object.
        tempShipObject.SetRotation();
    }

    /// <summary>
    /// Refuses when the ship is away from the main station or still has crew; otherwise it returns
    /// all cargo to the station inventory, builds a job at the dock, marks the dock with status 2,
    /// removes the ship and its object, refreshes the pane, then queues the job and shows its
    /// scaffold.
    /// </summary>
    public void DismantleShip()
    {
        int id = currentShip;
        //cant destroy ship if not in master base.
        if (ships[id].homeLocation != dataController.maindata.location ||
            ships[id].homeBody != dataController.maindata.body)
        {
            builderUI.self.showCursorInfo("SHIP DOCKED ELSEWHERE", Color.red);
            return;
        }
        //cant destroy ship if anyone is inside it.
        if (ships[id].crew.Count > 0)
        {
            builderUI.self.showCursorInfo("SHIP HAS CREW", Color.red);
            return;
        }
        //deploy resources onto the station.
        for (int i = 0; i < ships[id].resources.Length; i++)
        {
            inventory.editItem(i, ships[id].resources[i], false);
        }

        //create a job to delete the ship.
        int jobValue = 100;
        // The job reads the ship's dock and type, so it is built before removeShipAt, which
        // deletes the record and shifts later ship indices down by one.
        job tempJob = new job(ships[currentShip].dock, 2, jobValue, ships[currentShip].type, 9, 0);

        playerBuilder.dockStatus[playerBuilder.docks.IndexOf(ships[currentShip].dock)] = 2;

        List<cord> adjacents = trader.getDockingLayerCells(ships[currentShip].dock);
        tempJob.adjacents.AddRange(adjacents);

        //delete the ship object.
        removeShipAt(currentShip);
        // The removed index is no longer valid, so the selection is cleared before the pane is
        // rebuilt.
        currentShip = -1;

        //update ship page.
        refreshShipSettingsPage();
        meeple.addJob(tempJob);
        playerBuilder.self.updateScaffold(tempJob.pos.x, tempJob.pos.y, tempJob.pos.z, true, tempJob, true);
    }


    /// <summary>
    /// Creates a record with the given colours and name, sets both home and destination to the main
    /// station so it counts as docked where it was built, appends it, and builds its scene object
    /// at the new last index.
    /// </summary>
    public void newShip(cord pos, int type, Color col1, Color col2, string shipName)
    {
        //create the ship object.
        playerShip tempShip = new playerShip();
        tempShip.primary = col1;
        tempShip.secondary = col2;
        tempShip.setupNewShip(type, pos);
        tempShip.shipName = shipName;
        //set the ships current location to the building one.
        tempShip.homeBody = dataController.maindata.body;
        tempShip.homeLocation = dataController.maindata.location;
        tempShip.destinationBody = tempShip.homeBody; tempShip.destinationLocation = tempShip.homeLocation; //docked where it was built
        //store the ship object and create a gameobject connected to it.
        ships.Add(tempShip);
        //now make a real object for it.
        createShipObject(ships.Count - 1);
    }

    /// <summary>
    /// Ignores the edit when no ship is selected or the index is past the end of the list, for
    /// example after a ship was removed.
    /// </summary>
    public void EditShipName()
    {
        if (currentShip < 0)
        {
            return;
        }
        if(ships.Count <= currentShip)
        {
            return;
        }
        ships[currentShip].shipName = shipNameInput.text;
    }

    /// <summary>
    /// Turns the rotation of the item on the ship's dock into a sprite frame: rotations 0 and 2
    /// give frame 1, or 2 when offside, and rotations 1 and 3 give frame 0, or 3 when offside. For
    /// a type-2 ship at rotation 1 offside, that is frame 3 and sprite 2 * 4 + 3 = 11, and the same
    /// frame is returned as plumeRot.
    /// </summary>
    private int getSpriteID(playerShip thisShip, out int plumeRot)
    {
        int rot = playerBuilder.itemRotation[thisShip.dock.z, thisShip.dock.x, thisShip.dock.y];
        //compile a ship sprite to show
        switch (rot)
        {
            case 0:
                if (thisShip.offside == false)
                {
                    rot = 1;
                }
                else
                {
                    rot = 2;
                }
                break;
            case 1:
                if (thisShip.offside == false)
                {
                    rot = 0;
                }
                else
                {
                    rot = 3;
                }
                break;
            case 2:
                if (thisShip.offside == false)
                {
                    rot = 1;
                }
                else
                {
                    rot = 2;
                }
                break;
            case 3:
                if (thisShip.offside == false)
                {
                    rot = 0;
                }
                else
                {
                    rot = 3;
                }
                break;
        }
        plumeRot = rot;
        return (thisShip.type * 4) + rot;
    }

    /// <summary>
    /// Same mapping as the record-based version, but it reads the dock from the object's airlock
    /// and the type from its tier, so it can be called without a ship record.
    /// </summary>
    static public int getSpriteID(playerShipObject thisShip, out int plumeRot)
    {
        int rot = playerBuilder.itemRotation[thisShip.airlock.z, thisShip.airlock.x, thisShip.airlock.y];
        //compile a ship sprite to show
        switch (rot)
        {
            case 0:
                if (thisShip.offside == false)
                {
                    rot = 1;
                }
                else
                {
                    rot = 2;
                }
                break;
            case 1:
                if (thisShip.offside == false)
                {
                    rot = 0;
                }
                else
                {
                    rot = 3;
                }
                break;
            case 2:
                if (thisShip.offside == false)
                {
                    rot = 1;
                }
                else
                {
                    rot = 2;
                }
                break;
            case 3:
                if (thisShip.offside == false)
                {
                    rot = 0;
                }
                else
                {
                    rot = 3;
                }
                break;
        }
        plumeRot = rot;
        return (thisShip.tier * 4) + rot;
    }

    /// <summary>
    /// Does nothing while the ship record's transitioning flag is set; otherwise it starts the
    /// movement coroutine for that ship.
    /// </summary>
    public void animateShipLeaving(int shipID, bool leaving)
    {
        if(ships[shipID].transitioning)
        {
            return;
        }
        StartCoroutine(transitionShip(shipID, leaving));
    }

    //this gets a dock from the current station, from another station, or from a planet.
    private cord getFreedock(int location, int body)
    {
        cord newDock = new cord(-1, -1, -1);

        if(planetHandler.systemLocations[location].bodies[body].occupant == 0)
        {
            return new cord(0, 0, 0);
        }
        //if the ship is destined to be at the station, get a dock from the station.
        if (dataController.maindata.location == location &&
            dataController.maindata.body == body)
        {
            for (int i = 0; i < playerBuilder.dockStatus.Count; i++)
            {
                if(playerBuilder.dockStatus[i] == 0)
                {
                    return playerBuilder.docks[i];
                }
            }
            //if we havent found a free dock, dont change the ships dock, leave it where it is.
            return newDock;
        } else
        {
            //go look for a previous station.
            for(int i = 0; i < dataController.previousStations.Count; i++)
            {
                if(dataController.previousStations[i].systemBody == body &&
                    dataController.previousStations[i].systemLocation == location)
                {
                    //get the dock.
                    for(int d = 0; d < dataController.previousStations[i].dockStatus.Count; d++)
                    {
                        if(dataController.previousStations[i].dockStatus[d] == 0)
                        {
                            return new cord(dataController.previousStations[i].docks[d]);
                        }
                    }
                    //if we havent found a free dock, dont change the ships dock, leave it where it is.
                    return newDock;
                }
            }
        }
        //if we havent found a free dock, dont change the ships dock, leave it where it is.
        return newDock;
    }

    //move a ship between positions.
    IEnumerator transitionShip(int shipID, bool leaving)
    {
        int shipObjectID = getShipObjectID(shipID);
        //make sure we use the latest dock position (we can move it on airlock click)
        if (!builderUI.dockingDestination.Contains(playerBuilder.getItemID(ships[shipID].dock)))
        {
            Debug.Log("Ship trying to use invalid dock location, finding a new one");
            ships[shipID].dock = getFreedock(dataController.maindata.location, dataController.maindata.body);
        }
        cord dock = ships[shipID].dock;
        // A ship arriving at a station that is not its home takes that station as its new home,
        // with a freshly picked dock.
        if(ships[shipID].homeLocation != dataController.maindata.location ||
            ships[shipID].homeBody != dataController.maindata.body)
        {
            //if the ship isnt staying here, find a new dock.
            dock = getFreedock(dataController.maindata.location, dataController.maindata.body);
            //update the ship
            ships[shipID].dock = dock;
            ships[shipID].homeLocation = dataController.maindata.location;
            ships[shipID].homeBody = dataController.maindata.body;
        }
        //get positions.
        Vector3[] shipPositions = trader.GetShipMovementPositions(shipObjects[shipObjectID]);
        //get the positions
        Vector3 dockPosition = shipPositions[0];
        Vector3 atStation = shipPositions[1];
        Vector3 spawnPosition = shipPositions[2];

        Vector3 start = atStation;
        Vector3 end = spawnPosition;
        // Leaving moves from the at-station point toward the spawn point; arriving uses the dock
        // position as the end point instead.
        if(!leaving)
        {
            start = atStation;
            end = dockPosition;
        }
        
        updateShipColor(shipID,shipObjectID);
        //spawn the ship 
        shipObjects[shipObjectID].SetRotation();
        shipObjects[shipObjectID].gameObject.SetActive(true);
        //coroutine to move the ship.
        int iterations = 500;
        for(int i = 0; i < iterations; i++)
        {
            // Leaving samples the curve forward from t = 0; arriving samples it backward from t =
            // 1 down to t = 1/500, so the object starts at Lerp(atStation, dockPosition, curve(1))
            // and runs the curve in reverse.
            float lerp = travelCurve.Evaluate(i / (float)iterations);
            if (!leaving)
            {
                lerp = travelCurve.Evaluate((iterations - i) / (float)iterations);
            }
            // Vector3.Lerp clamps its factor to the range 0 to 1, so curve values outside that
            // range stop at the end points.
            Vector3 position = Vector3.Lerp(start,end, lerp);
            shipObjects[shipObjectID].transform.position = position;
            yield return new WaitForSeconds(0.02f);
        }
        // This clears the flag on the scene object, which is a separate field from the ship
        // record's transitioning flag that animateShipLeaving checks.
        shipObjects[shipObjectID].transitioning = false;
        if(leaving)
        {
            shipObjects[shipObjectID].gameObject.SetActive(false);
        }

        yield break;
    }

    /// <summary>
    /// Linear search for the object whose id equals the ship index; if none exists, a hidden object
    /// is created and its new index is returned, so callers always get a usable index.
    /// </summary>
    private int getShipObjectID(int shipID)
    {
        //get the index of the object
        int id = -1;
        for (int i = 0; i < shipObjects.Count; i++)
        {
            if (shipObjects[i].id == shipID)
            {
                return i;
            }
        }
        createShipObject(shipID, true);
        id = shipObjects.Count - 1;
        return id;
    }

    //remove a ship and its object, keeping the remaining object ids in line with the ship list.
    private void removeShipAt(int shipID)
    {
        for (int i = shipObjects.Count - 1; i >= 0; i--)
        {
            if (shipObjects[i].id == shipID)
            {
                Destroy(shipObjects[i].gameObject);
                shipObjects.RemoveAt(i);
            }
            else if (shipObjects[i].id > shipID)
            {
                shipObjects[i].id -= 1;
            }
        }
        ships.RemoveAt(shipID);
    }

    //change the colors
    public void changeCurrentShipColor(Color col1, Color col2)
    {
        if(!builderUI.self.dockingConstructionMenu.activeSelf && currentShip >= 0 && currentShip < ships.Count)
        {
            ships[currentShip].primary = col1;
            ships[currentShip].secondary = col2;
            updateShipColor(currentShip);
        }
    }

    //update the ships sprite.
    public void updateShipColor(int shipID)
    {
        int shipObjectID = getShipObjectID(shipID);

        shipObjects[shipObjectID].SetShipColors(ships[shipID].primary, ships[shipID].secondary);
    }

    /// <summary>
    /// For callers that already know the object index; no lookup or creation happens here.
    /// </summary>
    public void updateShipColor(int shipID, int objID)
    {
        shipObjects[objID].SetShipColors(ships[shipID].primary, ships[shipID].secondary);
    }

    //alert a ship has arrived - execute an objective.
    public void shipArrival(int id)
    {
        int location = ships[id].destinationLocation;
        int body = ships[id].destinationBody;
        bool trySetColonise = false;
        switch (ships[id].objective)
        {
            case 0:
                {
                    ships[id].progress = 60;
                    
                    if (playerBuilder.devTools)
                    {
                        ships[id].progress = 10;
                    }
                    ships[id].travelState = 3;
                    // A body whose debris value is 0 or more counts as a debris planet for this
                    // campaign check.
                    bool isDebrisPlanet = planetHandler.self.GetBody(ships[id].destinationBody, ships[id].destinationLocation, 0).debris >= 0;
                    if (Campaign.Flag == 4 && isDebrisPlanet)
                    {
                        Campaign.stored[0] = ships[id].shipName;
                        Campaign.stored[1] = planetHandler.self.GetBody(ships[id].destinationBody, ships[id].destinationLocation, 0).bodyName;
                        Campaign.stored[2] = ships[id].crew[0].crewName;
                        Campaign.TriggerFlag(4, 5);
                    }
                    Campaign.TriggerFlag(9, 10);
                    if (Campaign.Flag == 100)
                    {
                        EventSystemHandler.self.args = new string[] { ships[id].shipName };
                        Campaign.TriggerFlag(100, 101);
                    }
                    if (Campaign.Flag == 114 && ships[id].destinationLocation == 5 && ships[id].destinationBody == 0)
                    {
                        EventSystemHandler.self.args = new string[] { ships[id].crew[0].crewName, planetHandler.self.GetBody(ships[id].destinationBody, ships[id].destinationLocation, 0).bodyName, ships[id].crew[1].crewName };
                        Campaign.TriggerFlag(114, 115);
                    }
                    if (Campaign.Flag == 110)
                    {
                        EventSystemHandler.self.args = new string[] { ships[id].shipName };
                        Campaign.TriggerFlag(110, 111);
                        ships[id].progress = 300;
                        Campaign.stored[10] = ships[id].shipName;
                        for (int i = 0; i < ships[id].crew.Count; i++)
                        {
                            if (ships[id].crew[i].role == 12)
                            {
                                Campaign.stored[11] = ships[id].crew[i].crewName;
                            } else if (ships[id].crew[i].role == 9)
                            {
                                Campaign.stored[13] = ships[id].crew[i].crewName;
                            }
                        }
                        Campaign.stored[12] = planetHandler.self.GetBody(ships[id].destinationBody, ships[id].destinationLocation, 0).bodyName;
                    }
                    break;
                }
            case 1:
                {
                    ships[id].progress = 1;
                    ships[id].travelState = 3;
                    break;
                }
            case 2:
                {
                    trySetColonise = true;
                    break;
                }
            case 3:
                {
                    ships[id].progress = 45;
                    ships[id].travelState = 3;
                    if(playerBuilder.devTools)
                    {
                        ships[id].progress = 10;
                    }
                    if (Campaign.Flag == 205 && ships[id].destinationLocation == 4 && ships[id].destinationBody == 0)
                    {
                        Campaign.stored[22] = ships[id].shipName;
                        Campaign.TriggerFlag(205, 206);
                    }
                    break;
                }
        }
        // Colonising needs an empty body (occupant 0); otherwise the ship turns around, and since
        // progress already equals or exceeds distance, the return leg lasts distance ticks.
        if(planetHandler.systemLocations[ships[id].destinationLocation].bodies[ships[id].destinationBody].occupant != 0 && trySetColonise)
        {
            //ERROR: BODY NOT FREE.
            //return ship.
            tipHandler.addNotification("Failed to Colonise", "The planet you tried to colonise has been occupied, your ship and crew will return to your station.");
            trySetColonise = false;
            ships[id].travelState = 2;
        }
        if (trySetColonise)
        {
            //create a new station on the planet
            planetHandler.systemLocations[ships[id].destinationLocation].bodies[ships[id].destinationBody].occupant = 1;

            //prepare gameData for the new station.
            gameData newStationData = new gameData();
            //transfer the ships crew
            List<playerShip.crewMember> pilots = new List<playerShip.crewMember>();
            // Every crew member except pilots (role 12) moves into the new station's data, and
            // pilots stay aboard to fly the ship home.
            for(int i = 0; i < ships[id].crew.Count; i++)
            {
                if(ships[id].crew[i].role != 12)
                {
                    newStationData = playerShip.addCrewToData(newStationData, ships[id].crew[i]);
                } else
                {
                    pilots.Add(ships[id].crew[i]);
                }
            }
            //add some more pilot exp.
            for (int i = 0; i < pilots.Count; i++)
            {
                // The index-12 experience entry may be missing from a crew member's list, so the
                // bonus is wrapped and logged instead of stopping the arrival.
                try
                {
                    pilots[i].crewJobExp[12] += 50;
                }
                catch
                {
                    Debug.Log("- Failed to add EXP to pilots' skill - crewjobexp length = " + pilots[i].crewJobExp.Count.ToString());
                }
            }
            //make them all pilots only.
            ships[id].crew.Clear();
            ships[id].crew.AddRange(pilots);


            //subtract the value of the blueprint from the ships cargo.
            int[] mats = ships[id].blueprint.materials;
            for(int mat = 0; mat< mats.Length; mat++)
            {
                ships[id].resources[mat] -= mats[mat];
                if(ships[id].resources[mat] < 0)
                {
                    ships[id].resources[mat] = 0;
                    Debug.LogError("Some Sneaky bugger figured out how to add a blueprint but without giving it all of the required resources.");
                    //this is an exploit we have handled.
                }
            }

            //transfer the ships cargo

            newStationData.inventory = new int[inventory.inv.Length];
            //transfer the resources.
            for (int i = 0; i < ships[id].resources.Length; i++)
            {
                if(i >= inventory.inv.Length)
                {
                    break;
                }
                newStationData.inventory[i] = ships[id].resources[i];
                ships[id].resources[i] = 0;
            }


            //create a name for the station, add the filename to the systemBody and add a .
            string newStationName = "New Station";
            // File names start at the number of previous stations plus 1 and go up until unused,
            // with "0" always counted as taken; with stations "1" and "3" the count is 2, "3" is
            // taken, so the new name is "4".
            int fileName = dataController.previousStations.Count + 1;
            string stationFileName = fileName.ToString();
            List<string> stations = new List<string>();
            stations.Add("0");
            for (int i = 0; i < dataController.previousStations.Count; i++)
            {
                stations.Add(dataController.previousStations[i].stationFileName);
            }
            while (stations.Contains(stationFileName))
            {
                fileName++;
                stationFileName = fileName.ToString();
            }
            planetHandler.systemLocations[ships[id].destinationLocation].bodies[ships[id].destinationBody].occupantName = stationFileName;

            //transfer the location
            newStationData.stationName = newStationName;
            newStationData.stationFileName = stationFileName;
            newStationData.systemLocation = ships[id].destinationLocation;
            newStationData.systemBody = ships[id].destinationBody;

            //transfer the blueprint.
            List<int> locList = new List<int>();
            List<int> locAm = new List<int>();
            // The body's mineral pairs are split into id and amount lists for the resource
            // dispersion generator.
            for(int i = 0; i < planetHandler.systemLocations[ships[id].destinationLocation].bodies[ships[id].destinationBody].minerals.Count; i++)
            {
                locList.Add(planetHandler.systemLocations[ships[id].destinationLocation].bodies[ships[id].destinationBody].minerals[i].x);
                locAm.Add(planetHandler.systemLocations[ships[id].destinationLocation].bodies[ships[id].destinationBody].minerals[i].y);
            }

            newStationData = terrainGenerator.generateResourceDispersion(newStationData, locList, locAm);
            // The blueprint's cells, channels and items are added after the resources are
            // dispersed, and the finished data is stored as a previous station.
            AddBlueprintToData(ref newStationData, ships[id].blueprint);

            dataController.previousStations.Add(newStationData);

            tipHandler.addNotification("Ship Arrival", "A Ship has arrived at " + planetHandler.systemLocations[ships[id].destinationLocation].bodies[ships[id].destinationBody].bodyName + " and deposited cargo and crew.");
            runTimeLog.self.log("A Ship has arrived at " + planetHandler.systemLocations[ships[id].destinationLocation].bodies[ships[id].destinationBody].bodyName +" and deposited cargo and crew");
            // After colonising the ship turns back in the same tick, with its crew reduced to
            // pilots.
            ships[id].travelState = 2;
        } else if(planetHandler.systemLocations[ships[id].destinationLocation].bodies[ships[id].destinationBody].occupant == 1)
        {
            //we arrive to find a planet already occupied

            //- if we're being sent to a home station, instantly start the return journey.
            if(body == dataController.maindata.body && location == dataController.maindata.location)
            {
                //get the ship to transition away from the station.
                animateShipLeaving(id, false);
            } else
            {
                //if we're being sent to another station, we have to find a closest neighbour, and assign a new home station to this ship.
                for(int i = 0; i < dataController.previousStations.Count; i++)
                {
                    if(location == dataController.previousStations[i].systemLocation && body == dataController.previousStations[i].systemBody)
                    {
                        //assign the ship a new home.
                        ships[id].homeLocation = dataController.previousStations[i].systemLocation;
                        ships[id].homeBody = dataController.previousStations[i].systemBody;
                        ships[id].dock = getFreedock(ships[id].homeLocation,ships[id].homeBody);
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Appends the blueprint into the station's parallel lists; bp.cells, cellID, leftID, rightID
    /// and centerID must share one index, as must channel with channelID and items with itemID and
    /// itemRotation. Each new cell is unbreached and each channel is put in group 1.
    /// </summary>
    public void AddBlueprintToData(ref gameData d, blueprintData bp)
    {
        //place the cells
        for (int i = 0; i < bp.cells.Count; i++)
        {
            d.cellxcord.Add(bp.cells[i].x);
            d.cellycord.Add(bp.cells[i].y);
            d.cellzcord.Add(bp.cells[i].z);
            d.cellID.Add(bp.cellID[i]);
            d.LwallID.Add(bp.leftID[i]);
            d.RwallID.Add(bp.rightID[i]);
            d.CwallID.Add(bp.centerID[i]);
            d.cellbreached.Add(false);
        }

        for (int i = 0; i < bp.channel.Count; i++)
        {
            //doing this for future-proofing.
            d.channel.Add(bp.channel[i]);
            d.channelID.Add(bp.channelID[i]);
            d.channelGroupID.Add(1);
        }

        for (int i = 0; i < bp.items.Count; i++)
        {
            d.itemxcord.Add(bp.items[i].x);
            d.itemycord.Add(bp.items[i].y);
            d.itemzcord.Add(bp.items[i].z);
            d.itemID.Add(bp.itemID[i]);
            d.itemRotation.Add(bp.itemRotation[i]);
        }
    }


    //ship has returned.
    public void shipReturn(int id)
    {
        Debug.Log("Ship returned");
        Campaign.TriggerFlag(6, 7);
        if (Campaign.Flag == 102)
        {
            Campaign.stored[6] = ships[id].shipName;
            Campaign.TriggerFlag(102, 103);
        }
        Campaign.TriggerFlag(113, 114);
        //if im supposed to give the player another ship to use.
        if (Campaign.Flag == 304 && Campaign.doingCampaign)
        {
            cord trader_spawn = trader.getTraderSpawnPoint(ships[id].dock);
            playerBuilder.self.spawnMob(15, trader_spawn);
            Campaign.TriggerFlag(304, 305);
        }
    }

    /// <summary>
    /// Waits a second, advances every ship one tick unless the builder is loading, refreshes the
    /// list if it is open, then starts a fresh copy of itself and ends. Stopping the coroutine
    /// handle from Start therefore halts only the first tick and not the later ones.
    /// </summary>
    IEnumerator shipTransitClock()
    {
        yield return new WaitForSeconds(1.0f);
        if (!playerBuilder.self.loading)
        {
            for (int id = 0; id < ships.Count; id++)
            {
                // Outbound ships gain one progress per tick and arrive once progress reaches
                // distance; a ship with distance 40 arrives on its 40th tick.
                if (ships[id].travelState == 1)
                {
                    ships[id].progress += 1;
                    if (ships[id].progress >= ships[id].distance)
                    {
                        // Objective 5 needs a free dock at the destination; when one is found the
                        // ship arrives, becomes docked with progress 0, and takes the destination
                        // as its home.
                        if (ships[id].objective == 5)
                        {
                            // An unoccupied body makes getFreedock return (0,0,0), which passes
                            // this x >= 0 test.
                            if(getFreedock(ships[id].destinationLocation, ships[id].destinationBody).x >= 0)
                            {
                                    shipArrival(id);
                                    // shipArrival runs first, and these assignments then replace
                                    // whatever state, progress and home it set.
                                    ships[id].travelState = 0;
                                    ships[id].progress = 0;
                                    ships[id].homeBody = ships[id].destinationBody;
                                    ships[id].homeLocation = ships[id].destinationLocation;
                            } else
                            {
                                //leave the ship in transit state because it has nowhere to dock, and then notify the player every 10 seconds that the ship is waiting.
                                ships[id].travelState = 1;
                                if (ships[id].progress > ships[id].distance && ((ships[id].progress % 10) == 0))
                                {
                                    gameData colonySite = dataController.getStationByFileName(planetHandler.systemLocations[ships[id].destinationLocation].bodies[ships[id].destinationBody].occupantName);
                                    string name = colonySite.stationName;
                                    tipHandler.addWarning("Ship Waiting", "A ship cannot dock because there are no available docking gantries. It will wait until one becomes available. (" + name + ")");
                                    runTimeLog.self.log("Ship cannot dock: waiting for free dock (" + name + ")");
                                }
                            }
                        } else
                        {
                            // Any other objective goes through shipArrival once, which moves the
                            // ship out of state 1.
                            shipArrival(id);
                        }
                    }
                }
                else if (ships[id].travelState == 2)
                {
                    //clamp progress if we have too much
                    if (ships[id].progress >= ships[id].distance)
                    {
                        ships[id].progress = ships[id].distance;
                    }
                    //progress towards home - play an animation on base
                    ships[id].progress -= 1;
                    // At 0 the ship is docked and shipReturn runs; at exactly 20 ticks left the
                    // arrival animation starts, long enough for its roughly ten-second movement to
                    // finish before docking.
                    if (ships[id].progress <= 0)
                    {
                        ships[id].progress = 0;
                        ships[id].travelState = 0;
                        shipReturn(id);
                    } else if(ships[id].progress == 20)
                    {
                        //animate the ship returning
                        animateShipLeaving(id,false);
                    }
                }
                else if (ships[id].travelState == 0)
                {
                    //if the ship is staying of my base, we must recharge one unit of fuel per second
                    //we already know that it has enough fuel to get here.
                    //find a fuel canister that has enough fuel for the ship
                    if (ships[id].homeBody == dataController.maindata.body &&
                        ships[id].homeLocation == dataController.maindata.location &&
                        ships[id].fuel < ships[id].maxFuel)
                    {
                        int refueling = 10;
                        if((ships[id].maxFuel - ships[id].fuel) < refueling)
                        {
                            refueling = ships[id].maxFuel - ships[id].fuel;
                        }
                        // Fuel is drawn from the network on channel layer 3 at the dock cell, and
                        // only when that network holds strictly more than the amount needed.
                        int channelID = playerBuilder.channelID[
                            ships[id].dock.z,
                            ships[id].dock.x,
                            ships[id].dock.y,
                            3];
                        if(playerBuilder.channelAmount[3][channelID] > refueling)
                        {
                            playerBuilder.channelAmount[3][channelID] -= refueling;
                            ships[id].fuel += refueling;
                            tutorial.triggerNode(631,632);
                        }
                    }
                }

                //update all the ships work based on their objectives.
                else if (ships[id].travelState == 3)
                {
                    // Exploring counts progress down from the value set on arrival; when it drops
                    // below 1 the body's debris is cleared, the ship turns home, campaign steps
                    // run, loot is granted, and the body is marked scouted.
                    if (ships[id].objective == 0)
                    {
                        ships[id].progress-=1;
                        if(ships[id].progress < 1)
                        {
                            //set the loot level for ship explore calls
                            int lootLevel = planetHandler.systemLocations[ships[id].destinationLocation].bodies[ships[id].destinationBody].debris;
                            // The debris value is read before it is overwritten, so the loot test
                            // below still sees the original; debris 6 and 9 survive exploration,
                            // while every other value becomes -1.
                            switch(lootLevel)
                            {
                                case 6:
                                    break; 
                                case 9:
                                    break;
                                default:
                                    planetHandler.systemLocations[ships[id].destinationLocation].bodies[ships[id].destinationBody].debris = -1;
                                    break;
                            }
                            // Setting progress to distance starts a full-length return leg in
                            // state 2.
                            ships[id].progress = ships[id].distance;
                            ships[id].travelState = 2;
                            if (Campaign.doingCampaign)
                            {
                                Campaign.TriggerFlag(5, 6);
                                Campaign.TriggerFlag(10, 11);
                                Campaign.TriggerFlag(112,113);
                                if (Campaign.Flag == 101)
                                {
                                    EventSystemHandler.self.args = new string[] { ships[id].shipName, ships[id].crew[0].crewName };
                                    Campaign.TriggerFlag(101, 102);
                                } else if(Campaign.Flag == 108)
                                {
                                    EventSystemHandler.self.args = new string[] { ships[id].crew[0].crewName, planetHandler.self.GetBody(0,5,0).bodyName};
                                    Campaign.TriggerFlag(108, 109);
                                } else if (Campaign.Flag == 111)
                                {
                                    EventSystemHandler.self.args = new string[] { };
                                    Campaign.TriggerFlag(111, 112);
                                } else if (Campaign.Flag == 201 || Campaign.Flag == 202)
                                {
                                    EventSystemHandler.self.args = new string[] { };
                                    if (ships[id].destinationLocation == 4 && ships[id].destinationBody == 0)
                                    {
                                        EventSystemHandler.self.args = new string[] { ships[id].crew[0].crewName, ships[id].shipName, planetHandler.self.GetBody(0,4,0).bodyName };
                                        Campaign.TriggerFlag(201, 203);
                                        Campaign.TriggerFlag(202, 203);
                                    } else
                                    {
                                        Campaign.stored[20] = ships[id].crew[0].crewName;
                                        Campaign.stored[21] = ships[id].shipName;
                                        EventSystemHandler.self.args = new string[] { ships[id].shipName, ships[id].crew[0].crewName, planetHandler.self.GetBody(ships[id].destinationBody, ships[id].destinationLocation, 0).bodyName };
                                        Campaign.TriggerFlag(201, 202);
                                    }
                                } else if (Campaign.Flag == 209)
                                {
                                    if (ships[id].destinationLocation == 4 && ships[id].destinationBody == 0)
                                    {
                                        string scientist = "Scientist";
                                        for(int i = 0; i < ships[id].crew.Count; i++)
                                        {
                                            if (ships[id].crew[i].role == 4)
                                            {
                                                scientist = ships[id].crew[i].crewName;
                                            }
                                        }
                                        EventSystemHandler.self.args = new string[] { scientist, planetHandler.self.GetBody(0, 4, 0).bodyName };
                                        Campaign.TriggerFlag(209, 211);
                                    }
                                } else if (Campaign.Flag == 300)
                                {
                                    if (ships[id].destinationLocation == 2 && ships[id].destinationBody == 0)
                                    {
                                        Campaign.stored[30] = planetHandler.self.GetBody(0,2,0).bodyName;
                                        EventSystemHandler.self.args = new string[] { ships[id].shipName, Campaign.stored[30]};
                                        Campaign.TriggerFlag(300, 301);
                                    }
                                } else if (Campaign.Flag == 301)
                                {
                                    if (ships[id].destinationLocation == 2 && ships[id].destinationBody == 0)
                                    {
                                        string scientist = "Scientist";
                                        for (int i = 0; i < ships[id].crew.Count; i++)
                                        {
                                            if (ships[id].crew[i].role == 4)
                                            {
                                                scientist = ships[id].crew[i].crewName;
                                            }
                                        }
                                        EventSystemHandler.self.args = new string[] { scientist, "100" };
                                        Campaign.TriggerFlag(301, 302);
                                        planetHandler.systemLocations[ships[id].destinationLocation].bodies[ships[id].destinationBody].debris = 9;
                                    }
                                } else if (Campaign.Flag == 303)
                                {
                                    if (ships[id].destinationLocation == 2 && ships[id].destinationBody == 0)
                                    {
                                        string scientist = "Scientist";
                                        string pilot = "Pilot";
                                        for (int i = 0; i < ships[id].crew.Count; i++)
                                        {
                                            if (ships[id].crew[i].role == 12)
                                            {
                                                pilot = ships[id].crew[i].crewName;
                                            }
                                            if (ships[id].crew[i].role == 4)
                                            {
                                                scientist = ships[id].crew[i].crewName;
                                            }
                                        }
                                        Campaign.stored[31] = scientist;
                                        Campaign.stored[32] = pilot;
                                        Campaign.stored[33] = ships[id].shipName;
                                        EventSystemHandler.self.args = new string[] { scientist, pilot ,Campaign.stored[33]};
                                        Campaign.TriggerFlag(303, 304);
                                        planetHandler.systemLocations[ships[id].destinationLocation].bodies[ships[id].destinationBody].debris = 9;
                                    }
                                }
                            }
                            //give us some info gathered on the system
                            if (lootLevel >= 0)
                            {
                                string tipType = "Scout Ship";
                                string tipMessage = "Your scout ship finished exploring a new planet";
                                int scouts = 0;
                                int hasScientist = 0;
                                for (int i = 0; i < ships[id].crew.Count; i++)
                                {
                                    if (ships[id].crew[i].role == 9)
                                    {
                                        hasScientist++;
                                    }
                                    if (ships[id].crew[i].role == 4)
                                    {
                                        scouts++;
                                    }
                                }
                                
                                // No loot and no report are given while another event is showing,
                                // although the body is still marked scouted below.
                                if (!EventSystemHandler.IsInEvent())
                                {
                                    List<int> availableTechs = builderUI.self.GetAvailableTechs();
                                    // When any technology is available there is a 1 in 4 chance to
                                    // finish a random one outright, by setting its progress to its
                                    // length.
                                    if (availableTechs.Count > 0 && Random.Range(0, 4) == 0)
                                    {
                                        int techID = availableTechs[Random.Range(0, availableTechs.Count)];
                                        tipMessage = "Your scout ship " + ships[id].shipName + " scoured through the wreckage of an abandoned Meeple ship. " +
                                            "Fortunately, the wreckage wasn't entirely destroyed and they were able to salvage some of the data storages. " +
                                            "With a bit of hard work your scientists have managed to glean some useful insights. " +
                                            "[You've unlocked a new technology: " + builderUI.techs[techID].title + "]"
                                            ;
                                        builderUI.techs[techID].progress = builderUI.techs[techID].length;
                                    }
                                    else
                                    {
                                        tipMessage = "The scout ship " + ships[id].shipName + " scoured through the wreckage of an abandoned Meeple ship. " +
                                            "There was nothing noteworthy to salvage except for generic electronics and materials from the wreckage itself. " +
                                            "They took what they could."
                                            ;
                                        // Integer Random.Range excludes the upper bound, so resS1
                                        // is 11 to 32, resS2 is 0 to 4, resS3 is 0 to 2 on a
                                        // 1-in-3 chance, resC1 is 15 to 42, resC2 is 19 to 52 and
                                        // resC3 is 0 to 5.
                                        int resS1 = Random.Range(11, 33);
                                        int resS2 = Random.Range(0, 5);
                                        int resS3 = 0;
                                        if (Random.Range(0, 3) == 0)
                                        {
                                            resS3 = Random.Range(0, 3);
                                        }
                                        int resC1 = Random.Range(15, 43);
                                        int resC2 = Random.Range(19, 53);
                                        int resC3 = Random.Range(0, 6);

                                        // Loot fills the free space in a fixed order, each amount
                                        // cut to what is left: with 30 free and resC2 rolled at
                                        // 40, slot 15 gets 30 and every later slot gets 0.
                                        int cargoLeftAvailable = ships[id].AvailableStorageCapacity();
                                        if (cargoLeftAvailable < resC2) { resC2 = cargoLeftAvailable; }
                                        cargoLeftAvailable -= resC2;
                                        ships[id].resources[15] += resC2;
                                        if (cargoLeftAvailable < resC1) { resC1 = cargoLeftAvailable; }
                                        cargoLeftAvailable -= resC1;
                                        ships[id].resources[16] += resC1;
                                        if (cargoLeftAvailable < resS1) { resS1 = cargoLeftAvailable; }
                                        cargoLeftAvailable -= resS1;
                                        ships[id].resources[22] += resS1;
                                        if (cargoLeftAvailable < resS2) { resS2 = cargoLeftAvailable; }
                                        cargoLeftAvailable -= resS2;
                                        ships[id].resources[23] += resS2;
                                        if (cargoLeftAvailable < resC3) { resC3 = cargoLeftAvailable; }
                                        cargoLeftAvailable -= resC3;
                                        ships[id].resources[24] += resC3;
                                        if (cargoLeftAvailable < resS3) { resS3 = cargoLeftAvailable; }
                                        cargoLeftAvailable -= resS3;
                                        ships[id].resources[33] += resS3;
                                    }
                                    
                                    EventSystemHandler.CustomEvent(tipType, tipMessage, "OK", string.Empty);
                                }
                            }
                            //lift the hard block we have put on loading the system
                            planetHandler.systemLocations[ships[id].destinationLocation].bodies[ships[id].destinationBody].scouted = true;
                        }
                    }
                    else if (ships[id].objective == 1)
                    {
                        // Mining counts progress up, and resources are rolled only on multiples of
                        // 10.
                        ships[id].progress += 1;
                        //every 10 seconds check for resources
                        if ((ships[id].progress % 10) == 0)
                        {
                            systemBody asteroid = planetHandler.self.GetBody(ships[id].destinationBody, ships[id].destinationLocation, 0);
                            // A full hold stops further mineral rolls for every crew member in
                            // this check, but the experience and injury steps below still run.
                            bool fullCargo = false;
                            int currentCargoSize = ships[id].CurrentStorageCapacity();
                            if (currentCargoSize >= shipStorage[ships[id].type])
                            {
                                fullCargo = true;
                            }
                            for (int i = 0; i < ships[id].crew.Count; i++)
                            {
                                int meepRole = ships[id].crew[i].role;
                                // The level comes from the crew member's own role, so every role
                                // rolls for minerals, but only roles 1 and 12 gain experience
                                // below.
                                int meepLevel = ships[id].crew[i].crewJobLevels[meepRole];
                                //look at the resources the asteroid has, and compare them to the resources the crew know about.
                                for (int r = 0; r < asteroid.minerals.Count; r++)
                                {
                                    if (fullCargo)
                                    {
                                        break;
                                    }
                                    //1/10 - i know its random. first, find out the max quantity, then give them a proportion of it.
                                    if (Random.Range(0, 10 - asteroid.minerals[r].y) < 3)
                                    {
                                        // As these branches are ordered, a level above 5 rolls 1
                                        // or 2, exactly 5 rolls 1 to 3, and anything lower adds 1.
                                        int extraLuck = 1;
                                        if (meepLevel > 5)
                                        {
                                            extraLuck = Random.Range(1, 3);
                                        }
                                        else if (meepLevel > 4)
                                        {
                                            extraLuck = Random.Range(1, 4);
                                        }
                                        else if (meepLevel > 9)
                                        {
                                            extraLuck = Random.Range(2, 4);
                                        }
                                        else if (meepLevel > 14)
                                        {
                                            extraLuck = Random.Range(2, 5);
                                        }
                                        ships[id].resources[asteroid.minerals[r].x] += extraLuck;
                                        currentCargoSize += extraLuck;
                                    }

                                    if (currentCargoSize >= shipStorage[ships[id].type])
                                    {
                                        fullCargo = true;
                                    }
                                }

                                //gains experience while there.
                                if(meepRole == 1)
                                {
                                    // Role 1 gains 5 experience per check and risks injury type 11
                                    // at 1 in 1000 below level 2, or type 12 at 1 in 5000 from
                                    // level 2 to 5.
                                    ships[id].crew[i].crewJobExp[meepRole] += 5;
                                    //meepLevel is bad in mining, chance for making a mistake and injuring someone.
                                    if(meepLevel < 2)
                                    {
                                        if(UnityEngine.Random.Range(0,1000) == 0)
                                        {
                                            ships[id].crew[i].injuries.Add(meeple.CreateInjuryType(11));
                                        }
                                    } else if (meepLevel < 6)
                                    {
                                        if (UnityEngine.Random.Range(0, 5000) == 0)
                                        {
                                            ships[id].crew[i].injuries.Add(meeple.CreateInjuryType(12));
                                        }
                                    }
                                } else if(meepRole == 12)
                                {
                                    ships[id].crew[i].crewJobExp[meepRole] += 5;
                                }
                            }
                            //if the cargo hold is full or the meeps ran out of food, the ship will return.
                            if (ships[id].progress == 30 && !fullCargo)
                            {
                                //check if we have enough food to continue, else return - this is the clock lets just eat everything we have type deal.
                                ships[id].progress = 0;
                                for (int i = 0; i < ships[id].crew.Count; i++)
                                {
                                    bool starving = true;
                                    for (int c = 0; c < inventory.edibleResources.Count; c++)
                                    {
                                        if (ships[id].resources[inventory.edibleResources[c]] > 0)
                                        {
                                            ships[id].resources[inventory.edibleResources[c]] -= 1;
                                            starving = false;
                                            break;
                                        }
                                    }
                                    if (starving)
                                    {
                                        ships[id].travelState = 2;
                                        ships[id].progress = ships[id].distance;
                                        tipHandler.addNotification("Miners Returning", "One of your mining ships have run out of food and will now be returning.");
                                        break;
                                    }
                                }
                            } else if (fullCargo)
                            {
                                ships[id].travelState = 2;
                                ships[id].progress = ships[id].distance;
                                tipHandler.addNotification("Miners Returning", "One of your mining ships have filled their cargo space and will now be returning.");
                            }
                        }
                    }
                    else if (ships[id].objective == 3)
                    {
                        // Raids count down from 45, but progress is held at 1 while an event is
                        // showing, so the battle report waits until that event closes.
                        ships[id].progress -= 1;
                        if(EventSystemHandler.IsInEvent() && ships[id].progress < 1)
                        {
                            ships[id].progress = 1;
                        }
                        if (ships[id].progress < 1)
                        {
                            ships[id].progress = ships[id].distance;
                            ships[id].travelState = 2;
                            
                            string tipMessage = string.Empty;
                            string demands = string.Empty;
                            string tipOption = string.Empty;
                            string tipType = string.Empty;

                            // The target body's occupant value minus 3 indexes
                            // FactionHandler.Factions, so occupant 3 is the first faction in the
                            // list.
                            int factionID = planetHandler.self.GetBody(ships[id].destinationBody, ships[id].destinationLocation, 0).occupant;
                            
                            //alignment damage - a lot, you're attacking the station.
                            FactionHandler.Factions[factionID - 3].Alliance -= 30;
                            //alignment
                            if (factionID - 3 != 3 && FactionHandler.Factions.Count > 3)
                            {
                                FactionHandler.Factions[3].Alliance += 20;
                            }
                            string factionResponse = string.Empty;
                            // The reply is chosen from the alliance after the penalty: 90 drops to
                            // 60, which falls in the "annoyed" band.
                            if(FactionHandler.Factions[factionID - 3].Alliance >= 70)
                            {
                                factionResponse = FactionHandler.Factions[factionID - 3].FactionName + " are dismayed but still eager to trade and negotiate.";
                            } else if(FactionHandler.Factions[factionID - 3].Alliance >= 50)
                            {
                                factionResponse = FactionHandler.Factions[factionID - 3].FactionName + " are annoyed by you but still wish to trade and negotiate.";
                            } else if(FactionHandler.Factions[factionID - 3].Alliance >= 30)
                            {
                                factionResponse = FactionHandler.Factions[factionID - 3].FactionName + " are furious at you and will no longer trade with you.";
                            } else
                            {
                                factionResponse = FactionHandler.Factions[factionID - 3].FactionName + " consider you a formal enemy.";
                            }

                            string stationName = string.Empty;
                            //do the battle stuff.
                            int shipBattleStrength = 0;
                            int shipBattleDefence = 0;
                            int shipBattleMiniumDefence = 0;
                            neighbourData targetInfo = new neighbourData();
                            int listID = 0;
                            bool found = false;

                            //get reference to the station
                            for (int i = 0; i < FactionHandler.Factions[factionID - 3].Stations.Count; i++)
                            {
                                if (FactionHandler.Factions[factionID - 3].Stations[i].systemLocation == ships[id].destinationLocation &&
                                    FactionHandler.Factions[factionID - 3].Stations[i].systemBody == ships[id].destinationBody)
                                {
                                    targetInfo = FactionHandler.Factions[factionID - 3].Stations[i];
                                    listID = i;
                                    found = true;
                                }
                            }
                            if(!found)
                            {
                                Debug.LogError("couldnt find faction station that the player is trying to raid");
                            }
                            //odds of success for the opposition.
                            shipBattleDefence += targetInfo.meepName.Count / 2;
                            shipBattleDefence += dataController.maindata.difficulty - 2;
                            if(FactionHandler.Factions[factionID - 3].UniqueID == 8)
                            {
                                shipBattleDefence += 5;
                            } else if (FactionHandler.Factions[factionID - 3].UniqueID == 9)
                            {
                                shipBattleDefence += 3;
                            }
                            
                            //attacker's chance of success relies on the attributes of the actual crew embarked, first we need to get education level.
                            int educationBonus = meeple.GetEducationBonus();
                            
                            // Every crew member adds 1 strength, role 9 adds level / 5 more once
                            // its level (with the education bonus) is above 5, so level 12 adds 2,
                            // and everyone gains 150 experience.
                            for (int i = 0; i < ships[id].crew.Count; i++)
                            {
                                //i.e. if im attacking with 5 meeps, my odds of winning are out of 5, meanwhile, if i have 5 fighters, or just 1 guy with rad stats (strength, social, confidence, workethic), it counters that.
                                shipBattleStrength += 1;
                                int role = ships[id].crew[i].role;
                                int level = ships[id].crew[i].crewJobLevels[role] + educationBonus;
                                if (role == 9)
                                {
                                    if (level > 5)
                                    {
                                        shipBattleStrength += level / 5;
                                    }
                                }
                                //gains xp
                                ships[id].crew[i].crewJobExp[role] += 150;
                            }
                            // Each of research 4 and 49 adds crew count - 1 to both the minimum
                            // and the strength, which raises the floor of the roll as well as its
                            // ceiling.
                            if (builderUI.isResearchComplete(4))
                            {
                                shipBattleMiniumDefence += (ships[id].crew.Count - 1);
                                shipBattleStrength += (ships[id].crew.Count - 1);
                            }
                            if (builderUI.isResearchComplete(49))
                            {
                                shipBattleMiniumDefence += (ships[id].crew.Count - 1);
                                shipBattleStrength += (ships[id].crew.Count - 1);
                            }

                            // Integer Random.Range excludes the top, so three crew with no
                            // research roll 0, 1 or 2.
                            int shipBattle = Random.Range(shipBattleMiniumDefence, shipBattleStrength);

                            int status = 0;

                            // Status depends on roll minus defence: 4 or more gives 3, 0 to 3
                            // gives 2, -2 to -1 gives 1, lower gives 0; a roll of 2 against
                            // defence 4 gives -2, status 1.
                            int diff = shipBattle - shipBattleDefence;
                            int odds = shipBattleStrength - shipBattleDefence;
                            Debug.Log("diff = " + diff.ToString());
                            Debug.Log("odds = " + odds.ToString());
                            Debug.Log("roll = " + shipBattle.ToString());
                            Debug.Log("status = " + status.ToString());
                            Debug.Log("successWeight = " + shipBattleStrength.ToString());
                            Debug.Log("failureWeight = " + shipBattleDefence.ToString());
                            Debug.Log("miniumWeight = " + shipBattleMiniumDefence.ToString());

                            if (diff >= 4)
                            {
                                status = 3;
                            } else if (diff >= 0)
                            {
                                status = 2;
                            } else if (diff >= -2)
                            {
                                status = 1;
                            } else
                            {
                                status = 0;
                            }

                            bool anyoneInjured = false;
                            bool noMoreEliese = false;
                            string noMore = string.Empty;

                            // The opening line is chosen from strength minus defence rather than
                            // the roll; when the two are equal no opening line is added.
                            if (odds >= 4)
                            {
                                tipMessage += "Your crew courageously stormed the station with superior prowess, the odds stacked heavily in their favour. ";
                            } else if (odds >= 2)
                            {
                                tipMessage += "The opposing force was prepared for battle and the result could have gone either way. ";
                            } else if (odds >= 1)
                            {
                                tipMessage += "Your crew cautiously went to battle knowing immediately they were outnumbered and the odds stacked favourably against them ";
                            } else if (odds < 0)
                            {
                                tipMessage += "The opposing force was far superior and your crew despondently went to battle aware of their likely fate. ";
                            }
                            
                            switch (status)
                            {
                                case 0:
                                    {
                                        tipMessage += "Unfortuntely the battle turned south very quickly. " +
                                            "Your crews' hopes were dashed quickly when your lead fighter took a laser blast directly in the face. " +
                                            "The opposing force overwhelmed the rest of the crew in mere seconds commandeering your ship and executing the pilot.";
                                        tipOption = "Dang it!";
                                        if (shipBattleStrength < shipBattleDefence)
                                        {
                                            tipMessage += System.Environment.NewLine
                                                + "Your crew was greatly outnumbered and overpowered, there wasn't a snowball's chance in hell they'd ever survive."
                                                ;
                                            tipOption = "A worthy sacrifice...";
                                        }
                                            break;
                                    }
                                case 1:
                                    {
                                        tipMessage += "Despite the brave efforts of your crew they were forced to retreat. The battle was unsuccesful and your crew had to scramble back to the ship battered and beaten.";
                                        tipOption = "We tried...";
                                        anyoneInjured = true;
                                        // On status 1 every crew member is injured: half get type
                                        // 12 and perhaps a random injury, the rest get type 11 and
                                        // perhaps CreateInjury(0); then there is an even chance
                                        // that one random crew member is removed.
                                        for(int i = 0; i < ships[id].crew.Count; i++)
                                        {
                                            if(Random.Range(0,2) == 0)
                                            {
                                                ships[id].crew[i].injuries.Add(meeple.CreateInjuryType(12));
                                                if (Random.Range(0, 2) == 0)
                                                {
                                                    ships[id].crew[i].injuries.Add(meeple.CreateInjury());
                                                }
                                            }
                                            else
                                            {
                                                ships[id].crew[i].injuries.Add(meeple.CreateInjuryType(11));
                                                if (Random.Range(0, 2) == 0)
                                                {
                                                    ships[id].crew[i].injuries.Add(meeple.CreateInjury(0));
                                                }
                                            }
                                        }
                                        //1/2 to lose a guy.
                                        if (Random.Range(0,2) == 0)
                                        {
                                            int deadID = Random.Range(0, ships[id].crew.Count);
                                            noMoreEliese = true;
                                            noMore = ships[id].crew[deadID].crewName;
                                            ships[id].crew.RemoveAt(deadID);
                                        }
                                        if (shipBattleStrength < shipBattleDefence)
                                        {
                                            tipMessage += System.Environment.NewLine
                                                + "Your crew was outnumbered and overpowered, there was never any real chance of success."
                                                ;
                                            tipOption = "Oh well...";
                                        }
                                            break;
                                    }
                                case 2:
                                    {
                                        tipMessage += "After a long and gruelling battle your crew finally overpowered the opposing force. When victory seemed evident the opposition surrendered and your crew quickly looted all that they could.";
                                        tipOption = "Yay!";
                                        // On status 2 there is an even chance of injuries at all,
                                        // and then each crew member has an even chance to be hurt.
                                        if (Random.Range(0, 2) == 0)
                                        {
                                            for (int i = 0; i < ships[id].crew.Count; i++)
                                            {
                                                if (Random.Range(0, 2) == 0)
                                                {
                                                    anyoneInjured = true;
                                                    if (Random.Range(0, 2) == 0)
                                                    {
                                                        ships[id].crew[i].injuries.Add(meeple.CreateInjuryType(12));
                                                    }
                                                    else
                                                    {
                                                        ships[id].crew[i].injuries.Add(meeple.CreateInjuryType(11));
                                                        if (Random.Range(0, 2) == 0)
                                                        {
                                                            ships[id].crew[i].injuries.Add(meeple.CreateInjury());
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        break;
                                    }
                                case 3:
                                    {
                                        tipMessage += "The victory came swift. The opposing force was no match for your crew. They surrendered almost immediately and your crew looted heartily with no resistance.";
                                        tipOption = "It was inevitable.";
                                        break;
                                    }
                            }

                            if (anyoneInjured)
                            {
                                tipMessage += System.Environment.NewLine + System.Environment.NewLine + "Some of the crew were injured during the battle.";
                            }
                            if (noMoreEliese)
                            {
                                tipMessage += System.Environment.NewLine + System.Environment.NewLine + "With great regret " + noMore + " was lost during the battle.";
                            }
                            bool remove = false;
                            // On success 2 or 3 meeps are removed from the target, then 20% of
                            // each faction resource is taken from the highest index down, cut to
                            // the space left in the hold; 1000 units yields 200, and the first cut
                            // ends the looting.
                            if (status > 1)
                            {
                                tipType = "SUCCESSFUL RAID";
                                int meepToRemove = Random.Range(2, 4);
                                for (int i = 0; i < meepToRemove; i++)
                                {
                                    targetInfo.removeMeep();
                                }
                                //look through their resources, grab 20% of their stuff.
                                int currentCargoSize = ships[id].CurrentStorageCapacity();
                                for (int i = FactionHandler.Factions[factionID - 3].Resources.Length - 1; i >= 0; i--)
                                {
                                    int stolenResource = (int)(FactionHandler.Factions[factionID - 3].Resources[i] * 0.2f);
                                    //clamp the value to how much we have.
                                    bool noMoreRespect = false;
                                    if (stolenResource > (shipStorage[ships[id].type] - currentCargoSize))
                                    {
                                        stolenResource = shipStorage[ships[id].type] - currentCargoSize;
                                        noMoreRespect = true;
                                    }
                                    
                                    // Only resource indices that also exist on the ship are moved;
                                    // the others are skipped without taking anything from the
                                    // faction.
                                    if (ships[id].resources.Length > i)
                                    {
                                        ships[id].resources[i] += stolenResource;
                                        FactionHandler.Factions[factionID - 3].Resources[i] -= stolenResource;
                                        currentCargoSize += stolenResource;
                                    }

                                    if(noMoreRespect)
                                    {
                                        break;
                                    }
                                }
                                //recheck how many meeps are at the station, if you've cleared them out then - remove the station.
                                if (targetInfo.meepName.Count == 0)
                                {
                                    planetHandler.systemLocations[targetInfo.systemLocation].bodies[targetInfo.systemBody].occupant = 0;
                                    FactionHandler.Factions[factionID - 3].Stations.RemoveAt(listID);
                                    remove = true;
                                }
                            }
                            else
                            {
                                tipType = "FAILED RAID";
                            }

                            //lose the ship if you lost completely.
                            bool allLost = (status == 0);
                            if(Campaign.doingCampaign && (Campaign.Flag >= 206 && Campaign.Flag <= 208) && ships[id].destinationLocation == 4 && ships[id].destinationBody == 0)
                            {
                                allLost = false;
                            }
                            if (allLost)
                            {
                                //the ship is removed after the raid report below.
                            }
                            
                            //half die/remove from roster lost culled.
                            else if (status < 2)
                            {
                                for (int i = 0; i < ships[id].crew.Count; i++)
                                {
                                    if (ships[id].crew[i].role != 12 && UnityEngine.Random.Range(0, 2) == 0)
                                    {
                                        ships[id].crew.RemoveAt(i);
                                        i = -1;
                                    }
                                }
                            }
                            //succesful raiders gain more exp for scouting.
                            else
                            {
                                // Successful raiders with role 9 gain 50 plus 5 per point of
                                // strength, so strength 4 gives 70.
                                for (int i = 0; i < ships[id].crew.Count; i++)
                                {
                                    if(ships[id].crew[i].role == 9)
                                    {
                                        ships[id].crew[i].crewJobExp[9] += (50 + (ships[id].crew[i].strength * 5));
                                    }
                                }
                            }

                            // Every other faction with UniqueID 8 gains 10 alliance from any raid,
                            // won or lost.
                            for (int i = 0; i < FactionHandler.Factions.Count; i++)
                            {
                                if (factionID - 3 == i)
                                {
                                    continue;
                                }
                                if (FactionHandler.Factions[i].UniqueID == 8)
                                {
                                    //10 ALLI bump - steel ppl like scaries.
                                    FactionHandler.Factions[i].Alliance += 10;
                                }
                            }

                            // The modified record is written back at listID only while the station
                            // still has meeps; an emptied station was already removed above.
                            if (targetInfo.meepName.Count > 0)
                            {
                                FactionHandler.Factions[factionID - 3].Stations[listID] = targetInfo;
                            }

                            tipMessage += System.Environment.NewLine + System.Environment.NewLine + factionResponse;
                            
                            if(Campaign.doingCampaign && (Campaign.Flag >= 206 && Campaign.Flag <= 208) && ships[id].destinationLocation == 4 && (ships[id].destinationBody == 0))
                            {
                                string pilot = "Pilot";
                                for (int i = 0; i < ships[id].crew.Count; i++)
                                {
                                    if (ships[id].crew[i].role == 12)
                                    {
                                        pilot = ships[id].crew[i].crewName;
                                        break;
                                    }
                                }
                                EventSystemHandler.self.args = new string[] { pilot };
                                if (status > 1)
                                {
                                    if(remove)
                                    {
                                        // When the station was emptied, the flag jumps straight
                                        // from its current value to 209; the two triggers that
                                        // follow only fire from 207 and 206.
                                        Campaign.TriggerFlag(Campaign.Flag, 209);
                                    }
                                    Campaign.TriggerFlag(207, 208);
                                    Campaign.TriggerFlag(206, 207);
                                }
                                else
                                {
                                    EventSystemHandler.LoadEvent("AClashAmidstTheStars4");
                                }
                            } else
                            {
                                EventSystemHandler.CustomEvent(tipType, tipMessage, tipOption, demands);
                            }
                            // The ship is removed only after the report, which reads its data; id
                            // is lowered so the loop's increment lands on the ship that moved into
                            // this index.
                            if (allLost)
                            {
                                removeShipAt(id);
                                id--;
                            }
                        }
                    }
                }
            }
            // A rebuild every tick while the list is open keeps the countdowns current.
            if (listMenu.activeSelf)
            {
                refreshShipSettingsPage();
            }
            
        }
        StartCoroutine(shipTransitClock());
        yield break;
    }

    static public int RaidSuccessChance(int shipID, int factionID, int factionStationID)
    {
        int odds = 0;
        return odds;
    }

    //hide all loaded ships
    public void hideAllShips()
    {
        for (int i = 0; i < shipObjects.Count; i++)
        {
            if(shipObjects[i] != null)
            {
                shipObjects[i].gameObject.SetActive(false);
            }
        }
    }

    //calculate how much fuel the ship will need to get to its destination and back
    static public int GetfuelCost(int shipID, Vector3Int destination)
    {
        //distance in lightyears.
        float dist = 20;
        if (ships[shipID].homeSystem != destination.x)
        {
            dist += 200;
        }
        //fuel efficiency
        int locDist = Mathf.Abs(ships[shipID].homeLocation - destination.y);
        int bodyDist = Mathf.Abs(ships[shipID].homeBody - destination.z);
        //bodies are VERY close together for now of course.
        dist += (locDist * 10) + (bodyDist * 2);

        dist *= shipFuelEfficiency[ships[shipID].type];

        return (int)dist;
    }

    //if they have enough resources, set a blueprint onto a ship and remove the resources you need from your mnm.
    public void AddBlueprintToShip(blueprintData bp, int shipID, out bool added)
    {
        //get the materials
        int[] mats = blueprints.getMaterials(bp);
        // The materials are attached to the blueprint before the checks, so a rejected blueprint
        // still carries them.
        bp.materials = mats;
        int totalMats = 0;
        //check i have the resources
        for (int i = 0; i < mats.Length; i++)
        {
            if (inventory.inv[i] < mats[i])
            {
                //display an error
                builderUI.self.showCursorInfo("NOT ENOUGH RESOURCES", Color.red);
                added = false;
                return;
            }
            totalMats += mats[i];
        }
        //check i have the cargo space
        if (totalMats > shipStorage[ships[shipID].type])
        {
            //display an error.
            builderUI.self.showCursorInfo("NOT ENOUGH CARGO SPACE (" + totalMats.ToString() + ")", Color.red);
            added = false;
            return;
        }

        //if we're adding a blueprint to something that already has one, remove the old one and replace it.
        ships[shipID].blueprint = bp;
        for (int i = 0; i < ships[shipID].resources.Length; i++)
        {
            if (ships[shipID].resources[i] > 0)
            {
                inventory.editItem(i, ships[shipID].resources[i], false);
                ships[shipID].resources[i] = 0;
            }
        }

        //subtract the resources
        for (int i = 0; i < mats.Length; i++)
        {
            if (mats[i] > 0)
            {
                inventory.editItem(i, mats[i] * -1, false);
                ships[shipID].resources[i] = mats[i];
            }
        }
        added = true;
    }

    /// <summary>
    /// Does nothing for a ship without a blueprint; otherwise every cargo slot, not just the
    /// blueprint's materials, goes back to the station inventory before the blueprint is cleared.
    /// </summary>
    public void RemoveBlueprintFromShip(int shipID)
    {
        //get the ship ID.
        if(ships[shipID].blueprint == null)
        {
            return;
        }
        int[] mats = ships[shipID].blueprint.materials;
        //remove the ship's resources to the MNM and delete the blueprint.
        for (int i = 0; i < ships[shipID].resources.Length; i++)
        {
            if (ships[shipID].resources[i] > 0)
            {
                inventory.editItem(i, ships[shipID].resources[i], false);
                ships[shipID].resources[i] = 0;
            }
        }
        ships[shipID].blueprint = null;
    }

    //any time we assign a blueprint, we subtract its materials from the dockable station.
    //this means IF we empty out the transit hold, we might not be able to leave anymore.
    public bool CheckShipBlueprintStable(int shipID)
    {
        //get the ship ID.
        if (ships[shipID].blueprint == null)
        {
            return false;
        }
        int[] mats = ships[shipID].blueprint.materials;
        //check each resource the blueprint has and compare it against the transit hold.
        for (int i = 0; i < mats.Length; i++)
        {
            if(ships[shipID].resources[i] < mats[i])
            {
                return false;
            }
        }
        return true;
    }
    /////////save and load ships

    static public void loadShipData()
    {
        ships.Clear();
        // The object list is emptied without destroying anything, so spawnStationShips must run
        // afterwards to give ships their scene objects.
        shipObjects.Clear();

        /////  load up the ships
        string saveDir = System.IO.Path.Combine(saveAndLoad.mainDirectory, "[SAVE]" + saveAndLoad.currentSaveDirectory);
        string path2 = System.IO.Path.Combine(saveDir, "shipData.json");
        if (System.IO.File.Exists(path2))
        {
            data = JsonUtility.FromJson<shipData>(System.IO.File.ReadAllText(path2));
            //go through each ship and create it.
            for (int i = 0; i < data.shipType.Count; i++)
            {
                playerShip tempShip = new playerShip();
                // setupNewShip runs first and every saved field is assigned after it.
                tempShip.setupNewShip(data.shipType[i], new cord(data.dock[i]));

                tempShip.shipName = data.shipName[i];

                tempShip.transportCargo = data.transportCargo[i];
                tempShip.transportCrew = data.transportCrew[i];
                tempShip.offside = data.offside[i];
                tempShip.fuel = data.fuel[i];
                tempShip.travelState = data.travelState[i];
                tempShip.homeSystem = data.homeSystem[i];
                tempShip.homeLocation = data.homeLocation[i];
                tempShip.homeBody = data.homeBody[i];
                tempShip.destinationSystem = data.destinationSystem[i];
                tempShip.destinationLocation = data.destinationLocation[i];
                tempShip.destinationBody = data.destinationBody[i];
                tempShip.progress = data.progress[i];
                tempShip.distance = data.distance[i];
                if(data.objective.Count > i)
                {
                    tempShip.objective = data.objective[i];
                }
                if (i < data.primary.Count)
                {
                    tempShip.primary = data.primary[i];
                    tempShip.secondary = data.secondary[i];
                }

                // Cargo arrays are sized to the current station inventory, so a save with more
                // slots than that would index past the end when the triples are applied.
                tempShip.resources = new int[dataController.data.inventory.Length];
                ships.Add(tempShip);

                //set the blueprint
                if (i < data.blueprints.Count)
                {
                    tempShip.blueprint = data.blueprints[i];
                }
            }
            //load the resources
            for (int i = 0; i < data.resources.Count; i++)
            {
                //this allows us to store a huge list of resources without assigning it 1 array per ship.
                ships[data.resources[i].x].resources[data.resources[i].y] = data.resources[i].z;
            }
            //load the crew
            for (int i = 0; i < data.crewShipIndex.Count; i++)
            {
                //get the ship id.
                int shipid = data.crewShipIndex[i];
                //create the crew member.
                playerShip.crewMember tempMeep = new playerShip.crewMember();

                //log
                tempMeep.crewName = data.crewName[i];
                // Line breaks in the saved log text are turned into '$' and split, so each saved
                // line becomes one log entry.
                string[] crewLog = data.crewLog[i].Replace("/n", "$").Replace("/n/r", "$").Replace("/r", "$").Replace(System.Environment.NewLine, "$").Split('$');
                for (int l = 0; l < crewLog.Length; l++)
                {
                    tempMeep.crewLog.Add(crewLog[l]);
                    //dont record more than 99 logs.
                    if (l > 99) { break; }
                }

                //meep neeeds
                tempMeep.happiness = data.happiness[i];
                tempMeep.sleep = data.sleep[i];
                tempMeep.hunger = data.hunger[i];
                tempMeep.hygiene = data.hygiene[i];
                //meep role
                tempMeep.role = data.role[i];
                //skin
                tempMeep.skin = data.skin[i];
                //store the unique id so we can connect the meep to their accomplishments while off world.
                tempMeep.uniqueID = data.uniqueID[i];
                //track attributes
                tempMeep.social = data.social[i];
                tempMeep.strength = data.strength[i];
                tempMeep.workEthic = data.workEthic[i];
                tempMeep.confidence = data.confidence[i];
                //track any misc traits
                if (data.miscTrait1[i] != -1) { tempMeep.miscTraits.Add(data.miscTrait1[i]); }
                if (data.miscTrait2[i] != -1) { tempMeep.miscTraits.Add(data.miscTrait2[i]); }
                //job exp and level
                if (data.levels.Count > i)
                {
                    // Levels and experience are comma-separated in role order, for example
                    // "1,3,0"; int.TryParse leaves 0 for any entry it cannot read.
                    string[] levels = data.levels[i].Split(',');
                    string[] exps = data.exp[i].Split(',');
                    tempMeep.crewJobLevels = new List<int>();
                    tempMeep.crewJobExp = new List<int>();
                    for (int s = 0; s < levels.Length; s++)
                    {
                        tempMeep.crewJobLevels.Add(0);
                        int temp = 0;
                        int.TryParse(levels[s], out temp);
                        tempMeep.crewJobLevels[s] = temp;
                    }
                    for (int s = 0; s < exps.Length; s++)
                    {
                        tempMeep.crewJobExp.Add(0);
                        int temp = 0;
                        int.TryParse(exps[s], out temp);
                        tempMeep.crewJobExp[s] = temp;
                    }
                }
                else
                {
                    //legacy support
                    tempMeep.crewJobLevels = new List<int>();
                    tempMeep.crewJobExp = new List<int>();
                    for (int s = 0; s < meeple.roles.Length; s++)
                    {
                        tempMeep.crewJobLevels.Add(1);
                        tempMeep.crewJobExp.Add(0);
                    }
                }
				
                //meep injuries+ -> problems/injuries
                string injuryTypeList = data.injuryType[i];
                string injuryPlacementList = data.injuryPlacement[i];
                string injuryPartList = data.injuryPart[i];
                string injuryProgressList = data.injuryProgress[i];
                string injuryHealingList = data.injuryHealing[i];
                string injuryInfectedList = data.injuryInfected[i];
                //we get
                string[] injuryType = injuryTypeList.Split(',');
                string[] injuryPlacement = injuryPlacementList.Split(',');
                string[] injuryPart = injuryPartList.Split(',');
                string[] injuryProgress = injuryProgressList.Split(',');
                string[] injuryHealing = injuryHealingList.Split(',');
                string[] injuryInfected = injuryInfectedList.Split(',');
                for (int p = 0; p < injuryType.Length; p++)
                {
                    int type = -1;
                    int placement = -1;
                    int part = -1;
                    int progress = -1;
                    bool healing = false;
                    bool infected = false;
                    int.TryParse(injuryType[p], out type);
                    int.TryParse(injuryPlacement[p], out placement);
                    int.TryParse(injuryPart[p], out part);
                    int.TryParse(injuryProgress[p], out progress);
                    bool.TryParse(injuryHealing[p], out healing);
                    bool.TryParse(injuryInfected[p], out infected);
                    if (type != -1 && placement != -1 && part != -1 && progress != -1)
                    {
                        injury tempInjury = new injury(progress, type, part, placement);
                        tempInjury.healing = healing;
                        tempInjury.infected = infected;
                        tempMeep.injuries.Add(tempInjury);
                    }
                }

                /////
                string[] knownRelations = data.meepKnown[i].Split(',');
                for (int s = 0; s < knownRelations.Length; s++)
                {
                    int temp = -1;
                    int.TryParse(knownRelations[s], out temp);
                    tempMeep.meepKnown.Add(temp);
                }

                knownRelations = data.meepRelations[i].Split(',');
                for (int s = 0; s < knownRelations.Length; s++)
                {
                    int temp = -1;
                    int.TryParse(knownRelations[s], out temp);
                    tempMeep.meepRelations.Add(temp);
                }

                // Crew rows are attached by their saved ship index, which relies on the ships
                // above having been loaded in saved order.
                ships[shipid].crew.Add(tempMeep);
            }
        }
        else
        {
            Debug.Log(" - No shipdata file found -");
        }
    }

    /// <summary>
    /// Rebuilds the buffer from the fleet and writes it as shipData.json. Per-ship fields go into
    /// lists indexed by ship, cargo into triples, and crew into flat rows tagged with their ship
    /// index, with multi-value fields joined by commas. The file is written only if the save folder
    /// already exists.
    /// </summary>
    static public void saveShipData()
    {
        data = new shipData();
        for (int i = 0; i < ships.Count; i++)
        {
            //save the ships
            Debug.Log("Saving a new ship - " + i.ToString() + " - dock=" + cord.msg(ships[i].dock));
            data.shipType.Add(ships[i].type);
            data.shipName.Add(ships[i].shipName);
            data.offside.Add(ships[i].offside);
            // The dock is stored as a Vector3Int (x, y, z) and rebuilt as a cord on load.
            data.dock.Add(new Vector3Int(ships[i].dock.x, ships[i].dock.y, ships[i].dock.z));
            data.transportCargo.Add(ships[i].transportCargo);
            data.transportCrew.Add(ships[i].transportCrew);
            data.fuel.Add(ships[i].fuel);
            data.travelState.Add(ships[i].travelState);
            data.homeSystem.Add(ships[i].homeSystem);
            data.homeLocation.Add(ships[i].homeLocation);
            data.homeBody.Add(ships[i].homeBody);
            data.destinationSystem.Add(ships[i].destinationSystem);
            data.destinationLocation.Add(ships[i].destinationLocation);
            data.destinationBody.Add(ships[i].destinationBody);
            data.progress.Add(ships[i].progress);
            data.distance.Add(ships[i].distance);
            data.objective.Add(ships[i].objective);
            data.primary.Add(ships[i].primary);
            data.secondary.Add(ships[i].secondary);
            //save the blueprints
            data.blueprints.Add(ships[i].blueprint);

            // Every cargo slot is saved, zeros included, so the triple list holds ships times
            // inventory-length entries.
            for (int r = 0; r < ships[i].resources.Length; r++)
            {
                data.resources.Add(new Vector3Int(i, r, ships[i].resources[r]));
            }
            for (int c = 0; c < ships[i].crew.Count; c++)
            {
                data.crewShipIndex.Add(i);
                data.crewName.Add(ships[i].crew[c].crewName);
                //log
                StringBuilder log = new StringBuilder();
                for (int j = 0; j < ships[i].crew[c].crewLog.Count; j++)
                {
                    // Each log entry is followed by a newline, which loadShipData splits on.
                    log.Append(ships[i].crew[c].crewLog[j]).AppendLine();
                }
                data.crewLog.Add(log.ToString());
                //meep neeeds
                data.happiness.Add(ships[i].crew[c].happiness);
                data.sleep.Add(ships[i].crew[c].sleep);
                data.hunger.Add(ships[i].crew[c].hunger);
                data.hygiene.Add(ships[i].crew[c].hygiene);
                //meep role
                data.role.Add(ships[i].crew[c].role);
                //skin
                data.skin.Add(ships[i].crew[c].skin);
                //store the unique id
                data.uniqueID.Add(ships[i].crew[c].uniqueID);
                //track attributes
                data.social.Add(ships[i].crew[c].social);
                data.strength.Add(ships[i].crew[c].strength);
                data.confidence.Add(ships[i].crew[c].confidence);
                data.workEthic.Add(ships[i].crew[c].workEthic);
                //track job exp and level
                string jobLevels = string.Empty;
                string jobExps = string.Empty;
                // Levels and experience are written in the same loop, so both strings list roles
                // in the same order.
                for (int j = 0; j < ships[i].crew[c].crewJobLevels.Count; j++)
                {
                    if (j != 0)
                    {
                        jobLevels += ",";
                        jobExps += ",";
                    }
                    jobLevels += ships[i].crew[c].crewJobLevels[j].ToString();
                    jobExps += ships[i].crew[c].crewJobExp[j].ToString();
                }
                data.levels.Add(jobLevels);
                data.exp.Add(jobExps);
                //track any misc traits
                if (ships[i].crew[c].miscTraits.Count > 0)
                {
                    data.miscTrait1.Add(ships[i].crew[c].miscTraits[0]);
                }
                else
                {
                    data.miscTrait1.Add(-1);
                }
                if (ships[i].crew[c].miscTraits.Count > 1)
                {
                    data.miscTrait2.Add(ships[i].crew[c].miscTraits[1]);
                }
                else
                {
                    data.miscTrait2.Add(-1);
                }
                //meep health
                string injuryTypeList = string.Empty;
                string injuryPlacementList = string.Empty;
                string injuryPartList = string.Empty;
                string injuryProgressList = string.Empty;
                string injuryHealingList = string.Empty;
                string injuryInfectedList = string.Empty;
                for (int p = 0; p < ships[i].crew[c].injuries.Count; p++)
                {
                    // An empty type list means this is the first injury, so no separator is added
                    // before it.
                    if (injuryTypeList != string.Empty)
                    {
                        injuryTypeList += ",";
                        injuryPlacementList += ",";
                        injuryPartList += ",";
                        injuryProgressList += ",";
                        injuryHealingList += ",";
                        injuryInfectedList += ",";
                    }
                    injuryTypeList += ships[i].crew[c].injuries[p].type.ToString();
                    injuryPlacementList += ships[i].crew[c].injuries[p].placement.ToString();
                    injuryPartList += ships[i].crew[c].injuries[p].part.ToString();
                    injuryProgressList += ships[i].crew[c].injuries[p].progress.ToString();
                    injuryHealingList += ships[i].crew[c].injuries[p].healing.ToString();
                    injuryInfectedList += ships[i].crew[c].injuries[p].infected.ToString();
                }
                data.injuryType.Add(injuryTypeList);
                data.injuryPlacement.Add(injuryPlacementList);
                data.injuryPart.Add(injuryPartList);
                data.injuryProgress.Add(injuryProgressList);
                data.injuryHealing.Add(injuryHealingList);
                data.injuryInfected.Add(injuryInfectedList);

                string individuals = string.Empty;
                for (int m = 0; m < ships[i].crew[c].meepKnown.Count; m++)
                {
                    if (m > 0)
                    {
                        individuals += ",";
                    }
                    individuals += ships[i].crew[c].meepKnown[m].ToString();
                }
                string relations = string.Empty;
                for (int m = 0; m < ships[i].crew[c].meepRelations.Count; m++)
                {
                    if (m > 0)
                    {
                        relations += ",";
                    }
                    relations += ships[i].crew[c].meepRelations[m].ToString();
                }
                data.meepKnown.Add(individuals);
                data.meepRelations.Add(relations);
            }
        }

        string saveDir = System.IO.Path.Combine(saveAndLoad.mainDirectory, "[SAVE]" + saveAndLoad.currentSaveDirectory);
        string path = System.IO.Path.Combine(saveDir, "shipData.json");
        // If the save folder does not exist, nothing is written and the fleet is not saved.
        if (System.IO.Directory.Exists(System.IO.Path.Combine(saveAndLoad.mainDirectory, "[SAVE]" + saveAndLoad.currentSaveDirectory)))
        {
            System.IO.File.WriteAllText(path, JsonUtility.ToJson(data));
        }
    }
}
