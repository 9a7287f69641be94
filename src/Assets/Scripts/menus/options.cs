/*
 * Holds every user setting as static fields that other code reads, and runs the options menu that
 * edits them. Awake loads stored values and builds the resolution dropdown from the display's
 * modes plus a table of pixel-perfect sizes. It then syncs each on/off marker and slider to the
 * statics, applies vsync and resolution, and spawns one keybind row per name; Start then fills in
 * the rows' key texts. A binding's id is its list index, shared by keyBindNames, setKeytexts and
 * changeKey. A custom resolution is applied at once and reverted after five real seconds unless
 * confirmResolution keeps it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class options : MonoBehaviour {
    [SerializeField] private GameObject clickBlocker;
    /// <summary>
    /// Marker objects are shown while their matching setting is on and hidden while it is off.
    /// </summary>
    public GameObject buildguidesMarker;

    public GameObject autoZoomMarker;

    public GameObject vsyncMarker;
    public GameObject mousescrollmarker;
    /// <summary>
    /// Copied into QualitySettings.vSyncCount in Awake; toggleVsync keeps it at 0 or 1.
    /// </summary>
    public static int vsync = 0;

    public static bool mousescroll = true;
    //default Control values
    public static KeyCode moveLeft = KeyCode.A;
    public static KeyCode moveRight = KeyCode.D;
    public static KeyCode moveUp = KeyCode.W;
    public static KeyCode moveDown = KeyCode.S;
    public static KeyCode secondarymoveLeft = KeyCode.LeftArrow;
    public static KeyCode secondarymoveRight = KeyCode.RightArrow;
    public static KeyCode secondarymoveUp = KeyCode.UpArrow;
    public static KeyCode secondarymoveDown = KeyCode.DownArrow;
    public static KeyCode zoom = KeyCode.Z;
    public static KeyCode downLayer = KeyCode.Period;
    public static KeyCode upLayer = KeyCode.Comma;
    public static KeyCode secondarydownLayer = KeyCode.E;
    public static KeyCode secondaryupLayer = KeyCode.Q;
    public static KeyCode homeKey = KeyCode.H;
    public static KeyCode pause = KeyCode.Space;
    public static KeyCode speedup = KeyCode.Equals;
    public static KeyCode slowdown = KeyCode.Minus;
    public static KeyCode buildkey = KeyCode.B;
    public static KeyCode researchkey = KeyCode.F;
    public static KeyCode refinerykey = KeyCode.I;
    public static KeyCode utilityKey = KeyCode.U;
    public static KeyCode toggleExterior = KeyCode.J;
    public static KeyCode hierarchykey = KeyCode.P;
    public static KeyCode mapkey = KeyCode.L;
    public static KeyCode salvagekey = KeyCode.V;
    public static KeyCode salvageWallkey = KeyCode.K;
    public static KeyCode cancelkey = KeyCode.X;
    public static KeyCode rotateKey = KeyCode.R;
    public static KeyCode toggleTradeAirlock = KeyCode.T;
    public static KeyCode meepKey = KeyCode.M;
    public static KeyCode blueprintKey = KeyCode.Y;
    public static KeyCode shipmenuKey = KeyCode.O;
    /// <summary>
    /// Changed by the audio sliders, each change followed by AudioHandler.UpdateVolume so the new
    /// level takes effect.
    /// </summary>
    public static float masterVolume = 0.5f;         //between 0 and 1
    public static float soundVolume = 0.5f;         //between 0 and 1
    public static float musicVolume = 0.5f;         //between 0 and 1
    public static bool inSettings = false;

    /// <summary>
    /// setSliderText shows camera sensitivity as value times 100 percent and zoom as value times 10
    /// percent, so the defaults 0.4 and 5 read 40% and 50%.
    /// </summary>
    public static float cameraSensitivity = 0.4f;     //between 0.1 and 1
    public static float zoomSensitivity = 5f;       //between 0.1 and 10
    public static bool autozoom = true;
    public static bool buildGuides = true;
    /// <summary>
    /// (0, 0) means no resolution has been chosen yet; setSupportedResolutions or setResolution
    /// fill it in on first run.
    /// </summary>
    public static Vector2Int resolution = new Vector2Int(0, 0);
    public static bool fullscreen = true;
    public static bool autosaving = true;
    /// <summary>
    /// Read from autosaveInput by editAutosaveInterval and written back into that field by Awake.
    /// </summary>
    public static int autosaveInterval = 5;
    public static bool showTips = true;

    /// <summary>
    /// Handle to the running resolutionTimeout countdown, kept so confirmResolution can stop it.
    /// </summary>
    public IEnumerator resolutionTimer;
    public GameObject timerMenu;
    public Text timer;
    public InputField customHeight;
    public InputField customWidth;
    public InputField autosaveInput;
    public GameObject autosaveMarker;

    /// <summary>
    /// One row per keyBindNames entry, created in populateKeybindsList; a row's position equals its
    /// id.
    /// </summary>
    List<keyBindLine> keyBindLines = new List<keyBindLine>();
    [SerializeField] private Transform keybindsList;
    [SerializeField] private GameObject keybindsListItemPrefab;
    /// <summary>
    /// Position in this list is the binding id used by rebindKey, setKeytexts and changeKey, so
    /// inserting or reordering names needs matching case changes in both switches.
    /// </summary>
    List<string> keyBindNames = new List<string>
    {
        "CAMERA LEFT",
        "CAMERA RIGHT",
        "CAMERA UP",
        "CAMERA DOWN",
        "ALT CAMERA LEFT",
        "ALT CAMERA RIGHT",
        "ALT CAMERA UP",
        "ALT CAMERA DOWN",
        "INCREMENT ZOOM",
        "MOVE Z-LAYER DOWN",
        "MOVE Z-LAYER UP",
        "ALT MOVE Z-LAYER DOWN",
        "ALT MOVE Z-LAYER UP",
        "RE-CENTER CAMERA",
        "PAUSE / PLAY",
        "SPEED UP TIME",
        "SLOW DOWN TIME",
        "TOGGLE BUILD MENU",
        "TOGGLE SALVAGING",
        "TOGGLE ORDER CANCELLING",
        "TOGGLE ROTATION",
        "TOGGLE TRADE DOCKING",
        "TOGGLE INVENTORY MENU",
        "TOGGLE RESEARCH MENU",
        "TOGGLE MAP MENU",
        "TOGGLE MEEPLE MENU",
        "TOGGLE OFFICER MENU",
        "TOGGLE BLUEPRINT MENU",
        "TOGGLE SHIP MENU"
    };
    /// <summary>
    /// Binding id being rebound; set by rebindKey and read by changeKey.
    /// </summary>
    private int changingKeyID;
    /// <summary>
    /// While true, Update polls the keyboard every frame for the new binding.
    /// </summary>
    private bool detectingKeyPress;
    public GameObject waitingForKeyPress;


    public GameObject visualMenu;
    public GameObject audioMenu;
    public GameObject generalMenu;
    public GameObject keybindingMenu;

    public Slider cameraSlider;
    public Slider zoomSlider;
    public Slider masterSlider;
    public Slider soundSlider;
    public Slider musicSlider;

    public GameObject menu;

    /// <summary>
    /// Points to the last instance that ran Awake.
    /// </summary>
    public static options self;
    [HideInInspector] public GameObject backMenu;

    public Text camSensitivityText;
    public Text zoomSensitivityText;
    public Text masterText;
    public Text soundText;
    public Text musicText;
    public GameObject fullscreenMarker;
    public GameObject tipsMarker;
    public Dropdown resolutionDropdown;

    /// <summary>
    /// Every size offered in the dropdown, in the same order as its options, so a dropdown index
    /// selects directly into this list.
    /// </summary>
    List<Vector2Int> allResolutions = new List<Vector2Int>();
    /// <summary>
    /// Distinct display mode sizes; modes that repeat a width and height at another refresh rate
    /// are dropped.
    /// </summary>
    public Vector2Int[] supportedResolutions;

    /// <summary>
    /// Three groups of five sizes; setSupportedResolutions picks a group with an offset of 0, 5 or
    /// 10 and offers those of its five that fit within the widest display mode.
    /// </summary>
    Vector2Int[] PPresolutions = new Vector2Int[]
    {
        new Vector2Int(910, 512),
        new Vector2Int(1820, 1024),
        new Vector2Int(2730, 1536),
        new Vector2Int(3640, 2048),
        new Vector2Int(4551, 2560),

        new Vector2Int(819, 512),
        new Vector2Int(1638, 1024),
        new Vector2Int(2458, 1536),
        new Vector2Int(3277, 2048),
        new Vector2Int(4096, 2560),

        new Vector2Int(683, 512),
        new Vector2Int(1365, 1024),
        new Vector2Int(2048, 1536),
        new Vector2Int(2731, 2048),
        new Vector2Int(3413, 2560),
    };


    /// <summary>
    /// With no stored choice, adopts the monitor's current resolution without changing the screen;
    /// otherwise applies the stored size and fullscreen flag. resolutionTimeout also calls this to
    /// fall back after an unconfirmed custom size.
    /// </summary>
    public void setResolution() {
        if(resolution.x == 0) {
            resolution = new Vector2Int(Screen.currentResolution.width, Screen.currentResolution.height);
        }
        else {
            Screen.SetResolution(resolution.x, resolution.y, fullscreen);
        }
    }

    /// <summary>
    /// Rebuilds the dropdown with real display modes first and pixel-perfect sizes after them. On
    /// first run it also picks a default resolution, and it then selects the stored resolution in
    /// the dropdown.
    /// </summary>
    void setSupportedResolutions() {
        allResolutions.Clear();
        Resolution[] resolutions = Screen.resolutions;
        // Group offset into PPresolutions, 0 by default; whichever of the three listed modes is
        // met last in the loop decides it.
        int pick = 0;
        // Mode with the largest width seen; its height serves as the height limit even if another
        // mode is taller.
        Vector2Int maxRes = Vector2Int.zero;
        supportedResolutions = new Vector2Int[resolutions.Length];
        List<Vector2Int> allres = new List<Vector2Int>();
        for(int i = 0; i < resolutions.Length; i++) {
            // Skips sizes already seen, since Screen.resolutions can list one size once per
            // refresh rate.
            if (allres.Contains(new Vector2Int(resolutions[i].width, resolutions[i].height)) == false) {
                supportedResolutions[i] = new Vector2Int(resolutions[i].width, resolutions[i].height);
                if (supportedResolutions[i].x > maxRes.x) maxRes = supportedResolutions[i];
                if (resolutions[i].width == 1280 && resolutions[i].height == 720) {
                    pick = 0;
                }
                else if (resolutions[i].width == 1280 && resolutions[i].height == 800) {
                    pick = 5;
                }
                else if (resolutions[i].width == 800 && resolutions[i].height == 600) {
                    pick = 10;
                }
                allres.Add(new Vector2Int(resolutions[i].width, resolutions[i].height));
            }
        }
        // The deduplicated list replaces the array allocated above, which had one slot per raw
        // mode.
        supportedResolutions = allres.ToArray();
        resolutionDropdown.options.Clear();
        for (int i = 0; i < supportedResolutions.Length; i++) {
            resolutionDropdown.options.Add(new Dropdown.OptionData(supportedResolutions[i].x.ToString() + " x " +
                supportedResolutions[i].y.ToString()));
            allResolutions.Add(supportedResolutions[i]);
        }
        // Adds the fitting sizes of the chosen group in order and stops at the first that does not
        // fit. Example: widest mode 1920x1080 with pick 0 adds 910x512 and 1820x1024, fails at i =
        // 2 on 2730x1536, and on first run resolution becomes 1820x1024.
        for(int i = 0; i < 5; i++) {
            if (PPresolutions[i + pick].x <= maxRes.x && PPresolutions[i + pick].y <= maxRes.y) {
                resolutionDropdown.options.Add(new Dropdown.OptionData(PPresolutions[i + pick].x.ToString() + " x " +
                PPresolutions[i + pick].y.ToString() + " (Pixel Perfect)"));
                allResolutions.Add(PPresolutions[i + pick]);
            }
            else {
                // If all five fit, the loop ends without choosing a default, and resolution stays
                // at 0 for setResolution to replace with the current screen size.
                if (resolution.x == 0) {
                    if(i > 0) {
                        resolution = PPresolutions[i + pick - 1];
                    }
                    else {
                        // When even the smallest size in the group does not fit, the first-run
                        // default is the last distinct display mode.
                        resolution = supportedResolutions[supportedResolutions.Length - 1];
                    }
                }
                break;
            }
        }


        // Selects the first entry whose width matches; heights are not compared, so of two sizes
        // sharing a width the earlier one is chosen.
        if(resolution.x > 0) {
            for(int i = 0; i < allResolutions.Count; i++) {
                if(allResolutions[i].x == resolution.x) {
                    resolutionDropdown.value = i;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Spawns one row per name under keybindsList and tags it with its index; the key texts are
    /// filled in later, in Start.
    /// </summary>
    void populateKeybindsList() {
        for(int i = 0; i < keyBindNames.Count; i++) {
            GameObject newline = Instantiate(keybindsListItemPrefab, keybindsList);
            keyBindLine newlineScript = newline.GetComponent<keyBindLine>();
            keyBindLines.Add(newlineScript);
            newlineScript.id = i;
            newlineScript.title.text = keyBindNames[i];
        }
    }

    /// <summary>
    /// Order matters: stored options must load before the markers, sliders and vsync read the
    /// statics. The resolution list is built before setResolution so a first-run default can come
    /// from the pixel-perfect table.
    /// </summary>
    void Awake() {
        Application.targetFrameRate = 120;
        self = this;
        dataController.loadOptionsData();
        AudioHandler.UpdateVolume();
        setSupportedResolutions();

        fullscreenMarker.SetActive(fullscreen);

        QualitySettings.vSyncCount = vsync;
        setVsyncMarker();

        setSliderText();

        autosaveMarker.SetActive(autosaving);

        mousescrollmarker.SetActive(mousescroll);

        tipsMarker.SetActive(showTips);

        // Passing true only refreshes the marker without flipping the loaded value.
        toggleBuildGuides(true);

        autosaveInput.text = autosaveInterval.ToString();

        setResolution();
        populateKeybindsList();
    }
    /// <summary>
    /// Each slider handler copies its slider into the static, refreshes audio levels and rewrites
    /// the percent labels.
    /// </summary>
    public void editMasterSlider() {
        masterVolume = masterSlider.value;
        AudioHandler.UpdateVolume();
        setSliderText();
    }

    public void editMusicSlider() {
        musicVolume = musicSlider.value;
        AudioHandler.UpdateVolume();
        setSliderText();
    }

    public void editSoundSlider() {
        soundVolume = soundSlider.value;
        AudioHandler.UpdateVolume();
        setSliderText();
    }

    public void editZoomSlider() {
        zoomSensitivity = zoomSlider.value;
        AudioHandler.UpdateVolume();
        setSliderText();
    }

    public void editCameraSlider() {
        cameraSensitivity = cameraSlider.value;
        AudioHandler.UpdateVolume();
        setSliderText();
    }
    /// <summary>
    /// Copies all five sliders at once, for use when any one of them changes.
    /// </summary>
    public void editSlider() {
        cameraSensitivity = cameraSlider.value;
        zoomSensitivity = zoomSlider.value;
        masterVolume = masterSlider.value;
        soundVolume = soundSlider.value;
        musicVolume = musicSlider.value;
        AudioHandler.UpdateVolume();
        setSliderText();
    }

    /// <summary>
    /// Pushes the statics back into the sliders, the reverse of editSlider; used when the menu is
    /// toggled or cancelled.
    /// </summary>
    void alignSliders() {
        cameraSlider.value = cameraSensitivity;
        zoomSlider.value = zoomSensitivity;
        masterSlider.value = masterVolume;
        soundSlider.value = soundVolume;
        musicSlider.value = musicVolume;
        setSliderText();
    }

    /// <summary>
    /// Casting to int drops the fraction, so a volume of 0.555 shows as 55%.
    /// </summary>
    void setSliderText() {
        camSensitivityText.text = ((int)(cameraSensitivity * 100)).ToString() + "%";
        zoomSensitivityText.text = ((int)(zoomSensitivity * 10)).ToString() + "%";
        masterText.text = ((int)(masterVolume * 100)).ToString() + "%";
        musicText.text = ((int)(musicVolume * 100)).ToString() + "%";
        soundText.text = ((int)(soundVolume * 100)).ToString() + "%";
    }
    /// <summary>
    /// Runs after every Awake, by which point populateKeybindsList has created the rows that
    /// setKeytexts writes into.
    /// </summary>
    private void Start() {
        for(int i = 0; i < keyBindLines.Count; i++) {
            setKeytexts(i);
        }
    }

    //edit the values from the slider for control sensitivity
    public void editCameraSensitivity() {
        // Only stores the value; unlike the editCameraSlider group, no label or audio refresh
        // follows.
        cameraSensitivity = cameraSlider.value;
    }

    //edit the values from the slider for zoom sensitivity
    public void editZoomSensitivity() {
        zoomSensitivity = zoomSlider.value;
    }

    //edit the values from the slider for main volume
    public void editMasterVolume() {
        masterVolume = masterSlider.value;
    }

    //edit the values from the slider for music volume
    public void editMusicVolume() {
        musicVolume = musicSlider.value;
    }

    //edit the values from the slider for sound effects
    public void editSoundVolume() {
        soundVolume = soundSlider.value;
    }

    //edit the autosave interval
    public void editAutosaveInterval() {
        // int.Parse throws FormatException on empty or non-numeric text, and the old interval is
        // then kept.
        autosaveInterval = int.Parse(autosaveInput.text);
    }

    /// <summary>
    /// With stay false the setting flips; with true only the marker is synced to the current value.
    /// </summary>
    public void toggleBuildGuides(bool stay = false) {
        if (!stay) buildGuides = !buildGuides;
        buildguidesMarker.SetActive(buildGuides);
    }

    public void toggleAutosave() {
        autosaving = !autosaving;
        autosaveMarker.SetActive(autosaving);
    }

    public void toggleMouseScroll() {
        mousescroll = !mousescroll;
        mousescrollmarker.SetActive(mousescroll);
    }

    public void toggleTips() {
        showTips = !showTips;
        tipsMarker.SetActive(showTips);
    }

    //Set a custom resolution from the typed input
    public void setCustomResolution() {
        // Starts a fresh five-second countdown before the new size is applied; if it ends
        // unconfirmed, resolutionTimeout restores the stored resolution.
        resolutionTimer = null;
        resolutionTimer = resolutionTimeout();
        StartCoroutine(resolutionTimer);

        int newWidth = 0;
        int newHeight = 0;
        // Text that does not parse leaves the size at 0.
        int.TryParse(customWidth.text, out newWidth);
        int.TryParse(customHeight.text, out newHeight);
        Screen.SetResolution(newWidth, newHeight, fullscreen);
    }
    public void confirmResolution() {
        // Stops the pending revert, then closes the prompt through TitleMenuController when one
        // exists, or else hides timerMenu directly.
        StopCoroutine(resolutionTimer);
        if(TitleMenuController.self != null) {
            TitleMenuController.self.CloseResolutionConfirm();
        }
        else {
            timerMenu.SetActive(false);
        }
        // Records the size the screen actually has now, so later reverts and fullscreen toggles
        // use it.
        resolution = new Vector2Int(Screen.width, Screen.height);
    }

    /// <summary>
    /// Shows 5, then 4 down to 0 at one real second each, so the revert comes about five seconds
    /// after the prompt opens, even while the time scale is 0.
    /// </summary>
    IEnumerator resolutionTimeout() {
        timerMenu.SetActive(true);
        timer.text = "5";
        for (int i = 4; i > -1; i--) {
            yield return new WaitForSecondsRealtime(1.0f);
            timer.text = i.ToString();
        }

        if (TitleMenuController.self != null) {
            TitleMenuController.self.CloseResolutionConfirm();
        }
        else {
            timerMenu.SetActive(false);
        }
        // setCustomResolution never changed resolution, so this puts the previous size back.
        setResolution();
    }

    //update the text for a keybinding setting
    void setKeytexts(int id) {
        // Each case maps a binding id to its static key; an id outside 0 to 28 leaves the row
        // unchanged.
        switch (id) {
            case 0:
                this.keyBindLines[id].txt.text = moveLeft.ToString();
                break;
            case 1:
                this.keyBindLines[id].txt.text = moveRight.ToString();
                break;
            case 2:
                this.keyBindLines[id].txt.text = moveUp.ToString();
                break;
            case 3:
                this.keyBindLines[id].txt.text = moveDown.ToString();
                break;
            case 4:
                this.keyBindLines[id].txt.text = secondarymoveLeft.ToString();
                break;
            case 5:
                this.keyBindLines[id].txt.text = secondarymoveRight.ToString();
                break;
            case 6:
                this.keyBindLines[id].txt.text = secondarymoveUp.ToString();
                break;
            case 7:
                this.keyBindLines[id].txt.text = secondarymoveDown.ToString();
                break;
            case 8:
                this.keyBindLines[id].txt.text = zoom.ToString();
                break;
            case 9:
                this.keyBindLines[id].txt.text = downLayer.ToString();
                break;
            case 10:
                this.keyBindLines[id].txt.text = upLayer.ToString();
                break;
            case 11:
                this.keyBindLines[id].txt.text = secondarydownLayer.ToString();
                break;
            case 12:
                this.keyBindLines[id].txt.text = secondaryupLayer.ToString();
                break;
            case 13:
                this.keyBindLines[id].txt.text = homeKey.ToString();
                break;
            case 14:
                this.keyBindLines[id].txt.text = pause.ToString();
                break;
            case 15:
                this.keyBindLines[id].txt.text = speedup.ToString();
                break;
            case 16:
                this.keyBindLines[id].txt.text = slowdown.ToString();
                break;
            case 17:
                this.keyBindLines[id].txt.text = buildkey.ToString();
                break;
            case 18:
                this.keyBindLines[id].txt.text = salvagekey.ToString();
                break;
            case 19:
                this.keyBindLines[id].txt.text = cancelkey.ToString();
                break;
            case 20:
                this.keyBindLines[id].txt.text = rotateKey.ToString();
                break;
            case 21:
                this.keyBindLines[id].txt.text = toggleTradeAirlock.ToString();
                break;
            case 22:
                this.keyBindLines[id].txt.text = refinerykey.ToString();
                break;
            case 23:
                this.keyBindLines[id].txt.text = researchkey.ToString();
                break;
            case 24:
                this.keyBindLines[id].txt.text = mapkey.ToString();
                break;
            case 25:
                this.keyBindLines[id].txt.text = meepKey.ToString();
                break;
            case 26:
                this.keyBindLines[id].txt.text = hierarchykey.ToString();
                break;
            case 27:
                this.keyBindLines[id].txt.text = blueprintKey.ToString();
                break;
            case 28:
                this.keyBindLines[id].txt.text = shipmenuKey.ToString();
                break;
            default:
                break;
        }
    }

    //check for keypresses when detecting one
    void Update() {
        // Scans every KeyCode value, which includes mouse and joystick codes as well as keyboard
        // keys.
        if (detectingKeyPress) {
            foreach (KeyCode key in System.Enum.GetValues(typeof(KeyCode))) {
                // The loop keeps going after a match, so every key held in that frame is assigned
                // in enum order and the last one stays bound.
                if (Input.GetKey(key)) {
                    changeKey(key);
                    detectingKeyPress = false;
                    if(TitleMenuController.self != null) {
                        TitleMenuController.self.CloseKeybindConfirm();
                    }
                    else {
                        waitingForKeyPress.SetActive(false);
                    }
                }
            }
        }
    }

    //open or close a options menu section
    public void changeOptionsMenu(int num) {
        // Hides all four sections first so at most one stays visible; a number outside 0 to 3
        // leaves none shown.
        visualMenu.SetActive(false);
        audioMenu.SetActive(false);
        generalMenu.SetActive(false);
        keybindingMenu.SetActive(false);
        switch (num) {
            case 0: visualMenu.SetActive(true); break;
            case 1: audioMenu.SetActive(true); break;
            case 2: generalMenu.SetActive(true); break;
            case 3: keybindingMenu.SetActive(true); break;
            default: break;
        }
    }

    //Enable or disable VSync
    public void toggleVsync() {
        // Any nonzero count turns vsync off, and 0 turns it on at one sync per frame.
        if(QualitySettings.vSyncCount == 0) {
            QualitySettings.vSyncCount = 1;
        }
        else {
            QualitySettings.vSyncCount = 0;
        }
        // Stored so the choice is kept with the other options and reapplied in Awake.
        vsync = QualitySettings.vSyncCount;
        setVsyncMarker();
    }

    void setVsyncMarker() {
        if (QualitySettings.vSyncCount != 0) {
            vsyncMarker.SetActive(true);
        }
        else {
            vsyncMarker.SetActive(false);
        }
    }

    public void setMainResolution() {
        // The dropdown index matches allResolutions because both are filled in the same order.
        int res = resolutionDropdown.value;
        resolution = allResolutions[res];
        Screen.SetResolution(allResolutions[res].x, allResolutions[res].y, fullscreen);

    }
    public void toggleFullscreen() {
        fullscreen = !fullscreen;
        fullscreenMarker.SetActive(fullscreen);
        // Reapplies the stored size in the new window mode.
        Screen.SetResolution(resolution.x, resolution.y, fullscreen);
    }

    public void toggleAutoZooom() {
        autozoom = !autozoom;
        setAutoZoomMarker();
    }

    public void setAutoZoomMarker() {
        autoZoomMarker.SetActive(autozoom);
    }

    //cancel changes
    public void cancelOptions() {
        // Only resyncs the sliders to the statics; it does not reload stored values.
        toggleMenu();
    }

    //save changes
    public void confirmOptions() {
        dataController.saveOptionsData();
        toggleMenu();
    }

    //save changes without closing the options menu (for the pause menu)
    public void confirmOptionsInGame() {
        dataController.saveOptionsData();
        // Saves, then flips the menu's visibility rather than always closing it.
        menu.SetActive(!menu.activeSelf);
    }

    //close the menu from the in game pause menu
    public void toggleMenuFromGame() {
        // Shows or hides the menu and resyncs the sliders either way.
        menu.SetActive(!menu.activeSelf);
        alignSliders();
    }

    public void toggleMenu() {
        alignSliders();
    }

    //open the listening prompt for rebinding a keybind
    public void rebindKey(int num) {
        // Update picks up the next key pressed and calls changeKey with this id.
        changingKeyID = num;
        detectingKeyPress = true;
        waitingForKeyPress.SetActive(true);
    }

    //assign the detected keypress and set the keybinding text
    void changeKey(KeyCode key) {
        switch (changingKeyID) {
            case 0:
                moveLeft = key;
                break;
            case 1:
                moveRight = key;
                break;
            case 2:
                moveUp = key;
                break;
            case 3:
                moveDown = key;
                break;
            case 4:
                secondarymoveLeft = key;
                break;
            case 5:
                secondarymoveRight = key;
                break;
            case 6:
                secondarymoveUp = key;
                break;
            case 7:
                secondarymoveDown = key;
                break;
            case 8:
                zoom = key;
                break;
            case 9:
                downLayer = key;
                break;
            case 10:
                upLayer = key;
                break;
            case 11:
                secondarydownLayer = key;
                break;
            case 12:
                secondaryupLayer = key;
                break;
            case 13:
                homeKey = key;
                break;
            case 14:
                pause = key;
                break;
            case 15:
                speedup = key;
                break;
            case 16:
                slowdown = key;
                break;
            case 17:
                buildkey = key;
                break;
            case 18:
                salvagekey = key;
                break;
            case 19:
                cancelkey = key;
                break;
            case 20:
                rotateKey = key;
                break;
            case 21:
                toggleTradeAirlock = key;
                break;
            case 22:
                refinerykey = key;
                break;
            case 23:
                researchkey = key;
                break;
            case 24:
                mapkey = key;
                break;
            case 25:
                meepKey = key;
                break;
            case 26:
                hierarchykey = key;
                break;
            case 27:
                blueprintKey = key;
                break;
            case 28:
                shipmenuKey = key;
                break;
            default:
                break;
        }
        // Writes the new key name straight into the row for this id.
        keyBindLines[changingKeyID].txt.text = key.ToString();
    }

    //reset all keybindings to default
    public void resetDefaultBindings() {
        moveLeft = KeyCode.A;
        moveRight = KeyCode.D;
        moveUp = KeyCode.W;
        moveDown = KeyCode.S;
        secondarymoveLeft = KeyCode.LeftArrow;
        secondarymoveRight = KeyCode.RightArrow;
        secondarymoveUp = KeyCode.UpArrow;
        secondarymoveDown = KeyCode.DownArrow;
        zoom = KeyCode.Z;
        downLayer = KeyCode.Period;
        upLayer = KeyCode.Comma;
        secondarydownLayer = KeyCode.E;
        secondaryupLayer = KeyCode.Q;
        homeKey = KeyCode.H;
        pause = KeyCode.Space;
        speedup = KeyCode.Equals;
        slowdown = KeyCode.Minus;
        buildkey = KeyCode.B;
        researchkey = KeyCode.F;
        hierarchykey = KeyCode.P;
        refinerykey = KeyCode.I;
        mapkey = KeyCode.L;
        salvagekey = KeyCode.V;
        cancelkey = KeyCode.X;
        rotateKey = KeyCode.R;
        toggleTradeAirlock = KeyCode.T;
        meepKey = KeyCode.M;
        blueprintKey = KeyCode.Y;
        shipmenuKey = KeyCode.O;

        // Refreshes every row's text from the reset values.
        for(int i = 0; i < keyBindLines.Count; i++) {
            setKeytexts(i);
        }
    }
}
