/*
 * Switches a set of title menus by hiding all of them and showing one, prepares a fresh game, and
 * hosts or joins matches through the Unity Networking matchmaker. startGame resets dataController,
 * builds either a campaign system or a generated one, places the first station at system 0,
 * location 3, body 0, and then loads a scene or hands off to hostMatch for a hosted game.
 * hostMatch and attemptJoinMatch return their results through OnMatchCreateAttempt and
 * OnMatchJoinAttempt, which start the host or a client and change the scene to singleplayer.
 * currentVersion formats the static version fields, which startGame also stores in maindata.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.Networking.Match;
using UnityEngine.Networking.Types;

public class titleUI : NetworkBehaviour {



    /// <summary>
    /// version, major and minor are formatted by currentVersion and copied into maindata by
    /// startGame.
    /// </summary>
    public static int version = 1;
    public GameObject changeLog;

    public static int major = 0;
    public static int minor;

    public Image screen;

    public GameObject mainMenu; //top level, umbrella other menus hang off of
    public GameObject singeplayerMenu;
    public GameObject multiplayerMenu;
    public GameObject newGameMenu;
    public GameObject gameTypesMenu;
    public GameObject serverListMenu;
    public GameObject IPMenu;
    public GameObject hostingMenu;
    public GameObject NewServerMenu;
    public GameObject loadScreen;

    public Button[] stationChoices;
    public Button[] difficultyChoices;
    public Button[] resourceChoices;

    public GameObject stationMarker;
    public GameObject difficultyMarker;
    public GameObject resourceMarker;

    // match settings members
    public string matchName = "";
    public string matchPassword = "";

    public static titleUI self;

    AudioSource aud;

    //colour the camera fades to after a hyperjump's white flash
    public static Color fadeOutColour = Color.clear;
    /// <summary>
    /// started is set in Start, and bricking is cleared by resetBricking.
    /// </summary>
    public bool started, bricking;

    //Begin Methods
    public static string currentVersion()
    {
        // This builds "version.major" and adds minor only when it is above zero: 1 to 9 after ".",
        // and 10 or more after ".0". With version 1, major 0 and minor 5 the result is "1.0.5";
        // with minor 0 it is "1.0".
        string a = version + ".";
        a = a + major;
        if (minor > 0)
        {
            if (minor < 10)
            {
                a = a + "." + minor;
            }else
            {
                a = a + ".0" + minor;
            }
        }

        return a;
    }

    void Awake()
    {
        self = this;
        // Time.timeScale is global, so resetting it here makes the title run at normal speed
        // whatever a previous scene left.
        Time.timeScale = 1;
        // A dedicated AudioSource for menu sounds; its volume is the sound volume times the master
        // volume, and it is added to AudioHandler.SoundSources.
        aud = gameObject.AddComponent<AudioSource>();

        aud.volume = options.soundVolume * options.masterVolume;
        AudioHandler.SoundSources.Add(aud);

        Resolution[] r = Screen.resolutions;

    }

    public void toggleChangeLog()
    {
        changeLog.SetActive(!changeLog.activeSelf);    
    }

    // Use this for initialization
    void Start () {
        started = true;
        AudioHandler.self.newSoundtrack((AudioClip)Resources.Load("Audio/tracks/TRAILER"), true);
    }


    //Audio
    public void playSound (AudioClip sf)
    {
        aud.PlayOneShot(sf);
    }


    //Menu Methods
    public void closeMisc(GameObject menu)
    {
        menu.SetActive(false);
    }

    public void openMisc(GameObject menu)
    {
        menu.SetActive(true);
    }

    public void toggleMisc(GameObject menu)
    {
        menu.SetActive(!menu.activeSelf);
    }

    /// <summary>
    /// This deactivates all nine menus; each show method calls it first, so only the chosen menu
    /// remains visible. loadScreen is not affected.
    /// </summary>
    private void hideMenus()
    {
        mainMenu.SetActive(false);
        singeplayerMenu.SetActive(false);
        multiplayerMenu.SetActive(false);
        newGameMenu.SetActive(false);
        gameTypesMenu.SetActive(false);
        IPMenu.SetActive(false);
        serverListMenu.SetActive(false);
        hostingMenu.SetActive(false);
        NewServerMenu.SetActive(false);
    }

    public void changeMatchName(InputField txt)
    {
        matchName = txt.text;
    }

    public void changeMatchPass(InputField txt)
    {
        matchPassword = txt.text;
    }


    public void showNewGameMenu()
    {
        hideMenus();
        newGameMenu.SetActive(true);
    }

    public void showGameTypesMenu()
    {
        hideMenus();
        gameTypesMenu.SetActive(true);
    }

    public void showMainMenu()
    {
        hideMenus();
        mainMenu.SetActive(true);
    }

    public void showSingleplayerMenu()
    {
        hideMenus();
        singeplayerMenu.SetActive(true);
    }

    public void showMultiplayerMenu()
    {
        hideMenus();
        multiplayerMenu.SetActive(true);
    }

    public void showHostMenu()
    {
        hideMenus();
        hostingMenu.SetActive(true);
    }

    public void showNewHostMenu()
    {
        hideMenus();
        NewServerMenu.SetActive(true);
    }

    public void hostLoadGame()
    {
        saveAndLoad.multiplayer = true;
    }

    /// <summary>
    /// The flag is set before startGame, which clears it and calls hostMatch instead of loading a
    /// scene. The difficulty comes from playerBuilder.difficulty.
    /// </summary>
    public void hostNewGame()
    {
        saveAndLoad.multiplayer = true;
        startGame(playerBuilder.difficulty);
    }


    public void attemptJoinMatch(NetworkID networkId)
    {
        // This joins with an empty password; the result arrives in OnMatchJoinAttempt.
        NetworkManager.singleton.matchMaker.JoinMatch(networkId, "", "", "", 0, 0, OnMatchJoinAttempt);
    }

    public void hostMatch()
    {
        // This creates an advertised match with a size of 4, named matchName and guarded by
        // matchPassword; OnMatchCreateAttempt receives the result.
        NetworkManager.singleton.matchMaker.CreateMatch(matchName, 4, true, matchPassword, "", "", 0, 0, OnMatchCreateAttempt);
    }

    private void OnMatchCreateAttempt(bool success, string extendedInfo, MatchInfo matchInfo)
    {
        if (success)
        {
            Debug.Log("match successfully created");
            MatchInfo hostInfo = matchInfo;

            // On success the server listens on port 9000 with the match info, the host starts, and
            // ServerChangeScene moves the host to singleplayer.
            NetworkServer.Listen(hostInfo, 9000);
            NetworkManager.singleton.StartHost(hostInfo);

            NetworkManager.singleton.ServerChangeScene("singleplayer");

        }
        else
        {
            Debug.Log("OH NO!!! - match failed to create");
        }
    }

    private void OnMatchJoinAttempt(bool success, string extendedInfo, MatchInfo matchInfo)
    {
        if (success)
        {
            Debug.Log("match successfully joined");
            player.waitingToLoad = true;
            Debug.Log("waiting to load");
            MatchInfo hostInfo = matchInfo;

            NetworkManager.singleton.StartClient(hostInfo); //a joiner is the host's client, not a second host



            NetworkManager.singleton.ServerChangeScene("singleplayer");

        }
        else
        {
            Debug.Log("OH NO!!! - match failed to create");
        }
    }

    public void showIP()
    {
        hideMenus();
        IPMenu.SetActive(true);
    }

    public void showOptionsMenu()
    {
        options.self.toggleMenu();
    }

    public void linkTo(string lk)
    {
        Application.OpenURL(lk);
    }


    public void startGame(int diff)
    {
        // The loading screen is shown first, then all current game data is reset before the new
        // system is built. The occupant lines below index systemLocations[3].bodies[0], which must
        // exist once the system has been built.
        loadScreen.SetActive(true);
        
        dataController.resetCurrentGameData();
        saveAndLoad.currentSaveDirectory = string.Empty; //a new game has no save folder yet (not the last loaded or saved one's)
        dataController.previousStations.Clear(); //nor the last game's other stations

        dataController.data = new gameData();

        // Choosing Between Campaign or Not
        string tempName = "First Station";

        dataController.data = new gameData();
        // The campaign choice is copied into the new data, and both campaignFlag and Campaign.Flag
        // restart at 0.
        dataController.data.campaign = Campaign.doingCampaign;
        dataController.data.campaignFlag = 0;

        if (Campaign.doingCampaign)
        {
            Campaign.Flag = 0;
            planetHandler.loadCampaignSystem("Vacarro");
        }
        else
        {
            planetHandler.generateNewSystem(0, 8);
        }

        // The first station always goes to system 0, location 3, body 0, with the file name "0".
        // The same indices are written to data, maindata and planetHandler's current view so that
        // all three agree.
        dataController.data.stationName = tempName;
        dataController.data.stationFileName = "0";
        dataController.data.systemName = "Vacarro";
        dataController.data.systemLocation = 3;
        dataController.data.systemBody = 0;
        dataController.data.system = 0;
        dataController.maindata.location = 3;
        dataController.maindata.body = 0;
        dataController.maindata.system = 0;
        planetHandler.currentViewedLocation = 3;
        planetHandler.currentViewedBody = 0;
        planetHandler.currentViewedSystem = 0;
        dataController.maindata.currentStation = dataController.data.stationFileName;
        dataController.maindata.currentStationName = dataController.data.stationName;

        dataController.maindata.version = version;
        dataController.maindata.major = major;
        dataController.maindata.minor = minor;

        // The starting body records the station's file name "0", which matches stationFileName
        // above.
        planetHandler.systemLocations[3].bodies[0].occupant = 1;
        planetHandler.systemLocations[3].bodies[0].occupantName = "0";

        if (Campaign.doingCampaign)
        {
            planetHandler.systemLocations[3].bodies[0].bodyName = "Sayven";
        }

        playerBuilder.startingBlueprint = true;

        // The difficulty is stored in data, maindata and playerBuilder, so each later reader sees
        // the same value.
        dataController.data.difficulty = diff;
        dataController.maindata.difficulty = diff;

        playerBuilder.difficulty = diff;

        FactionHandler.GenerateMainFactions();

        if (saveAndLoad.multiplayer) //hosted (hostNewGame): the match's host loads the scene
        {
            // The flag is cleared before hostMatch so that a later single-player startGame does
            // not host again; the scene change then comes from OnMatchCreateAttempt.
            saveAndLoad.multiplayer = false;
            hostMatch();
            return;
        }

        // In the editor, singleplayer always loads, so a campaign skips the Intro scene there.
        if (Application.isEditor)
        {
            SceneManager.LoadScene("singleplayer");
            return;
        }
        
        if (Campaign.doingCampaign)
        {
            // All sounds are stopped before the campaign's Intro scene loads.
            AudioHandler.self.ExitAllSounds();
            SceneManager.LoadScene("Intro");
        }
        else
        {
            SceneManager.LoadScene("singleplayer");
        }




    }

    public void resetBricking()
    {
        bricking = false;
    }

    public void quit()
    {
        Application.Quit();
    }

    IEnumerator fadeoutScreen()
    {
        // After 0.3 s, this lowers the screen image's alpha by 0.02 fifty times at 0.025 s
        // intervals, 1.0 in total over about 1.25 s, so an opaque screen ends fully transparent.
        // It uses scaled time, so it stalls while Time.timeScale is 0.
        yield return new WaitForSeconds(.3f);
        Color temp = screen.color;
        for(int i = 0; i < 50; i++)
        {
            yield return new WaitForSeconds(.025f);
            temp.a -= .02f;
            screen.color = temp;
        }
    }



























}
