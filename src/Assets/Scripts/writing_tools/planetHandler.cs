/*
 * Builds and keeps the star system as the static list systemLocations, each orbit holding
 * systemBody entries, and shows it on the star map. Generation fills the list from
 * UnityEngine.Random; a campaign system is seeded by its name. saveSystem flattens every body into
 * parallel systemData lists written as JSON, and loadSystem rebuilds the list from them or, with
 * no file, regenerates from the name. generateSystemFromLocations then spawns one bodyPrefab
 * object per body and refreshes the map markers. The map panel works from the viewed system,
 * location and body fields.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

//the star system: its generation, its save file, and the star map (bodies, markers, body info).
public class planetHandler : MonoBehaviour {
    public static planetHandler self;

    public static List<systemLocation> systemLocations = new List<systemLocation>();
    /// <summary>
    /// The body shown on the map. GetBody only answers while currentViewedSystem equals the loaded
    /// system, dataController.data.system.
    /// </summary>
    public static int currentViewedSystem, currentViewedLocation = 3, currentViewedBody;
    public static bool InNebula;
    public static float timeCounter; //the orbit clock every oscillator reads
    /// <summary>
    /// The star's name and the prefix of every locator name; generateNewSystem replaces it.
    /// </summary>
    static string systemName = "Vacarro";
    static string jumpName; //the name a jump chose for the system it goes to, kept when that system is made

    public systemLocation activeLocation; //where the current station is

    public GameObject mapMenu;
    public GameObject loadScreen;
    public Transform systemParent; //the star sits here, the bodies circle it
    public GameObject bodyPrefab; //planetTest, SpriteRenderer, oscillator
    public GameObject highlighter;
    public Text highlightText;
    public GameObject infoPanel;
    public Text bodyNameText;
    public GameObject infoLinePrefab; //planetInfoLine
    public Transform infoLineList;
    public GameObject sendShipButton;
    public GameObject visitButton;
    /// <summary>
    /// Info rows are pooled: shownLines counts the rows filled for the body on show, and any
    /// further rows stay made but hidden.
    /// </summary>
    List<planetInfoLine> infoLines = new List<planetInfoLine>();
    int shownLines;

    //bodyType: 0 star, 1 planet, 2 moon (circles bodies[0] of its location), 3 asteroid, 4 derelict
    static readonly string[] typeNames = { "Star", "Planet", "Moon", "Asteroid", "Derelict" };
    /// <summary>
    /// The distance range for each location index 0 to 7. generateNewSystem adds 1 to the upper
    /// bound because Random.Range excludes the top of an int range.
    /// </summary>
    static readonly int[,] orbitRange = { { 0, 0 }, { 150, 220 }, { 300, 440 }, { 500, 550 }, { 700, 800 }, { 2500, 3000 }, { 4400, 5000 }, { 9000, 11000 } };
    static readonly string[] numerals = { "", "I", "II", "III", "IV", "V", "VI", "VII", "VIII", "IX", "X" };
    static readonly List<int> moonSizes = new List<int> { 4, 6, 8, 10, 12, 15, 18, 22 };
    static readonly string[] syllables = { "va", "ca", "ro", "run", "go", "ra", "e", "ri", "mos", "syn", "ne", "fo", "tal", "ke", "lu", "ti", "ar", "on", "ze", "qua", "bel", "dor", "is", "ul", "pha", "xe", "vin", "tor", "sa", "mi" };
    const int systemTypes = 4; //0 plain, 1 nebula, 2 asteroid rich, 3 wreckage
    const int mineralTypes = 7; //the raw resources a body can hold, as mapResources
    const int textures = 4;

    void Awake() {
        self = this;
    }

    /// <summary>
    /// In the title scene only the backdrop body is built. In the game scene the map, the system
    /// objects and the panels start hidden until toggleMapMenu.
    /// </summary>
    void Start() {
        if (SceneManager.GetActiveScene().name == "title") {
            generateTitleScreenBody();
            return;
        }
        mapMenu.SetActive(false);
        systemParent.gameObject.SetActive(false);
        infoPanel.SetActive(false);
        highlighter.SetActive(false);
    }

    void Update() {
        // The orbit clock runs at a fifth of real time; resetStationStartTimer sets it back to 0.
        timeCounter += Time.deltaTime * 0.2f;
    }

    #region generation
    public static void generateNewSystem(int type, int numberOfLocations) {
        generateNewSystem(type, numberOfLocations, 0);
    }

    /// <summary>
    /// Replaces every location. A location l below 8 draws its distance from orbitRange[l]; a
    /// further one gets 9000 to 10999 times (l - 6), so l = 8 gives 18000 to 21998. Only type 1
    /// sets InNebula.
    /// </summary>
    static void generateNewSystem(int type, int numberOfLocations, int minMoons) {
        systemLocations.Clear();
        InNebula = type == 1;
        // A name set by JumpToSystem is used once. Clearing it makes the next generation without a
        // jump draw a fresh name.
        systemName = jumpName ?? newName();
        jumpName = null;
        for (int l = 0; l < numberOfLocations; l++) {
            systemLocation loc = new systemLocation();
            loc.location = l;
            loc.distanceFromStar = l < 8 ? Random.Range(orbitRange[l, 0], orbitRange[l, 1] + 1) : Random.Range(9000, 11000) * (l - 6);
            loc.bodies = newLocationBodies(type, l, loc.distanceFromStar, minMoons);
            systemLocations.Add(loc);
        }
    }

    //type -1 picks one; transplantAllowed carries the station's own body (location 3, body 0) into the new system
    public static void generateNewRandomSystem(int type, bool transplantAllowed) {
        // A transplant needs at least four locations and a body at location 3. The old body is
        // kept by reference, takes the new location 3 distance, and replaces the new main body
        // there; the new moons or rocks stay.
        bool transplant = transplantAllowed && systemLocations.Count > 3 && systemLocations[3].bodies.Count > 0;
        systemBody home = transplant ? systemLocations[3].bodies[0] : null;
        // Any negative type draws one of the four system types. Eight locations are always made.
        generateNewSystem(type < 0 ? Random.Range(0, systemTypes) : type, 8);
        if (transplant) {
            home.distance = systemLocations[3].distanceFromStar;
            systemLocations[3].bodies[0] = home;
        }
    }

    //a named system is always the same: generated from a seed made of its name
    public static void loadCampaignSystem(string name) {
        // The global Random state is saved and then restored at the end. Seeding for this system
        // therefore leaves the random sequence seen by the rest of the game unchanged.
        Random.State state = Random.state;
        int seed = 0;
        foreach (char c in name) {
            // seed = seed * 31 + character code, wrapping on overflow in C#'s default unchecked
            // context. For example, "ab" gives 0 * 31 + 97 = 97, then 97 * 31 + 98 = 3105.
            seed = seed * 31 + c;
        }
        Random.InitState(seed);
        // minMoons 2 gives every location but the star at least two moons or field rocks.
        generateNewSystem(Random.Range(0, systemTypes), 8, 2);
        systemName = name;
        systemLocations[0].bodies[0].bodyName = name;
        // Picks one of locations 4 to 7. One of its bodies gets debris 0 to 4.
        systemLocation wreck = systemLocations[Random.Range(4, 8)]; //always a wreck to scout
        wreck.bodies[Random.Range(0, wreck.bodies.Count)].debris = Random.Range(0, 5);
        systemLocations[3].bodies[0].meteors = false; //the campaign's home, Sayven: its threats are the story's (Campaign's flags)
        Random.state = state;
    }

    /// <summary>
    /// Location 0 holds only the star. Location 3, and location 4 in type 2 systems, is a field: an
    /// asteroid main body and 1 to 3 more rocks. Locations 5 and 6 otherwise hold a gas giant with
    /// 1 to 4 moons. Any other location holds a rocky or volcanic planet, icy past 6, with 0 to 2
    /// moons.
    /// </summary>
    static List<systemBody> newLocationBodies(int type, int l, int distance, int minMoons) {
        List<systemBody> bodies = new List<systemBody>();
        if (l == 0) {
            systemBody star = newBody(0, 0, 0, Random.Range(120, 200), Random.Range(0, 3));
            star.bodyName = systemName;
            bodies.Add(star);
            return bodies;
        }
        bool field = l == 3 || (l == 4 && type == 2);
        bool gas = !field && (l == 5 || l == 6);
        //surface: 0 rocky, 1 icy, 2 gas, 3 volcanic
        systemBody main = newBody(field ? 3 : 1, l, distance, field ? Random.Range(10, 25) : gas ? Random.Range(60, 100) : Random.Range(15, 45), field ? 0 : gas ? 2 : l > 6 ? 1 : Random.Range(0, 2) * 3);
        main.gasGiant = gas;
        // A gas giant gets rings 40% of the time. Only a main body that is not a gas giant gets a
        // mineral list here.
        if (gas && Random.value < 0.4f) { //rings
            main.thickness = Random.Range(0.5f, 2f);
            main.density = Random.Range(20, 80);
        } else if (!gas) {
            main.minerals = newMinerals();
        }
        // Outside a tutorial, type 2 systems always give main bodies meteor showers; otherwise the
        // chance is 30%.
        main.meteors = !tutorial.doingTutorial && (type == 2 || Random.value < 0.3f); //a tutorial sends its own meteors (tutorial.cs startMeteorShower)
        bodies.Add(main);
        int count = Mathf.Max(minMoons, field ? Random.Range(1, 4) : gas ? Random.Range(1, 5) : Random.Range(0, 3));
        // orbit is the least width for the next moon, so moons nest outward. A first moon of width
        // 8.2 sets the next minimum to 9.7, and newMoon then gives that moon a width of 10.2 to
        // 12.7.
        float orbit = 7.0001f;
        for (int i = 0; i < count; i++) {
            if (field) {
                systemBody rock = newBody(3, l, distance, Random.Range(5, 15), 0);
                rock.minerals = newMinerals();
                bodies.Add(rock);
            } else {
                bodies.Add(newMoon(moonSizes, main, orbit));
                orbit = bodies[bodies.Count - 1].width + 1.5f;
            }
        }
        // A debris hit sets debris to 0 to 4, at 40% per body in type 3 systems and 12% otherwise.
        // Location 3's main body is never rolled.
        for (int b = l == 3 ? 1 : 0; b < bodies.Count; b++) {
            if (Random.value < (type == 3 ? 0.4f : 0.12f)) {
                bodies[b].debris = Random.Range(0, 5);
            }
        }
        return bodies;
    }

    /// <summary>
    /// A moon takes its parent's location and distance and a size from options. Only moons of a gas
    /// giant can be icy. Height is 0.25 to 0.45 of width, and speed = 6 * width^-1.5, so width 9
    /// gives 6 / 27 ≈ 0.222.
    /// </summary>
    public static systemBody newMoon(List<int> options, systemBody parent, float minOrbit) {
        systemBody moon = newBody(2, parent.location, parent.distance, options[Random.Range(0, options.Count)], parent.gasGiant ? Random.Range(0, 2) : 0);
        moon.width = minOrbit + Random.Range(0.5f, 3f);
        moon.height = moon.width * Random.Range(0.25f, 0.45f);
        moon.tilt = Random.Range(-1f, 1f);
        moon.speed = 6f * Mathf.Pow(moon.width, -1.5f);
        moon.minerals = newMinerals();
        return moon;
    }

    /// <summary>
    /// Every body gets the same random look: texture 0 to 3, spin 1 to 20, a texture angle of 0 to
    /// 360, a start phase of 0 to 6.4 and a fresh name.
    /// </summary>
    static systemBody newBody(int bodyType, int location, int distance, int size, int surface) {
        systemBody body = new systemBody(bodyType);
        body.location = location;
        body.distance = distance;
        body.size = size;
        body.surfaceType = surface;
        body.texID = Random.Range(0, textures);
        body.rotationSpeed = Random.Range(1f, 20f);
        body.textureZrotation = Random.Range(0f, 360f);
        body.startOffset = Random.Range(0f, 6.4f);
        body.bodyName = newName();
        return body;
    }

    //x: resource, y: richness
    static List<Vector2Int> newMinerals() {
        // Resource 0 is always present, with richness 2 to 6. Then 1 to 3 draws of resources 1 to
        // 6 add richness 1 to 5 each, skipping a repeated resource, so a list holds 2 to 4
        // entries.
        List<Vector2Int> minerals = new List<Vector2Int> { new Vector2Int(0, Random.Range(2, 7)) };
        for (int i = Random.Range(1, 4); i > 0; i--) {
            int resource = Random.Range(1, mineralTypes);
            if (!minerals.Exists(m => m.x == resource)) {
                minerals.Add(new Vector2Int(resource, Random.Range(1, 6)));
            }
        }
        return minerals;
    }

    static string newName() {
        string name = string.Empty;
        // Two or three syllables are joined and the first letter is capitalised; "ro" then "mos"
        // gives "Romos".
        for (int i = Random.Range(2, 4); i > 0; i--) {
            name += syllables[Random.Range(0, syllables.Length)];
        }
        return char.ToUpper(name[0]) + name.Substring(1);
    }

    //the derelict the campaign finds: a new location past the last one
    public static void generateCampaignDerelict() {
        // The new location sits 3000 to 4999 beyond the last one and holds only the derelict, with
        // debris 7. The map is then respawned so the derelict shows.
        systemLocation loc = new systemLocation();
        loc.location = systemLocations.Count;
        loc.distanceFromStar = systemLocations[systemLocations.Count - 1].distanceFromStar + Random.Range(3000, 5000);
        systemBody derelict = newBody(4, loc.location, loc.distanceFromStar, Random.Range(10, 20), 0);
        derelict.debris = 7;
        loc.bodies.Add(derelict);
        systemLocations.Add(loc);
        self.generateSystemFromLocations();
    }

    //the system's name and the orbit's numeral
    public static string getLocatorName(int location) {
        // Location 4 gives systemName + " IV"; from location 11 up, the number itself is used.
        return location == 0 ? systemName : systemName + " " + (location < numerals.Length ? numerals[location] : location.ToString());
    }

    //a map position on a location's orbit, at a random point of it
    public static Vector3 getPosWithScatter(int location) {
        // This is the same ellipse spawnBody gives a location's orbit, plus up to 2 units of
        // scatter. Distance 400 gives radius 80, so the point lies within 80 sideways and 28 up or
        // down of systemParent before scatter.
        float radius = Mathf.Sqrt(systemLocations[location].distanceFromStar) * 4f;
        float angle = Random.Range(0f, 6.4f);
        Vector2 scatter = Random.insideUnitCircle * 2f;
        return self.systemParent.position + new Vector3(Mathf.Cos(angle) * radius + scatter.x, Mathf.Sin(angle) * radius * 0.35f + scatter.y, 0);
    }
    #endregion

    #region travel
    //the jump names the system it goes to and puts the station at location 3; playerBuilder.generateNewGame then makes that system
    public void JumpToSystem() {
        // In a campaign, three flag values give the next system a fixed name. Any other jump draws
        // a name and stores it in jumpName so generateNewSystem keeps it.
        if (Campaign.doingCampaign && Campaign.Flag == 13) {
            systemName = "Rungora";
        } else if (Campaign.doingCampaign && Campaign.Flag == 115) {
            systemName = "Erimos";
        } else if (Campaign.doingCampaign && Campaign.Flag == 212) {
            systemName = "Synnefo";
        } else {
            systemName = jumpName = newName();
        }
        activeLocation = systemLocations[3];
        // The station's place is written to both data and maindata as location 3, body 0.
        dataController.data.systemLocation = 3;
        dataController.data.systemBody = 0;
        dataController.maindata.location = 3;
        dataController.maindata.body = 0;
    }

    //a new station starts its clocks: the orbits restart and the start time is returned
    public float resetStationStartTimer() {
        timeCounter = 0f;
        return Time.time;
    }

    //map button: the selected ship flies to the viewed body
    public void sendShip(int objective) {
        // Objective 2 also needs the selected ship to have a stable blueprint. The fuel cost is
        // checked and then taken off before the ship is given its destination.
        if (objective == 2 && !shipHandler.self.CheckShipBlueprintStable(shipHandler.self.currentShip)) {
            builderUI.self.showCursorInfo("NO STABLE BLUEPRINT", Color.red);
            return;
        }
        Vector3Int destination = new Vector3Int(currentViewedSystem, currentViewedLocation, currentViewedBody);
        int fuelCost = shipHandler.GetfuelCost(shipHandler.self.currentShip, destination); //there and back
        if (shipHandler.ships[shipHandler.self.currentShip].fuel < fuelCost) {
            builderUI.self.showCursorInfo("NOT ENOUGH FUEL (" + fuelCost + ")", Color.red);
            return;
        }
        shipHandler.ships[shipHandler.self.currentShip].fuel -= fuelCost;
        shipHandler.ships[shipHandler.self.currentShip].setDestination(destination, objective);
        if (objective == 3) {
            tutorial.triggerNode(639, 640);
        }
    }

    //map button: go to the player's station on the viewed body
    public void visitStation() {
        // The load screen is shown before dataController switches station.
        loadScreen.SetActive(true);
        dataController.changeCurrentStation(new Vector3Int(currentViewedSystem, currentViewedLocation, currentViewedBody));
    }
    #endregion

    #region save
    public static void saveSystem() {
        // Bodies are flattened in location order, then body order, into parallel lists with one
        // entry per body. Each mineral becomes (body index, resource, richness), its index being
        // data.location.Count before that body is added. For example, location 1's main body has
        // index 1, after the star.
        systemData data = new systemData();
        data.numberOfLocations = systemLocations.Count;
        data.nebula = InNebula;
        data.systemName = systemName;
        for (int l = 0; l < systemLocations.Count; l++) {
            for (int b = 0; b < systemLocations[l].bodies.Count; b++) {
                systemBody body = systemLocations[l].bodies[b];
                for (int m = 0; m < body.minerals.Count; m++) {
                    data.minerals.Add(new Vector3Int(data.location.Count, body.minerals[m].x, body.minerals[m].y));
                }
                data.location.Add(l);
                data.bodyName.Add(body.bodyName);
                data.bodies.Add(new Vector3Int(body.bodyType, body.size, body.gasGiant ? 1 : 0));
                data.meteors.Add(body.meteors);
                data.debris.Add(body.debris);
                data.distance.Add(body.distance);
                data.surface.Add(body.surfaceType);
                data.occupant.Add(body.occupant);
                data.scouted.Add(body.scouted);
                data.occupantName.Add(body.occupantName);
                data.texture.Add(new Vector2(body.texID, body.textureZrotation));
                data.movement.Add(new Vector3(body.width, body.height, body.tilt));
                data.speed.Add(new Vector2(body.speed, body.startOffset));
                data.rotation.Add(new Vector3(0, 0, body.rotationSpeed));
                data.thickness.Add(body.thickness);
                data.density.Add(body.density);
            }
        }
        // The file is named from dataController.data.systemName, not from the static systemName;
        // loadSystem reads Galaxy/<name>.json in the same save directory.
        File.WriteAllText(Path.Combine(saveAndLoad.thisSaveDirectory(), "Galaxy", dataController.data.systemName + ".json"), JsonUtility.ToJson(data));
    }

    public static void loadSystem(string name) {
        string path = Path.Combine(saveAndLoad.thisSaveDirectory(), "Galaxy", name + ".json");
        if (!File.Exists(path)) { //no file holds it: the name makes it
            loadCampaignSystem(name);
            return;
        }
        systemData data = JsonUtility.FromJson<systemData>(File.ReadAllText(path));
        // Makes numberOfLocations empty locations, then adds each saved body to its location in
        // saved order, so body indices match the ones saved.
        systemLocations.Clear();
        InNebula = data.nebula;
        systemName = data.systemName;
        for (int l = 0; l < data.numberOfLocations; l++) {
            systemLocations.Add(new systemLocation { location = l });
        }
        List<systemBody> all = new List<systemBody>();
        for (int i = 0; i < data.location.Count; i++) {
            systemBody body = new systemBody(data.bodies[i].x);
            body.location = data.location[i];
            body.bodyName = data.bodyName[i];
            body.size = data.bodies[i].y;
            body.gasGiant = data.bodies[i].z == 1;
            body.meteors = data.meteors[i];
            body.debris = data.debris[i];
            body.distance = data.distance[i];
            body.surfaceType = data.surface[i];
            body.occupant = data.occupant[i];
            body.scouted = data.scouted[i];
            body.occupantName = data.occupantName[i];
            body.texID = (int)data.texture[i].x;
            body.textureZrotation = data.texture[i].y;
            body.width = data.movement[i].x;
            body.height = data.movement[i].y;
            body.tilt = data.movement[i].z;
            body.speed = data.speed[i].x;
            body.startOffset = data.speed[i].y;
            body.rotationSpeed = data.rotation[i].z;
            body.thickness = data.thickness[i];
            body.density = data.density[i];
            systemLocations[body.location].bodies.Add(body);
            // The last body read sets its location's distance; generateSystemFromLocations gives
            // every body its location's distance.
            systemLocations[body.location].distanceFromStar = body.distance;
            all.Add(body);
        }
        for (int m = 0; m < data.minerals.Count; m++) {
            // A mineral's x is the flat body index written by saveSystem, which is why all keeps
            // the bodies in saved order.
            all[data.minerals[m].x].minerals.Add(new Vector2Int(data.minerals[m].y, data.minerals[m].z));
        }
    }
    #endregion

    #region map
    public systemBody GetBody(int body, int location) {
        return GetBody(body, location, currentViewedSystem);
    }

    public systemBody GetBody(int body, int location, int system) {
        bool invalid;
        return GetBody(body, location, system, out invalid);
    }

    //invalid: no such body in the loaded system
    public systemBody GetBody(int body, int location, int system, out bool invalid) {
        // A body is returned only when system is the loaded one and both indices fall inside the
        // lists; otherwise the result is null.
        invalid = system != dataController.data.system || location < 0 || location >= systemLocations.Count || body < 0 || body >= systemLocations[location].bodies.Count;
        return invalid ? null : systemLocations[location].bodies[body];
    }

    public void generateSystemFromLocations() {
        // Every old object under systemParent is destroyed first. Bodies are spawned in index
        // order, so a moon's parent, bodies[0] of its location, already has a worldObject.
        clearBodies();
        for (int l = 0; l < systemLocations.Count; l++) {
            for (int b = 0; b < systemLocations[l].bodies.Count; b++) {
                systemBody body = systemLocations[l].bodies[b];
                body.distance = systemLocations[l].distanceFromStar; //a body shares its location's orbit
                spawnBody(body, body.bodyType == 2 ? systemLocations[l].bodies[0].worldObject.transform : systemParent, l, b);
            }
        }
        // activeLocation keeps its old value when the saved location index lies past the list.
        if (dataController.data.systemLocation < systemLocations.Count) {
            activeLocation = systemLocations[dataController.data.systemLocation];
        }
        if (playerBuilder.self.loading) { //a load builds the system before it loads the factions the markers read (startLoadSequence)
            StartCoroutine(updateMapMarkersAfterLoad());
        } else {
            UpdateMapMarkers();
        }
    }

    IEnumerator updateMapMarkersAfterLoad() {
        // Waits one frame at a time until loading ends.
        while (playerBuilder.self.loading) {
            yield return null;
        }
        UpdateMapMarkers();
    }

    //the title screen's backdrop: one planet and its moons
    public void generateTitleScreenBody() {
        // Draws one location's bodies for a location picked from kinds, with system type 0 and
        // distance 0. The planet stays still and its moons orbit it as children. Location and id
        // -1 go into planetTest.
        clearBodies();
        systemParent.gameObject.SetActive(true);
        int[] kinds = { 1, 2, 5, 6, 7 };
        List<systemBody> bodies = newLocationBodies(0, kinds[Random.Range(0, kinds.Length)], 0, 0);
        GameObject main = spawnBody(bodies[0], systemParent, -1, -1);
        main.GetComponent<oscillator>().Oscillate = false;
        for (int b = 1; b < bodies.Count; b++) {
            spawnBody(bodies[b], main.transform, -1, -1);
        }
    }

    void clearBodies() {
        MapMarker.ClearMarkers();
        for (int i = systemParent.childCount - 1; i >= 0; i--) {
            Destroy(systemParent.GetChild(i).gameObject);
        }
    }

    GameObject spawnBody(systemBody body, Transform parent, int location, int id) {
        GameObject obj = Instantiate(bodyPrefab, parent);
        obj.name = body.bodyName;
        // scale = 0.5 + 0.03 * size, so size 100 gives 3.5. A moon divides by its parent's local
        // scale, so its size beside systemParent still follows its own size.
        float scale = 0.5f + body.size * 0.03f;
        obj.transform.localScale = Vector3.one * (parent == systemParent ? scale : scale / parent.localScale.x);
        obj.transform.rotation = Quaternion.Euler(0, 0, body.textureZrotation);
        planetTest pt = obj.GetComponent<planetTest>();
        pt.location = location;
        pt.bodyID = id;
        pt.speed = body.rotationSpeed;
        oscillator osc = obj.GetComponent<oscillator>();
        // The star is the only body that does not move.
        osc.Oscillate = body.bodyType != 0;
        osc.beginningOffset = body.startOffset;
        if (body.bodyType == 2) { //moons keep their own orbit round their planet
            osc.width = body.width;
            osc.height = body.height;
            osc.tilt = body.tilt;
            osc.speed = body.speed;
        } else { //the rest ride their location's orbit round the star
            // width = sqrt(distance) * 4, height is 0.35 of it, and speed = 8 * width^-1.5 with
            // width at least 1. For distance 400 that gives width 80, height 28 and speed 8 /
            // 715.5 ≈ 0.0112.
            osc.width = Mathf.Sqrt(body.distance) * 4f;
            osc.height = osc.width * 0.35f;
            osc.tilt = 0;
            osc.speed = 8f * Mathf.Pow(Mathf.Max(osc.width, 1f), -1.5f);
        }
        body.worldObject = obj;
        return obj;
    }

    public void UpdateMapMarkers() {
        // Every body is passed to MapMarker.Check with 0 as the third argument before all markers
        // are updated.
        for (int l = 0; l < systemLocations.Count; l++) {
            for (int b = 0; b < systemLocations[l].bodies.Count; b++) {
                MapMarker.Check(b, l, 0);
            }
        }
        MapMarker.UpdateAllMarkers();
    }

    public void toggleMapMenu() {
        mapMenu.SetActive(!mapMenu.activeSelf);
        // The system objects show and hide with the map. Opening the map refreshes markers and the
        // info panel for the last viewed body; closing it hides the highlight.
        systemParent.gameObject.SetActive(mapMenu.activeSelf);
        if (mapMenu.activeSelf) {
            UpdateMapMarkers();
            showBodyInfo(currentViewedLocation, currentViewedBody);
        } else {
            hideHighlight();
        }
    }

    public void showBodyInfo(int location, int body) {
        bool invalid;
        systemBody sb = GetBody(body, location, currentViewedSystem, out invalid);
        // An invalid body changes nothing, so the viewed location and body keep their last valid
        // values.
        if (invalid) {
            return;
        }
        currentViewedLocation = location;
        currentViewedBody = body;
        infoPanel.SetActive(true);
        bodyNameText.text = sb.bodyName;
        for (int i = 0; i < infoLines.Count; i++) {
            infoLines[i].gameObject.SetActive(false);
        }
        shownLines = 0;
        addInfoLine("Type", sb.gasGiant ? "Gas Giant" : typeNames[sb.bodyType]);
        addInfoLine("Distance", sb.distance.ToString());
        addInfoLine("Size", sb.size.ToString());
        // Occupant 1 names a station found by its file name, and occupant 3 or more names an entry
        // of FactionHandler.Factions at index occupant - 3.
        if (sb.occupant == 1) {
            addInfoLine("Station", dataController.getStationByFileName(sb.occupantName).stationName);
        } else if (sb.occupant >= 3) {
            addInfoLine(FactionHandler.Factions[sb.occupant - 3].FactionName, sb.occupantName);
            if (sb.occupant - 3 == 3) {
                tutorial.triggerNode(638, 639);
            }
        }
        if (sb.debris >= 0) {
            addInfoLine("Debris", "Wreckage detected");
        }
        if (sb.meteors) {
            addInfoLine("Meteors", "Showers");
        }
        // Mineral richness shows only on a scouted body or one holding a station; otherwise the
        // minerals are only flagged as not scouted.
        if (sb.scouted || sb.occupant == 1) {
            for (int i = 0; i < sb.minerals.Count; i++) {
                addInfoLine(inventory.resNames[sb.minerals[i].x], "Richness " + sb.minerals[i].y);
            }
        } else if (sb.minerals.Count > 0) {
            addInfoLine("Minerals", "Not scouted");
        }
        // Sending needs a selected ship. Visiting shows only for a station body other than the one
        // held in maindata.
        sendShipButton.SetActive(shipHandler.self.currentShip >= 0);
        visitButton.SetActive(sb.occupant == 1 && (location != dataController.maindata.location || body != dataController.maindata.body));
    }

    void addInfoLine(string title, string value) {
        // A new row is made only when every pooled row is already filled.
        if (shownLines == infoLines.Count) {
            infoLines.Add(Instantiate(infoLinePrefab, infoLineList).GetComponent<planetInfoLine>());
        }
        infoLines[shownLines].gameObject.SetActive(true);
        infoLines[shownLines].title.text = title;
        infoLines[shownLines].value.text = value;
        shownLines++;
    }

    public void highlight(Transform target, int location, int body) {
        bool invalid;
        // Does nothing for an invalid body; otherwise the highlighter moves onto target and shows
        // the body's name.
        systemBody sb = GetBody(body, location, currentViewedSystem, out invalid);
        if (invalid) {
            return;
        }
        highlighter.SetActive(true);
        highlighter.transform.position = target.position;
        highlightText.text = sb.bodyName;
    }

    public void hideHighlight() {
        highlighter.SetActive(false);
    }
    #endregion
}
