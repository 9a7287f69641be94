/*
 * Manages the save folders under the persistent data path and the menus that list, preview, save,
 * load and delete them. On Awake it first moves older loose save and blueprint files into folders,
 * then fixes mainDirectory as the root. Each save is a folder named "[SAVE]" plus the slot name,
 * holding gameData.json (a saveGameStats summary), "[STATION]id.json" files, an optional
 * screenshot.png and Galaxy and Others subfolders. Slot rows call back through the static self and
 * record selectedSlot; confirm buttons act on that name and rebuild the list with clearInfo,
 * clearSlots and a create method.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.IO;
using System.Threading.Tasks;
using Prototype.NetworkLobby;

public class saveAndLoad : MonoBehaviour
{
    public GameObject savingIcon;

    public LobbyManager lobbyManager;

    public GameObject loadMenu;
    public Text selectedLoadSlotName;
    public Image screenshotLoadImage;
    public Text loadDatetime;

    public GameObject saveMenu;
    public Text selectedSaveSlotName;
    public Image screenshotSaveImage;
    public Text saveField;
    public Text saveDatetime;
    public GameObject overwriteMenu;

    public GameObject inGameLoadConfirm;
    public GameObject deleteLoadMenu;
    public GameObject deleteSaveMenu;
    public GameObject nullNameSave;
    public Text nullNameSaveText;

    public Scrollbar loadScroll;
    public Scrollbar saveScroll;

    public Transform loadSlotOrigin;
    public RectTransform loadSlotlist;
    public Transform saveSlotOrigin;
    public RectTransform saveSlotlist;

    public GameObject loadSlotPrefab;
    public GameObject saveSlotPrefab;

    public GameObject backMenu;

    /// <summary>
    /// Set in Awake; slot rows and other scripts reach this instance through it, so calls go to the
    /// most recently awakened instance.
    /// </summary>
    public static saveAndLoad self;

    /// <summary>
    /// Slot name that the next save, load or delete acts on. It is set by clicking a row, by
    /// editSaveName from the text field, or by the delete buttons, and stays null until one of
    /// these runs.
    /// </summary>
    private string selectedSlot;

    /// <summary>
    /// Slot name of the game being played, without the "[SAVE]" prefix. Loading and saving set it,
    /// and thisSaveDirectory and duplicateCurrentDirectory build their paths from it.
    /// </summary>
    public static string currentSaveDirectory = string.Empty;

    /// <summary>
    /// Full folder paths from the last createLoadSlots or createSaveSlots call. selectSlot,
    /// selectSaveSlot and saveFileNameTaken search this list, so it must be refreshed before they
    /// run. reformatSaveFiles also fills it with legacy file paths during Awake.
    /// </summary>
    private string[] savefiles;
    private string[] screenshotFiles;

    public GameObject loadScreen;

    List<GameObject> loadSlots = new List<GameObject>();
    List<GameObject> saveSlots = new List<GameObject>();

    /// <summary>
    /// When this is set before loadGameButton, the load ends by hosting a match instead of opening
    /// the single-player scene. The flag is cleared as it is used.
    /// </summary>
    public static bool multiplayer;

    public static string mainDirectory;

    void Awake()
    {
        self = this;

        // The migrations run first. reformatSaveFiles sets mainDirectory and creates that folder
        // itself, and the assignment below repeats the same value.
        reformatSaveFiles();
        reformatBlueprintFiles();

        mainDirectory = Path.Combine(Application.persistentDataPath, "SaveFiles");
    }

    public void startAutosaveClock()
    {
        StartCoroutine(autosaveClock());
    }

    IEnumerator autosaveClock()
    {
        // Counts whole minutes of real time: with an interval of 5, five 60-second waits must end
        // outside menus. A minute that ends while gameUI.menuOpen is true is undone by i--, so it
        // does not count.
        for (int i = 0;i < options.autosaveInterval; i++)
        {
            // This is a realtime wait, so slowing or stopping Time.timeScale does not pause the
            // clock.
            yield return new WaitForSecondsRealtime(60);

            if (gameUI.menuOpen)
            {
                i--;
            }
        }

        if (options.autosaving)
        {
            Debug.Log("Autosaving");

            writeAutosave();
        }
        // Starts a fresh coroutine for the next cycle. Autosaving therefore repeats until this
        // behaviour's coroutines stop; when options.autosaving is off, only the write is skipped.
        StartCoroutine(autosaveClock());
    }

    public static string thisSaveDirectory()
    {
        // Example: currentSaveDirectory "Alpha" gives mainDirectory/[SAVE]Alpha.
        return Path.Combine(mainDirectory, "[SAVE]" + currentSaveDirectory);
    }

    public void toggleLoadMenu()
    {
        // Does not change the load menu's visibility. It only resets the preview and rebuilds the
        // list, unlike the in-game variant below.
        clearInfo();
        clearSlots();
        createLoadSlots();
    }

    //in-game
    public void toggleLoadMenuInGame()
    {
        loadMenu.SetActive(!loadMenu.activeSelf);

        clearInfo();
        clearSlots();
        createLoadSlots();
    }

    //in-game
    public void toggleSaveMenu(GameObject backToMenu)
    {
        backMenu = backToMenu;

        // The save menu and the menu it came from swap visibility, so opening one hides the other.
        // backMenu is kept so that writeSave can close the menu the same way.
        saveMenu.SetActive(!saveMenu.activeSelf);
        backMenu.SetActive(!saveMenu.activeSelf);

        // The list is rebuilt only when the menu opens. Closing it leaves the old rows in place
        // until the next clearSlots.
        if (saveMenu.activeSelf == true)
        {
            clearInfo();
            clearSlots();
            createSaveSlots();
        }
    }

    public void clearSlots()
    {
        // Destroy takes effect at the end of the frame. The lists are emptied afterwards so that
        // the create methods start again from index zero.
        for(int i = 0; i < saveSlots.Count; i++)
        {
            Destroy(saveSlots[i]);
        }
        for (int i = 0; i < loadSlots.Count; i ++)
        {
            Destroy(loadSlots[i]);
        }

        saveSlots.Clear();
        loadSlots.Clear();
    }

    public void selectSlot(string slotname)
    {
        selectedSlot = slotname;
        selectedLoadSlotName.text = selectedSlot;

        // Finds the folder whose name, with "[SAVE]" removed, equals the slot name, using the
        // paths cached by the last list rebuild. If nothing matches, only the name label changes
        // and the date and image stay as they were.
        for (int i = 0; i < savefiles.Length; i ++)
        {
            if (Directory.Exists(savefiles[i]))
            {
                string fileName = Path.GetFileName(savefiles[i]).Replace("[SAVE]", string.Empty);
                if (fileName == slotname)
                {
                    //Stats text
                    string statsPath = Path.Combine(savefiles[i], "gameData.json");
                    if (File.Exists(statsPath))
                    {
                        string statsJson = File.ReadAllText(statsPath);

                        saveGameStats gameData = JsonUtility.FromJson<saveGameStats>(statsJson);

                        System.Text.StringBuilder datetimeText = new System.Text.StringBuilder();
                        // Shows the saved date and, on the next line, the difficulty label. For
                        // example, difficulty 2 reads "Difficulty:  Challenging".
                        datetimeText.Append(gameData.date).AppendLine().Append("Difficulty:  ").Append(getDifficultyString(gameData.difficulty));
                        loadDatetime.text = datetimeText.ToString();
                    }

                    //Image
                    string screenshotPath = Path.Combine(savefiles[i], "screenshot.png");
                    if (File.Exists(screenshotPath))
                    {
                        byte[] byteArray = File.ReadAllBytes(screenshotPath);
                        // LoadImage resizes the texture to the PNG's own size, so the size taken
                        // from the image rectangle is only a starting value.
                        Texture2D texture = new Texture2D((int)screenshotLoadImage.rectTransform.rect.width, (int)screenshotLoadImage.rectTransform.rect.height);
                        texture.LoadImage(byteArray);

                        Rect rec = new Rect(0, 0, texture.width, texture.height);
                        // The sprite spans the whole texture with a centred pivot. A white tint
                        // shows it unaltered, while a missing screenshot turns the image black.
                        Sprite spr = Sprite.Create(texture, rec, new Vector2(0.5f, 0.5f));
                        screenshotLoadImage.sprite = spr;
                        screenshotLoadImage.color = Color.white;
                    }
                    else
                    {
                        screenshotLoadImage.color = Color.black;
                    }
                    // Stops at the first matching folder.
                    break;
                }
            }
        }
    }
    //in-game
    public void selectSaveSlot(string slotname)
    {
        // Uses the same lookup as selectSlot, but fills the save menu's name, date and image.
        selectedSlot = slotname;
        selectedSaveSlotName.text = selectedSlot;

        for (int i = 0; i < savefiles.Length; i ++)
        {
            if (Directory.Exists(savefiles[i]))
            {
                string fileName = Path.GetFileName(savefiles[i]).Replace("[SAVE]", string.Empty);
                if (fileName == slotname)
                {
                    //Stats text
                    string statsPath = Path.Combine(savefiles[i], "gameData.json");
                    if (File.Exists(statsPath))
                    {
                        string statsJson = File.ReadAllText(statsPath);

                        saveGameStats gameData = JsonUtility.FromJson<saveGameStats>(statsJson);

                        System.Text.StringBuilder datetimeText = new System.Text.StringBuilder();
                        datetimeText.Append(gameData.date).AppendLine().Append("Difficulty:  ").Append(getDifficultyString(gameData.difficulty));
                        saveDatetime.text = datetimeText.ToString();
                    }

                    //Image
                    string screenshotPath = Path.Combine(savefiles[i], "screenshot.png");
                    if (File.Exists(screenshotPath))
                    {
                        byte[] byteArray = File.ReadAllBytes(screenshotPath);
                        Texture2D texture = new Texture2D((int)screenshotLoadImage.rectTransform.rect.width, (int)screenshotLoadImage.rectTransform.rect.height);
                        texture.LoadImage(byteArray);

                        Rect rec = new Rect(0, 0, texture.width, texture.height);
                        Sprite spr = Sprite.Create(texture, rec, new Vector2(0.5f, 0.5f));
                        screenshotSaveImage.sprite = spr;
                        screenshotSaveImage.color = Color.white;
                    }
                    else
                    {
                        screenshotSaveImage.color = Color.black;
                    }
                    break;
                }
            }
        }
    }

    string getDifficultyString(int num)
    {
        // Maps difficulty 0 to 4 to labels; any other value returns an empty string.
        string difficulty = string.Empty;
        switch (num)
        {
            case 0:
                difficulty = "Peaceful";
                break;
            case 1:
                difficulty = "Mild";
                break;
            case 2:
                difficulty = "Challenging";
                break;
            case 3:
                difficulty = "Difficult";
                break;
            case 4:
                difficulty = "Masochist";
                break;
        }
        return difficulty;
    }

    //Load menu
    public void deleteLoadSlot(string slotname)
    {
        // Only opens the confirmation and remembers the slot; confirmDeleteLoadSlot removes the
        // folder.
        deleteLoadMenu.SetActive(true);
        selectedSlot = slotname;
    }

    //Save menu
    public void deleteSaveSlot(string slotname)
    {
        deleteSaveMenu.SetActive(true);
        selectedSlot = slotname;
    }

    void deleteSlot(string slotname)
    {
        string thisSlot = Path.Combine(mainDirectory, "[SAVE]" + slotname);

        if (Directory.Exists(thisSlot))
        {
            // Empties and removes each immediate subfolder, then the top-level files, then the
            // folder itself. Non-recursive Directory.Delete throws on a folder that still has
            // content, so this order matters, and the layout is expected to be files plus one
            // level of subfolders. A slot that does not exist is ignored.
            string[] folders = Directory.GetDirectories(thisSlot);
            for (int i = 0; i < folders.Length; i ++)
            {
                string[] path = Directory.GetFiles(folders[i]);
                for (int j = 0; j < path.Length; j++)
                {
                    File.Delete(path[j]);
                }
                Directory.Delete(folders[i]);
            }
            string[] filePath = Directory.GetFiles(thisSlot);
            for (int j = 0; j < filePath.Length; j++)
            {
                File.Delete(filePath[j]);
            }

            Directory.Delete(thisSlot);
            Debug.Log("deleting save game slot");
        }
    }
    //button
    public void confirmDeleteLoadSlot()
    {
        // On the title screen TitleMenuController closes the dialog; in game this object hides its
        // own panel.
        if (TitleMenuController.self != null)
        {
            TitleMenuController.self.CloseLoadDeleteConfirm();
        }
        else
        {
            deleteLoadMenu.SetActive(false);
        }

        // Deletes the slot recorded by deleteLoadSlot, then rebuilds the list from disk so the
        // removed row disappears.
        deleteSlot(selectedSlot);
        clearInfo();
        clearSlots();
        createLoadSlots();
    }
    //in-game
    public void confirmDeleteSaveSlot()
    {
        deleteSaveMenu.SetActive(false);
        deleteSlot(selectedSlot);
        clearInfo();
        clearSlots();
        createSaveSlots();
    }

    public void dontDeleteSlot()
    {
        // Cancelling only hides the dialogs. selectedSlot keeps the name, so a later load or save
        // button still uses it.
        if (TitleMenuController.self != null)
        {
            TitleMenuController.self.CloseLoadDeleteConfirm();
        }
        else
        {
            deleteSaveMenu.SetActive(false);
            deleteLoadMenu.SetActive(false);
        }
    }

    //load panel
    void createLoadSlots()
    {
        // The "[" in the pattern is literal, because .NET search patterns treat only * and ? as
        // wildcards. The loop starts at the current row count, which is zero after clearSlots, so
        // callers clear first to build every row.
        savefiles = Directory.GetDirectories(mainDirectory, "[SAVE]*");

        for (int i = loadSlots.Count; i < savefiles.Length; i ++)
        {
            if (Directory.Exists(savefiles[i]))
            {
                // The row label is the folder name without "[SAVE]", so [SAVE]Alpha shows Alpha;
                // selectSlot maps it back the same way.
                string fileName = Path.GetFileName(savefiles[i]).Replace("[SAVE]", string.Empty).Replace(".json",string.Empty);

                // The row is instantiated under the list already, and SetParent repeats the same
                // parent.
                GameObject newSlot = Instantiate(loadSlotPrefab, loadSlotlist);
                loadSlots.Add(newSlot);
                newSlot.transform.SetParent(loadSlotlist);
                newSlot.GetComponent<loadSlot>().txt.text = fileName;
            }
        }
    }

    //save panel
    void createSaveSlots()
    {
        // Uses the same enumeration as createLoadSlots but builds save-menu rows, whose clicks
        // reach selectSaveSlot.
        savefiles = Directory.GetDirectories(mainDirectory, "[SAVE]*");

        for (int i = saveSlots.Count; i < savefiles.Length; i ++)
        {
            if (Directory.Exists(savefiles[i]))
            {
                string fileName = Path.GetFileName(savefiles[i]).Replace("[SAVE]", string.Empty).Replace(".json",string.Empty);

                GameObject newSlot = Instantiate(saveSlotPrefab, saveSlotlist);
                saveSlots.Add(newSlot);
                newSlot.transform.SetParent(saveSlotlist);
                newSlot.GetComponent<saveSlot>().txt.text = fileName;
            }
        }
    }

    public void editSaveName()
    {
        // The typed name replaces any clicked slot, so saveButton uses whichever was set last.
        selectedSlot = saveField.text;
    }

    bool saveFileNameTaken(string checkThisName)
    {
        // Matches against the cached folder list, ignoring letter case, so "ALPHA" matches
        // [SAVE]Alpha. An empty list returns false.
        for (int i = 0; i < savefiles.Length; i ++)
        {
            if (Path.GetFileName(savefiles[i]).Replace("[SAVE]",string.Empty).Replace(".json", string.Empty).Equals(checkThisName, System.StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
        }

        return false;
    }

    public void saveButton()
    {
        // The checks run in order: a game not yet started, then the reserved autosave name in any
        // letter case, then a non-empty name. A null or empty name reaches the last branch.
        if (playerBuilder.startingBlueprint == true)
        {
            nullNameSaveText.text = "YOU NEED TO START YOUR GAME BEFORE YOU CAN SAVE";
            nullNameSave.SetActive(true);
        }
        else if (string.Equals(selectedSlot, "autosave", System.StringComparison.OrdinalIgnoreCase))
        {
            nullNameSaveText.text = "YOU CANNOT OVERWRITE THE AUTOSAVE FILE";
            nullNameSave.SetActive(true);
        }
        else if (selectedSlot != null && selectedSlot != string.Empty)
        {
            string thisSlot = Path.Combine(mainDirectory, "[SAVE]" + selectedSlot);
            // An existing folder of that name opens the overwrite prompt, whose confirm calls
            // writeSave; otherwise the save is written at once.
            bool slotAlreadyExists = Directory.Exists(thisSlot);

            if (slotAlreadyExists == true)
            {
                overwriteMenu.SetActive(true);
            }
            else
            {
                writeSave();
            }
        }
        else
        {
            nullNameSaveText.text = "YOU CANNOT SAVE A FILE WITHOUT A NAME";
            nullNameSave.SetActive(true);
        }
    }

    public void loadGameButtonInGame()
    {
        // Loading in game asks first. confirmLoad goes on to loadGameButton, which hides this
        // prompt once the station file is found.
        inGameLoadConfirm.SetActive(true);
    }

    public void confirmLoad()
    {
            loadGameButton();
    }

    public void cancelLoad()
    {
        inGameLoadConfirm.SetActive(false);
    }

    public void startTutorial(int id)
    {
        TitleMenuController.self.tutorialPanel.SetActive(false);
        loadScreen.SetActive(true);
        // Tutorial id 0 starts at node 100, and id 2 starts at node 300.
        int node = (id * 100)+100;

        playerBuilder.startingBlueprint = false;

        // The fresh gameData and reset come before the tutorial JSON, which then replaces
        // dataController.data entirely.
        dataController.data = new gameData();
        dataController.resetCurrentGameData();

        // Reads tutorial/tutorial<id> from a Resources folder; for example, id 1 loads
        // tutorial/tutorial1.
        TextAsset textFile = Resources.Load<TextAsset>("tutorial/tutorial" + id);
        string filePath = textFile.text;

        dataController.data = JsonUtility.FromJson<gameData>(filePath);

        planetHandler.systemLocations.Clear();

        tutorial.doingTutorial = true;
        dataController.data.doingTutorial = true;
        tutorial.node = node;
        // The version numbers come from titleUI, not from the tutorial file.
        dataController.maindata.version = titleUI.version;
        dataController.maindata.major = titleUI.major;
        dataController.maindata.minor = titleUI.minor;
        PlayerPrefs.SetInt("tutorial", 1);
        SceneManager.LoadScene("singleplayer");

    }

    public static void duplicateCurrentDirectory(string newDirectoryName)
    {
        // Copies the current save folder to a new slot name, file by file, across the top level,
        // Galaxy and Others. If the target already exists, it stops with nothing changed. If the
        // source is missing, the new empty folder with its subfolders remains. The source needs
        // Galaxy and Others subfolders for the two later listings.
        string thisCurrent = Path.Combine(mainDirectory, "[SAVE]" + currentSaveDirectory);
        string newDirectory = Path.Combine(mainDirectory, "[SAVE]" + newDirectoryName);

        if (Directory.Exists(newDirectory))
        {
            Debug.Log("Can't duplicate diretory, already exists");
            return;
        }

        createNewDirectory(newDirectoryName);

        if (!Directory.Exists(thisCurrent))
        {
            Debug.Log("Can't copy from old directory because old directory does not exist");
            return;
        }

        string[] filePaths = Directory.GetFiles(thisCurrent);
        for (int i = 0; i < filePaths.Length; i ++)
        {
            // The target folder was just created, so the copied names do not already exist there.
            File.Copy(filePaths[i], Path.Combine(newDirectory, Path.GetFileName(filePaths[i])));
        }

        filePaths = Directory.GetFiles(Path.Combine(thisCurrent, "Galaxy"));
        for (int i = 0; i < filePaths.Length; i ++)
        {
            File.Copy(filePaths[i], Path.Combine(Path.Combine(newDirectory, "Galaxy"), Path.GetFileName(filePaths[i])));
        }

        filePaths = Directory.GetFiles(Path.Combine(thisCurrent, "Others"));
        for (int i = 0; i < filePaths.Length; i ++)
        {
            File.Copy(filePaths[i], Path.Combine(Path.Combine(newDirectory, "Others"), Path.GetFileName(filePaths[i])));
        }
    }

    public void loadGameButton()
    {
        if (string.IsNullOrEmpty(selectedSlot))
        {
            return;
        }

        playerBuilder.startingBlueprint = false;

        // The current data is cleared before the files are checked, so a failed lookup below still
        // leaves dataController reset.
        dataController.data = new gameData();
        dataController.resetCurrentGameData();

        string thisSlot = Path.Combine(mainDirectory, "[SAVE]" + selectedSlot);

        if (Directory.Exists(thisSlot))
        {
            string filePath = Path.Combine(thisSlot, "gameData.json");

            if (File.Exists(filePath))
            {
                string saveDataString = File.ReadAllText(filePath);

                saveGameStats gameData = JsonUtility.FromJson<saveGameStats>(saveDataString);


                // gameData.json names the station to open: currentStation "0" selects
                // [STATION]0.json, the name that migrated saves get.
                string stationToLoad = Path.Combine(thisSlot, "[STATION]" + gameData.currentStation + ".json");
                if (File.Exists(stationToLoad))
                {
                    loadScreen.SetActive(true);

                    if (inGameLoadConfirm != null)
                    {
                        inGameLoadConfirm.SetActive(false);
                    }

                    // Set before loading, so that later thisSaveDirectory and
                    // duplicateCurrentDirectory calls use this slot's folder.
                    currentSaveDirectory = selectedSlot;
                    dataController.loadGameData(stationToLoad, gameData);
                    // The multiplayer flag is used up here: it is cleared, and titleUI hosts a
                    // match instead of loading the single-player scene.
                    if (multiplayer)
                    {
                        multiplayer = false;
                        titleUI.self.hostMatch();
                    }
                    else
                    {
                        SceneManager.LoadScene("singleplayer");
                    }
                }
                else
                {
                    Debug.LogError("   -   could not retrieve station save file (file path does not exist)   -   ");
                }
            }
            else
            {
                Debug.LogError("   -   could not retrieve save game stats (file path does not exist)   -   ");
            }
        }
        else
        {
            Debug.LogError("   -   could not retrieve save folder (file path does not exist)   -   ");
        }
    }

    public void oopsNullSave()
    {
        nullNameSave.SetActive(false);
    }

    void clearInfo()
    {
        // Save-menu references are checked for null, but load-menu ones are used directly.
        // selectedLoadSlotName, screenshotLoadImage and loadScroll must therefore be assigned on
        // every instance.
        if (selectedSaveSlotName != null)
        {
            selectedSaveSlotName.text = string.Empty;
        }

        selectedLoadSlotName.text = string.Empty;
        screenshotLoadImage.color = Color.black;

        if (screenshotSaveImage != null)
        {
            screenshotSaveImage.color = Color.black;
        }

        // Scroll positions return to value 1 each time the preview is cleared.
        loadScroll.value = 1;
        if (saveScroll != null)
        {
            saveScroll.value = 1;
        }
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.S))
        {
            // Ctrl or Command with S autosaves, but only in game (when there is no
            // TitleMenuController) and after the starting blueprint phase. It writes to the
            // Autosave slot, not the selected one.
            if ((Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl) || Input.GetKey(KeyCode.LeftCommand) || Input.GetKey(KeyCode.RightCommand)) && TitleMenuController.self == null && playerBuilder.startingBlueprint == false)
            {
                writeAutosave();
            }
        }
    }

    async void writeAutosave()
    {
        if (savingIcon != null)
        {
            savingIcon.SetActive(true);
        }
        // saveGameData(false) runs on the main thread, and only saveGameDataToFile runs on a
        // worker thread through Task.Run. After the await, Unity's synchronization context resumes
        // on the main thread, where the screenshot and icon changes happen.
        dataController.saveGameData(false);

        await Task.Run(()=>
        {
            dataController.saveGameDataToFile("Autosave");
        });

        dataController.saveScreenshot("Autosave");

        if (savingIcon != null)
        {
            savingIcon.SetActive(false);
        }
    }

    void writeSave()
    {
        // The slot becomes the current save directory before anything is written.
        currentSaveDirectory = selectedSlot;
        dataController.saveGameData(false);
        dataController.saveGameDataToFile(selectedSlot);
        // toggleSaveMenu flips visibility, so with the save menu open this closes it and shows
        // backMenu again.
        toggleSaveMenu(backMenu);
        gameUI.self.resume();
        gameUI.menuOpen = false;
        // The screenshot is taken after the menu has closed and the game has resumed.
        dataController.saveScreenshot(selectedSlot);
        clearInfo();
        clearSlots();
    }

    public void confirmOverwrite()
    {
        // Writes the save first, then hides the prompt.
        writeSave();
        overwriteMenu.SetActive(false);
    }

    public void cancelOverwrite()
    {
        overwriteMenu.SetActive(false);
    }

    public static void createNewDirectory(string directoryName)
    {
        // Creates the slot folder with its Galaxy and Others subfolders. CreateDirectory leaves
        // existing folders as they are, so calling this on an existing slot changes nothing.
        string thisDirectory = Path.Combine(mainDirectory, "[SAVE]" + directoryName);
        Directory.CreateDirectory(thisDirectory);
        Directory.CreateDirectory(Path.Combine(thisDirectory, "Galaxy"));
        Directory.CreateDirectory(Path.Combine(thisDirectory, "Others"));
    }

    /// <summary>
    /// Changes past save files to be formatted correctly with new versions.
    /// </summary>
    public void reformatSaveFiles()
    {
        // Legacy saves are single files named "[MSSAVE]<name>.json" directly in
        // persistentDataPath, and legacy screenshots start with "[MSSSC]". This also overwrites
        // the savefiles cache.
        savefiles = Directory.GetFiles(Application.persistentDataPath, "[MSSAVE]*");
        screenshotFiles = Directory.GetFiles(Application.persistentDataPath, "[MSSSC]*");
        mainDirectory = Path.Combine(Application.persistentDataPath, "SaveFiles");

        if (!Directory.Exists(mainDirectory))
        {
            Directory.CreateDirectory(mainDirectory);
        }
        // With no legacy saves the method returns here, so legacy screenshots are moved only when
        // at least one legacy save exists.
        if (savefiles.Length == 0)
        {
            return;
        }

        for (int i = 0; i < savefiles.Length; i ++)
        {
            // Example: [MSSAVE]Alpha.json becomes the folder SaveFiles/[SAVE]Alpha, and the old
            // file is moved to [STATION]0.json inside it.
            string fileName = Path.Combine(mainDirectory, Path.GetFileName(savefiles[i]).Replace("[MSSAVE]", "[SAVE]").Replace(".json", string.Empty));
            Directory.CreateDirectory(fileName);
            Directory.CreateDirectory(Path.Combine(fileName, "Galaxy"));
            Directory.CreateDirectory(Path.Combine(fileName, "Others"));

            string newFileName = Path.Combine(fileName, "[STATION]0.json");

            File.Move(savefiles[i], newFileName);

            saveGameStats newSGS = new saveGameStats();

            string saveDataString = File.ReadAllText(newFileName);
            gameData oldGameData = JsonUtility.FromJson<gameData>(saveDataString);

            // Each migrated save gets a single station with file id "0". Its gameData.json summary
            // copies the old file's date and difficulty.
            oldGameData.stationName = "First Station";
            oldGameData.stationFileName = "0";

            newSGS.date = oldGameData.dateTime;
            newSGS.difficulty = oldGameData.difficulty;
            newSGS.currentStation = oldGameData.stationFileName;
            newSGS.currentStationName = oldGameData.stationName;

            // The station file is rewritten with the new station fields, then the summary is
            // written beside it.
            File.WriteAllText(newFileName, JsonUtility.ToJson(oldGameData));
            File.WriteAllText(Path.Combine(fileName, "gameData.json"), JsonUtility.ToJson(newSGS));
        }

        for (int i = 0; i < screenshotFiles.Length; i ++)
        {
            // The slot name is the text after the first ']' in the path, so [MSSSC]Alpha moves to
            // [SAVE]Alpha/screenshot.png. Screenshots with no matching folder stay where they are.
            string fileName = screenshotFiles[i].Split(']')[1];

            string path = Path.Combine(mainDirectory, "[SAVE]" + fileName);
            if (Directory.Exists(path))
            {
                File.Move(screenshotFiles[i], Path.Combine(path, "screenshot.png"));
            }
        }
    }
    //"[BLUEPRINT]""[BPSC]"
    public void reformatBlueprintFiles()
    {
        string[] blueprintpaths = Directory.GetFiles(Application.persistentDataPath, "[BLUEPRINT]*");
        string[] blueprintScreenshots = Directory.GetFiles(Application.persistentDataPath, "[BPSC]*");
        string blueprintFolder = Path.Combine(Application.persistentDataPath, "Blueprints");

        // An existing Blueprints folder marks this migration as done; after that, nothing is
        // moved, even if new loose files appear.
        if (Directory.Exists(blueprintFolder))
        {
            return;
        }

        // Files keep their names when moved into the folder.
        Directory.CreateDirectory(blueprintFolder);

        for (int i = 0; i < blueprintpaths.Length; i ++)
        {
            File.Move(blueprintpaths[i], Path.Combine(blueprintFolder, Path.GetFileName(blueprintpaths[i])));
        }

        for (int i = 0; i < blueprintScreenshots.Length; i ++)
        {
            File.Move(blueprintScreenshots[i], Path.Combine(blueprintFolder, Path.GetFileName(blueprintScreenshots[i])));
        }
    }
}

/// <summary>
/// Summary stored as gameData.json in each save folder and read when a slot is selected or loaded.
/// Of its fields, saveAndLoad sets or reads only date, difficulty, currentStation and
/// currentStationName.
/// </summary>
public class saveGameStats
{
    public string captainName;
    public string factionName;
    public int version;
    public int minor;
    public int major;
    public int difficulty;
    public int system;
    public int location;
    public int body;
    /// <summary>
    /// Holds the station file id; for example, "0" refers to [STATION]0.json.
    /// </summary>
    public string currentStation = string.Empty;
    public string currentStationName = string.Empty;
    public string date = string.Empty;
}
