/*
 * Manages a blueprint browser for the ship builder. It saves the current build grid as JSON files
 * named "[BLUEPRINT]<name>" inside folders under the persistent data path, each with a
 * "[BPSC]<name>" screenshot, and lists those folders and files in pooled UI lines. It works out
 * material costs from the builder's recipe tables. A coroutine rebuilds a saved or bundled default
 * layout cell by cell. Awake must run first, since it sets the static self and mainDirectory that
 * every file path is built from. The static bp is shared state: saving, selecting, loading and
 * tallying overwrite it, and createSlots and buildBlueprint read from it.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One scene instance, reached through the static self. Its UI lists (slots, folder lines, tally
/// lines, material lines) are pools: lines are hidden rather than destroyed, and they are reused
/// before new prefabs are instantiated.
/// </summary>
public class blueprints : MonoBehaviour
{
    /// <summary>
    /// Shows the total of all positive material amounts from the last updateMaterialList call, in
    /// parentheses.
    /// </summary>
    [SerializeField] Text manifestCargoAmount;

    [SerializeField] GameObject addtoShipBtn;
    public GameObject menu, folderDeleteConfirmMenu;
    /// <summary>
    /// allblueprints holds the full paths found by the last createSlots call; deleteSlot searches
    /// this array, so a listing must already have been built.
    /// </summary>
    string[] allblueprints, screenshotFiles;
    public Image screenshotImage;
    public Text selectedName;
    public InputField newText;
    public InputField newAlbumText;
    public RectTransform slotList;
    public GameObject slotPrefab;
    List<blueprintSlot> slots = new List<blueprintSlot>();
    /// <summary>
    /// selectedSlotFolder is captured in selectSlot, so loading or using a blueprint still reads
    /// from the folder it was picked in after the user browses to another folder.
    /// </summary>
    string selectedSlot = string.Empty, selectedSlotFolder = string.Empty;
    public GameObject deleteMenu;

    /// <summary>
    /// Set in Awake to the "Blueprints" folder under Application.persistentDataPath; every folder
    /// and file path in this class is combined onto it.
    /// </summary>
    public static string mainDirectory;

    public static blueprints self;
    /// <summary>
    /// Sets the static references that static members such as saveScreenshot and the path helpers
    /// depend on; before this runs, self and mainDirectory are null.
    /// </summary>
    private void Awake() {
        self = this;
        mainDirectory = Path.Combine(Application.persistentDataPath, "Blueprints");
    }

    public GameObject tallyPanel, materialPanel;
    [SerializeField] GameObject blueprintFolderPrefab;
    [SerializeField] Transform folderContent;
    List<blueprintFolderLine> blueprintFolders = new List<blueprintFolderLine>();

    [SerializeField] GameObject tallyLinePrefab;
    [SerializeField] Transform tallyContent;
    List<blueprintTallyLine> tallyLines = new List<blueprintTallyLine>();

    [SerializeField] GameObject materialLinePrefab;
    [SerializeField] Transform materialContent;
    List<blueprintTallyLine> materialLines = new List<blueprintTallyLine>();
    /// <summary>
    /// resourceTally is a running total changed only by editResourceTally, which allocates it on
    /// first use; resourceTallyBP is refilled from scratch by countBlueprintMaterials. Both are
    /// indexed by resource, with the same length as inventory.inv.
    /// </summary>
    public static int[] resourceTally, resourceTallyBP;
    public string selectedFolder;
    /// <summary>
    /// Keeps the running tally coroutine so showMaterials can stop it before starting another one,
    /// so two never write resourceTallyBP at once.
    /// </summary>
    IEnumerator resourceTallier;
    public string hoveredFolder;
    int[] startingItems, startingTiles;
    /// <summary>
    /// Hides every tally line, then shows one line per resource whose tally is above zero.
    /// resourceTally must already exist, which needs at least one editResourceTally call.
    /// </summary>
    public void updateTallyList() {
        hideTallyLines();
        //iterate through resourceTally, creating lines as needed
        for (int i = 0; i < resourceTally.Length; i++) {
            if (resourceTally[i] > 0) {
                // Each line is activated as soon as it is filled, so the next getTallyLine call
                // can't return the same index.
                int lineIndex = getTallyLine();
                tallyLines[lineIndex].title.text = inventory.resNames[i];
                tallyLines[lineIndex].amount.text = resourceTally[i].ToString();
                tallyLines[lineIndex].gameObject.SetActive(true);
            }
        }
    }
    /// <summary>
    /// Shows one line per resource with a positive amount. Amounts above the player's stock turn
    /// red and show the stock, e.g. res[2]=5 with inv[2]=3 gives a red "5 (3)". The sum of the
    /// shown amounts goes to manifestCargoAmount.
    /// </summary>
    public void updateMaterialList(int[] res) {
        hideMaterialLines();
        int addedMaterials = 0;
        //iterate through resource values, creating lines as needed
        for (int i = 0; i < res.Length; i++) {
            if (res[i] > 0) {
                // Only positive entries are summed and shown. Entries that fall to zero or below,
                // which getMaterials' channel subtraction can cause, are skipped.
                addedMaterials += res[i];
                int lineIndex = getMaterialLine();
                materialLines[lineIndex].title.text = inventory.resNames[i];
                materialLines[lineIndex].amount.text = res[i].ToString();
                // res and inventory.inv are read at the same index, so res must be no longer than
                // inv; getMaterials sizes its result to inv.Length.
                if (res[i] > inventory.inv[i]) {
                    materialLines[lineIndex].amount.color = Color.red;
                    materialLines[lineIndex].amount.text += " (" + inventory.inv[i].ToString() + ")";
                } else {
                    materialLines[lineIndex].amount.color = Color.white;
                }
                materialLines[lineIndex].gameObject.SetActive(true);
            }
        }
        manifestCargoAmount.text = "(" + addedMaterials.ToString() + ")";
    }
    void hideTallyLines() {
        //disable all tallyLines
        for (int i = 0; i < tallyLines.Count; i++) {
            if (tallyLines[i].gameObject.activeSelf) {
                tallyLines[i].gameObject.SetActive(false);
            }
        }
    }
    /// <summary>
    /// Pooling: returns the first hidden line. If every line is active, it instantiates a new one
    /// under tallyContent, appends it and returns the last index, so the result is always a valid
    /// index.
    /// </summary>
    int getTallyLine() {
        //find inactive line and return tallyLines index
        for (int i = 0; i < tallyLines.Count; i++) {
            if (!tallyLines[i].gameObject.activeSelf) {
                return i;
            }
        }
        //if retur not triggered yet, make new line and return index of it
        int returnIndex = -1;
        GameObject NT = Instantiate(tallyLinePrefab, tallyContent);
        tallyLines.Add(NT.GetComponent<blueprintTallyLine>());
        returnIndex = tallyLines.Count - 1;
        return returnIndex;
    }
    void hideMaterialLines() {
        //disable all materialLines
        for (int i = 0; i < materialLines.Count; i++) {
            if (materialLines[i].gameObject.activeSelf) {
                materialLines[i].gameObject.SetActive(false);
            }
        }
    }
    /// <summary>
    /// Same pooling as getTallyLine, but for materialLines under materialContent.
    /// </summary>
    int getMaterialLine() {
        //find inactive line and return materialLines index
        for (int i = 0; i < materialLines.Count; i++) {
            if (!materialLines[i].gameObject.activeSelf) {
                return i;
            }
        }
        //if retur not triggered yet, make new line and return index of it
        int returnIndex = -1;
        GameObject NT = Instantiate(materialLinePrefab, materialContent);
        materialLines.Add(NT.GetComponent<blueprintTallyLine>());
        returnIndex = materialLines.Count - 1;
        return returnIndex;
    }

    /// <summary>
    /// Set by BrowseBlueprintForShip; controls whether opening the menu shows the add-to-ship
    /// button, and is reset whenever the menu closes.
    /// </summary>
    public bool addingToShip = false;
    /// <summary>
    /// Opening shows the add-to-ship button only in ship mode and rebuilds the listing. Closing
    /// with a remembered ship ID restores that ship as current, reopens the ship menu and clears
    /// the ID.
    /// </summary>
    public void toggleMenu() {
        menu.SetActive(!menu.activeSelf);
        if (menu.activeSelf) {
            if (addingToShip) {
                addtoShipBtn.SetActive(true);
            } else {
                addtoShipBtn.SetActive(false);
            }
            createSlots();
        } else {
            // -1 means no ship is waiting. Any other value was stored by BrowseBlueprintForShip,
            // and closing the menu returns control to the ship menu.
            if (selectedShipID != -1) {
                shipHandler.self.currentShip = selectedShipID;
                shipHandler.self.toggleMenu();
                selectedShipID = -1;
            }
            addingToShip = false;
        }
    }

    /// <summary>
    /// Deletes every file in the folder first, because Directory.Delete without the recursive flag
    /// throws on a non-empty directory. Any exception, such as one from a subfolder inside, is
    /// caught and only reported as a red cursor message.
    /// </summary>
    public void deletefolder(string folderName) {
        try {
            string folderPath = Path.Combine(mainDirectory, folderName);
            string[] files = Directory.GetFiles(folderPath);
            for (int i = 0; i < files.Length; i++) {
                File.Delete(files[i]);
            }
            Directory.Delete(folderPath);
        } catch {
            builderUI.self.showCursorInfo("ERROR OCCURRED", Color.red);
        }
    }
    public void toggleFolderDeleteconfirm() {
        folderDeleteConfirmMenu.SetActive(!folderDeleteConfirmMenu.activeSelf);
    }
    /// <summary>
    /// Deletes the folder in selectedFolder. createSlots then finds that the folder no longer
    /// exists and falls back to the first remaining folder, or to a new "Main" if none are left.
    /// </summary>
    public void confirmDelete() {
        deletefolder(selectedFolder);
        createSlots();
    }
    /// <summary>
    /// An empty name becomes "New Folder". If the path is taken, numbered suffixes are tried in
    /// turn: with "New Folder" and "New Folder 1" present, the result is "New Folder 2". The search
    /// stops after the count passes 99, with a red message.
    /// </summary>
    public void newFolder() {
        //prepare directory
        string folderName = newAlbumText.text, makePath;
        if (folderName == string.Empty) {
            folderName = "New Folder";
        }
        makePath = Path.Combine(mainDirectory, folderName);
        //check for pre existing directories
        int count = 1;
        while (Directory.Exists(makePath)) {
            string makePath2 = makePath + " " + count.ToString();
            if (!Directory.Exists(makePath2)) {
                makePath = makePath2;
                break;
            } else {
                count++;
                if (count > 99) {

                    builderUI.self.showCursorInfo("THAT'S ENOUGH FOLDERS!", Color.red);
                    break;
                }
            }
        }
        Directory.CreateDirectory(makePath);
        createSlots();
    }
    /// <summary>
    /// Same pooling as getTallyLine, for the folder lines under folderContent.
    /// </summary>
    int getFolderLine() {
        //find inactive line and return blueprintFolders index
        for (int i = 0; i < blueprintFolders.Count; i++) {
            if (!blueprintFolders[i].gameObject.activeSelf) {
                return i;
            }
        }
        //if retur not triggered yet, make new line and return index of it
        int returnIndex = -1;
        GameObject NT = Instantiate(blueprintFolderPrefab, folderContent);
        blueprintFolders.Add(NT.GetComponent<blueprintFolderLine>());
        returnIndex = blueprintFolders.Count - 1;
        return returnIndex;
    }
    /// <summary>
    /// Sums the item and tile recipes of a blueprint into one array indexed by resource. Each
    /// recipe entry is (x = resource index, y = amount). Unlike getMaterials, this adds no channel
    /// costs and makes no channel-furniture subtraction.
    /// </summary>
    public static int[] getBlueprintCost(blueprintData data) {
        //iterate through data array, return joined list of all needed item types

        int[] returnNumbers = new int[inventory.inv.Length];
        //tally up every individual tile
        for (int i = 0; i < data.itemID.Count; i++) {
            for (int j = 0; j < builderUI.itemRecipes[data.itemID[i]].Count; j++) {
                returnNumbers[builderUI.itemRecipes[data.itemID[i]][j].x] += builderUI.itemRecipes[data.itemID[i]][j].y;
            }
        }

        // cellID may hold 0 for cells that only have walls, so tileRecipes must have an entry for
        // ID 0.
        for (int i = 0; i < data.cellID.Count; i++) {
            for (int j = 0; j < builderUI.tileRecipes[data.cellID[i]].Count; j++) {
                returnNumbers[builderUI.tileRecipes[data.cellID[i]][j].x] += builderUI.tileRecipes[data.cellID[i]][j].y;
            }
        }
        return returnNumbers;
    }

    /// <summary>
    /// Hides all pooled slot and folder lines so createSlots can reactivate only the ones it needs;
    /// null entries (destroyed objects) are skipped.
    /// </summary>
    public void clearSlots() {
        for (int i = 0; i < slots.Count; i++) {
            if (slots[i] != null) {
                slots[i].gameObject.SetActive(false);
            }
        }
        for (int i = 0; i < blueprintFolders.Count; i++) {
            if (blueprintFolders[i] != null) {
                blueprintFolders[i].gameObject.SetActive(false);
            }
        }
    }
    public void newBlueprint() {
        saveBlueprint(newText.text);
    }
    /// <summary>
    /// Destroys the tile, item and power-icon objects in the index range 15 to 47 on both
    /// horizontal axes for every layer, resets the game data, and rebuilds the builder and a
    /// new-game inventory at the previous difficulty.
    /// </summary>
    public void resetScene() {
        //fresh clean scene with new blank starter ship
        furnitureAnimator.self.createChannels();
        if (checklist.self != null) {
            checklist.clearBuilt();
        }

        // The difficulty is read before resetCurrentGameData and written back afterwards, because
        // the reset would otherwise lose it.
        int diffCash = playerBuilder.difficulty;
        for (int i = 0; i < playerBuilder.cellID.GetLength(0); i++) {
            for (int j = 15; j < 48; j++) {
                for (int k = 15; k < 48; k++) {
                    if (playerBuilder.tiles[i, j, k] != null) {
                        Destroy(playerBuilder.tiles[i, j, k]);
                    }
                    if (playerBuilder.items[i, j, k] != null) {
                        Destroy(playerBuilder.items[i, j, k]);
                    }
                    if (playerBuilder.powerIcons[i, j, k] != null) {
                        Destroy(playerBuilder.powerIcons[i, j, k]);
                    }
                }
            }
        }
        dataController.resetCurrentGameData();
        dataController.data.difficulty = diffCash;
        playerBuilder.self.runningReset();
        inventory.self.setNewGameInv(diffCash);
    }

    /// <summary>
    /// Shared blueprint buffer. saveBlueprint, selectSlot, countBlueprintMaterials, loadBlueprint
    /// and loadDefaultBlueprint replace it; createSlots reads its materials, and buildBlueprint
    /// builds from it and appends to its item lists.
    /// </summary>
    public static blueprintData bp = new blueprintData();
    public void saveBlueprint(string fileName) {
        inputDetector.deselect();
        bp = new blueprintData();

        // If the selected folder no longer exists, the loose files in mainDirectory are moved into
        // "Main", and the save goes there.
        if (!Directory.Exists(Path.Combine(mainDirectory, selectedFolder))) {
            reformatBlueprints();
            selectedFolder = "Main";
        }


        //сбор data
        for (int i = 0; i < playerBuilder.cellID.GetLength(0); i++) {
            for (int j = 15; j < 48; j++) {
                for (int k = 15; k < 48; k++) {
                    // A cell is kept if its floor or any of its three walls is nonzero, so
                    // wall-only cells are saved with cellID 0.
                    if (playerBuilder.cellID[i, j, k] != 0 || playerBuilder.LwallID[i, j, k] != 0 || playerBuilder.RwallID[i, j, k] != 0 || playerBuilder.CwallID[i, j, k] != 0) {
                        bp.cells.Add(new Vector3Int(j, k, i));
                        bp.cellID.Add(playerBuilder.cellID[i, j, k]);
                        bp.leftID.Add(playerBuilder.LwallID[i, j, k]);
                        bp.rightID.Add(playerBuilder.RwallID[i, j, k]);
                        bp.centerID.Add(playerBuilder.CwallID[i, j, k]);
                    }
                    if (playerBuilder.itemID[i, j, k] != 0) {
                        bp.items.Add(new Vector3Int(j, k, i));
                        bp.itemID.Add(playerBuilder.itemID[i, j, k]);
                        bp.itemRotation.Add(playerBuilder.itemRotation[i, j, k]);
                    }
                    // Channels are stored one entry per nonzero channel index l, so a position
                    // with two channels appears twice in bp.channel.
                    for (int l = 0; l < playerBuilder.channels.Length; l++) {
                        if (playerBuilder.channelID[i, j, k, l] != 0) {
                            bp.channel.Add(new Vector3Int(j, k, i));
                            bp.channelID.Add(l);
                        }
                    }
                }
            }
        }

        //преобразование data в JSON
        string json = JsonUtility.ToJson(bp);


        //сохранение файла
        string filePath = Path.Combine(Path.Combine(mainDirectory, selectedFolder), "[BLUEPRINT]" + fileName);

        File.WriteAllText(filePath, json);
        // The menu is hidden before saveScreenshot; Unity writes ScreenCapture.CaptureScreenshot
        // at the end of the frame, so the capture shows the build without the menu.
        menu.SetActive(false);

        saveScreenshot(fileName);
        inputDetector.deselect();
    }
    /// <summary>
    /// Only opens the confirmation and remembers the slot name; deleteSlot does the actual removal.
    /// </summary>
    public void deleteASlot(string slotname) {
        deleteMenu.SetActive(true);
        selectedSlot = slotname;
    }
    /// <summary>
    /// Takes the text after the first ']' of each listed path as the slot name, e.g.
    /// ".../Main/[BLUEPRINT]Cargo" gives "Cargo". It deletes every match and the matching "[BPSC]"
    /// screenshot in the same folder, then rebuilds the listing.
    /// </summary>
    public void deleteSlot() {
        //find all files
        //make filenames
        //[Blueprint] SlotName = selectedslot
        //delete path
        for (int i = 0; i < allblueprints.Length; i++) {
            if (File.Exists(allblueprints[i])) {
                string[] split = allblueprints[i].Split(']');
                if (split[1] == selectedSlot) {
                    Debug.Log("deleting slot");
                    File.Delete(allblueprints[i]);
                    string screenshotPath = Path.Combine(Path.GetDirectoryName(allblueprints[i]), "[BPSC]" + selectedSlot);
                    if (File.Exists(screenshotPath)) {
                        File.Delete(screenshotPath);
                    }
                }
            }
        }
        deleteMenu.SetActive(false);
        createSlots();
    }
    public void dontDelete() {
        deleteMenu.SetActive(false);
    }

    /// <summary>
    /// Clears the selection, including selectedFolder, and blacks out the preview image so no stale
    /// screenshot stays visible.
    /// </summary>
    void clearInfo() {
        selectedSlot = string.Empty;
        selectedFolder = string.Empty;
        selectedName.text = string.Empty;
        screenshotImage.color = Color.black;
    }

    /// <summary>
    /// Same pooling as getTallyLine, for blueprint slots under slotList.
    /// </summary>
    int getBlueprintSlot() {
        //find inactive return i
        for (int i = 0; i < slots.Count; i++) {
            if (!slots[i].gameObject.activeSelf) {
                return i;
            }
        }
        int newIndex = -1;
        //if all are active, become 1 more and return it
        GameObject NT = Instantiate(slotPrefab, slotList);
        slots.Add(NT.GetComponent<blueprintSlot>());
        newIndex = slots.Count - 1;
        return newIndex;
    }

    /// <summary>
    /// Builds a blueprint from the given coordinates and hands it to the ghost renderer for
    /// placement. The grid arrays are indexed [z, x, y]. Cells are kept when the floor or the left
    /// or right wall is above zero, and only those walls are copied. Channels are read from index 1
    /// upward.
    /// </summary>
    public void copySelection(List<cord> cords) {
        blueprintData copied = new blueprintData();
        for (int i = 0; i < cords.Count; i++) {
            if (playerBuilder.getCellID(cords[i]) > 0 || playerBuilder.LwallID[cords[i].z, cords[i].x, cords[i].y] > 0 || playerBuilder.RwallID[cords[i].z, cords[i].x, cords[i].y] > 0) {
                copied.cellID.Add(playerBuilder.getCellID(cords[i]));
                copied.cells.Add(cord.v3(cords[i]));
                copied.leftID.Add(playerBuilder.LwallID[cords[i].z, cords[i].x, cords[i].y]);
                copied.rightID.Add(playerBuilder.RwallID[cords[i].z, cords[i].x, cords[i].y]);
            }
            if (playerBuilder.getItemID(cords[i]) > 0) {
                copied.itemID.Add(playerBuilder.getItemID(cords[i]));
                copied.itemRotation.Add(playerBuilder.itemRotation[cords[i].z, cords[i].x, cords[i].y]);
                copied.items.Add(cord.v3(cords[i]));
            }
            for (int l = 1; l < playerBuilder.channelID.GetLength(3); l++) {
                if (playerBuilder.channelID[cords[i].z, cords[i].x, cords[i].y, l] > 0) {
                    copied.channel.Add(cord.v3(cords[i]));
                    copied.channelID.Add(l);
                }
            }
        }
        // Resets the current placing type and number before the ghost is shown.
        playerBuilder.self.placingType = 0;
        playerBuilder.self.placingNumber = 0;
        blueprintGhoster.self.renderBlueprintGhost(copied);
    }

    /// <summary>
    /// Returns true when the (type, id) pair appears in none of the four builder categories. Each
    /// category list is matched by index with its own type list, so both the ID and the type must
    /// match at the same position.
    /// </summary>
    public static bool isSupplementary(int type, int id) {
        for (int i = 0; i < builderUI.category1.Count; i++) {
            if (builderUI.category1[i] == id && builderUI.cat1type[i] == type) {
                return false;
            }
        }
        for (int i = 0; i < builderUI.category2.Count; i++) {
            if (builderUI.category2[i] == id && builderUI.cat2type[i] == type) {
                return false;
            }
        }
        for (int i = 0; i < builderUI.category3.Count; i++) {
            if (builderUI.category3[i] == id && builderUI.cat3type[i] == type) {
                return false;
            }
        }
        for (int i = 0; i < builderUI.category4.Count; i++) {
            if (builderUI.category4[i] == id && builderUI.cat4type[i] == type) {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Picks the folder to list. It uses the selected folder if it exists. If none is selected or
    /// the selected folder is gone, it moves loose files into a new "Main" when there are no
    /// subfolders, or else takes the first subfolder. It then fills one slot per blueprint file and
    /// one line per folder, and refreshes the material panel.
    /// </summary>
    public void createSlots() {
        clearSlots();

        // This local shadows the field. In the fallback branches the local holds a full path for
        // GetFiles, while the field gets only the folder name, which updatehighlight compares
        // against.
        string selectedFolder = this.selectedFolder;
        bool empty = (selectedFolder == null || selectedFolder == string.Empty);
        allblueprints = new string[0];
        string[] getDirectories = Directory.GetDirectories(mainDirectory);

        if (!empty && Directory.Exists(Path.Combine(mainDirectory, selectedFolder))) {
            // In Directory.GetFiles only '*' and '?' are wildcards, so "[BLUEPRINT]" is matched
            // literally as a prefix.
            allblueprints = Directory.GetFiles(Path.Combine(mainDirectory, selectedFolder), "[BLUEPRINT]*");
        }
        else {
            if (getDirectories.Length == 0) {
                reformatBlueprints();
                selectedFolder = Path.Combine(mainDirectory, "Main");
                this.selectedFolder = "Main";
                getDirectories = Directory.GetDirectories(mainDirectory);
            } else {
                selectedFolder = getDirectories[0];
                this.selectedFolder = Path.GetFileName(getDirectories[0]);
            }
            allblueprints = Directory.GetFiles(selectedFolder, "[BLUEPRINT]*");
        }
        for (int i = 0; i < allblueprints.Length; i++) {
            if (File.Exists(allblueprints[i])) {
                int slotIndex = getBlueprintSlot();
                string[] split = allblueprints[i].Split(']');
                // Shows the text after the first ']' in the path, which is the name without the
                // prefix.
                slots[slotIndex].txt.text = split[1];
                slots[slotIndex].gameObject.SetActive(true);
            } 
        }
        for (int i = 0; i < getDirectories.Length; i++) {
            if (Directory.Exists(getDirectories[i])) {
                int folderLineIndex = getFolderLine();
                blueprintFolders[folderLineIndex].title.text = Path.GetFileName(getDirectories[i]);
                // defaultName keeps the folder name as listed, for updatehighlight to compare with
                // selectedFolder.
                blueprintFolders[folderLineIndex].defaultName = blueprintFolders[folderLineIndex].title.text;
                blueprintFolders[folderLineIndex].gameObject.SetActive(true);
            }
            updatehighlight();
        }
        // The starting-blueprint mode hides materials. Otherwise, when bp carries no materials
        // array, it is computed with getMaterials and cached on bp in memory only; the file is not
        // rewritten here.
        if (playerBuilder.startingBlueprint) {
            materialPanel.SetActive(false);
        } else {
            materialPanel.SetActive(true);
            //if there is no resource needs (old blueprint)
            //then figure out and save it
            int[] calculate = bp.materials;
            if (calculate == null || calculate.Length == 0) {
                calculate = getMaterials(bp);
                bp.materials = calculate;
            }
            updateMaterialList(calculate);
        }
    }
    /// <summary>
    /// Moves a blueprint file, keeping its name, into another folder under mainDirectory; File.Move
    /// throws if a file with that name is already there.
    /// </summary>
    void moveBlueprint(string oldPath, string newFolder) {
        string path = Path.Combine(mainDirectory, newFolder);
        path = Path.Combine(path, Path.GetFileName(oldPath));
        File.Move(oldPath, path);
    }
    /// <summary>
    /// Shows the background only on the folder line whose listed name equals selectedFolder, so
    /// exactly the selected folder is highlighted.
    /// </summary>
    void updatehighlight() {
        for (int i = 0; i < blueprintFolders.Count; i++) {
            if (blueprintFolders[i].defaultName != selectedFolder) {
                blueprintFolders[i].bg.SetActive(false);
            }
            else if (blueprintFolders[i].defaultName == selectedFolder) {
                blueprintFolders[i].bg.SetActive(true);
            }
        }
    }
    void clearMaterialLines() {
        //disable all tallyLines
        for (int i = 0; i < tallyLines.Count; i++) {
            tallyLines[i].gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Stops any earlier tally coroutine before starting a new one, so an older run can't keep
    /// adding to the freshly created resourceTallyBP.
    /// </summary>
    public void showMaterials() {
        clearMaterialLines();
        if (resourceTallier != null) {
            StopCoroutine(resourceTallier);
        }
        resourceTallier = countBlueprintMaterials();
        StartCoroutine(resourceTallier);
    }
    /// <summary>
    /// Reloads the selected slot from selectedFolder into bp and fills resourceTallyBP with the
    /// same rules as getMaterials. If the file is missing it logs an error, tallies the empty
    /// blueprint and leaves all zeros.
    /// </summary>
    IEnumerator countBlueprintMaterials() {
        bp = new blueprintData();
        resourceTallyBP = new int[inventory.inv.Length];
        string filePath = Path.Combine(Path.Combine(mainDirectory, selectedFolder), "[BLUEPRINT]" + selectedSlot);

        if (!File.Exists(filePath)) {
            Debug.LogError("   -   could not retrieve blueprint file (file path does not exist)   -   ");
        } else {
            string json = File.ReadAllText(filePath);
            bp = JsonUtility.FromJson<blueprintData>(json);
        }
        int count = 0;
        for (int i = 0; i < bp.itemID.Count; i++) {
            List<Vector2Int> getRecipeType = builderUI.itemRecipes[bp.itemID[i]];

            for (int c = 0; c < getRecipeType.Count; c++) {
                resourceTallyBP[getRecipeType[c].x] += getRecipeType[c].y;
            }
            //if any bp items are supplementary for a channel furniture, do not add it to the recipe (since it is included in channels)
            for (int c = 0; c < builderUI.channelFurniture.Count; c++) {
                if (builderUI.channelFurniture[c].Contains(bp.itemID[i])) {
                    getRecipeType = builderUI.channelRecipes[c];
                    for (int j = 0; j < getRecipeType.Count; j++) {
                        resourceTallyBP[getRecipeType[j].x] -= getRecipeType[j].y;
                    }
                }
            }
            if (count > 20) {
                count = 0;
                yield return null;
            }
        }
        for (int i = 0; i < bp.cellID.Count; i++) {
            List<Vector2Int> getRecipeType = builderUI.tileRecipes[bp.cellID[i]];

            for (int j = 0; j < getRecipeType.Count; j++) {
                resourceTallyBP[getRecipeType[j].x] += getRecipeType[j].y;
            }
            if (count > 20) {
                count = 0;
                yield return null;
            }
        }

        for (int i = 0; i < bp.channelID.Count; i++) {
            List<Vector2Int> getRecipeType = builderUI.channelRecipes[bp.channelID[i]];

            for (int j = 0; j < getRecipeType.Count; j++) {
                resourceTallyBP[getRecipeType[j].x] += getRecipeType[j].y;
            }
            if (count > 20) {
                count = 0;
                yield return null;
            }
        }
    }
    /// <summary>
    /// Adds each item's recipe, then subtracts the channel recipe of every channel-furniture group
    /// that contains the item, then adds tile and channel recipes. For example, an item costing 3
    /// of resource 2 in a group whose channel costs 1 of it, plus one such channel, gives 3 - 1 + 1
    /// = 3. Entries can end up below zero.
    /// </summary>
    public static int[] getMaterials(blueprintData bp) {
        int[] returnValues = new int[inventory.inv.Length];
        for (int i = 0; i < bp.itemID.Count; i++) {
            List<Vector2Int> getRecipeType = builderUI.itemRecipes[bp.itemID[i]];
            for (int j = 0; j < getRecipeType.Count; j++) {
                returnValues[getRecipeType[j].x] += getRecipeType[j].y;
            }
            //if any bp items are supplementary for a channel furniture, do not add it to the recipe (since it is included in channels)
            for (int j = 0; j < builderUI.channelFurniture.Count; j++) {
                if (builderUI.channelFurniture[j].Contains(bp.itemID[i])) {
                    getRecipeType = builderUI.channelRecipes[j];
                    for (int c = 0; c < getRecipeType.Count; c++) {
                        returnValues[getRecipeType[c].x] -= getRecipeType[c].y;
                    }
                }
            }
        }
        for (int i = 0; i < bp.cellID.Count; i++) {
            List<Vector2Int> getRecipeType = builderUI.tileRecipes[bp.cellID[i]];

            for (int j = 0; j < getRecipeType.Count; j++) {
                returnValues[getRecipeType[j].x] += getRecipeType[j].y;
            }
        }
        for (int i = 0; i < bp.channelID.Count; i++) {
            List<Vector2Int> getRecipeType = builderUI.channelRecipes[bp.channelID[i]];

            for (int j = 0; j < getRecipeType.Count; j++) {
                returnValues[getRecipeType[j].x] += getRecipeType[j].y;
            }
        }
        return returnValues;
    }
    /// <summary>
    /// clearInfo empties selectedFolder, so the new name is set afterwards and the listing is
    /// rebuilt for it.
    /// </summary>
    public void selectFolder(string folderName) {
        clearInfo();
        selectedFolder = folderName;
        createSlots();
    }
    /// <summary>
    /// Creates "Main" (no effect if it exists) and moves every loose file directly under
    /// mainDirectory into it; subfolders are left in place. mainDirectory must already exist, or
    /// GetFiles throws.
    /// </summary>
    void reformatBlueprints() {
        string[] files = Directory.GetFiles(mainDirectory);
        string newPath = Path.Combine(mainDirectory, "Main");
        Directory.CreateDirectory(newPath);
        for (int i = 0; i < files.Length; i++) {
            File.Move(files[i], Path.Combine(newPath, Path.GetFileName(files[i])));
        }
    }
    /// <summary>
    /// Static, but it reads the folder from self, so the instance must exist. The "[BPSC]" prefix
    /// is what selectSlot and deleteSlot look for next to the blueprint file.
    /// </summary>
    public static void saveScreenshot(string fileName) {
        string filePath = Path.Combine(Path.Combine(mainDirectory, self.selectedFolder), "[BPSC]" + fileName);

        ScreenCapture.CaptureScreenshot(filePath);
    }

    public int selectedShipID = -1; //if set to anything but -1, it begins the process of returning to inventory
    /// <summary>
    /// Remembers the current ship, closes the ship menu and opens this menu in ship mode; closing
    /// it later reopens the ship menu with that ship.
    /// </summary>
    public void BrowseBlueprintForShip() {
        addingToShip = true;
        selectedShipID = shipHandler.self.currentShip;

        shipHandler.self.toggleMenu();
        toggleMenu();
    }


    /// <summary>
    /// Reads the blueprint from the folder it was selected in. The menu closes only when the ship
    /// handler reports success, and that close returns to the ship menu.
    /// </summary>
    public void UseBlueprintForShip() {
        if (string.IsNullOrEmpty(selectedSlot)) {
            builderUI.self.showCursorInfo("NO BLUEPRINT SELECTED", Color.red);
            return;
        }
        var BP = GetBlueprint(selectedSlot, selectedSlotFolder);
        bool success = false;
        shipHandler.self.AddBlueprintToShip(BP, selectedShipID, out success);
        if (success == true) {
            toggleMenu();
        }
    }
    /// <summary>
    /// A missing file logs an error and returns a fresh empty blueprintData rather than null, so
    /// callers get empty lists.
    /// </summary>
    blueprintData GetBlueprint(string file, string folder) {
        blueprintData data = new blueprintData();
        string filePath = Path.Combine(Path.Combine(mainDirectory, folder), "[BLUEPRINT]" + file);
        if (!File.Exists(filePath)) {
            Debug.LogError("   -   could not retrieve blueprint file (file path does not exist)   -   ");
        } else {
            string json = File.ReadAllText(filePath);
            return JsonUtility.FromJson<blueprintData>(json);
        }
        return data;
    }
    /// <summary>
    /// Records the slot and its folder, then finds the screenshot whose name after ']' matches and
    /// shows it. It then loads the blueprint into bp and calls createSlots, which refreshes the
    /// material list from it.
    /// </summary>
    public void selectSlot(string slotname) {
        selectedSlot = slotname;
        selectedName.text = selectedSlot;
        selectedSlotFolder = selectedFolder;
        //find screenshot
        string directory = Path.Combine(mainDirectory, selectedFolder);

        screenshotFiles = Directory.GetFiles(directory, "[BPSC]*");
        bool foundScreenshot = false;
        for (int i = 0; i < screenshotFiles.Length; i++) {
            if (File.Exists(screenshotFiles[i])) {
                string[] split = screenshotFiles[i].Split(']');
                if (split[1] == slotname) {
                    foundScreenshot = true;
                    byte[] bytes = File.ReadAllBytes(screenshotFiles[i]);
                    // The starting size only matters until LoadImage, which resizes the texture to
                    // the decoded image, so the sprite rectangle uses the image's own dimensions.
                    Texture2D texture = new Texture2D((int)screenshotImage.rectTransform.rect.width, (int)screenshotImage.rectTransform.rect.height);
                    texture.LoadImage(bytes);

                    Sprite sprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));

                    screenshotImage.sprite = sprite;
                    break;
                }
            }
        }
        // Black hides the old sprite when there is no screenshot; white shows the new sprite
        // without a tint.
        if (!foundScreenshot) {
            screenshotImage.color = Color.black;
        } else {
            screenshotImage.color = Color.white;
        }

        //for tallying materials
        bp = new blueprintData();

        string filePath = Path.Combine(directory, "[BLUEPRINT]" + selectedSlot);



        if (!File.Exists(filePath)) {
            Debug.LogError("   -   could not retrieve blueprint file (file path does not exist)   -   ");
        } else {
            string json = File.ReadAllText(filePath);
            bp = JsonUtility.FromJson<blueprintData>(json);
        }
        createSlots();
    }

    /// <summary>
    /// Does nothing without a selection. In starting-blueprint mode the whole scene is reset;
    /// otherwise only the builder's current blueprint is cleared before the new one is built.
    /// </summary>
    public void loadBlueprint() {
        if (selectedSlot == string.Empty) {
            return;
        }
        menu.SetActive(false);

        if (playerBuilder.startingBlueprint) {
            resetScene();
        } else {
            playerBuilder.self.clearBlueprint();
        }

        //load blueprint
        bp = GetBlueprint(selectedSlot, selectedSlotFolder);

        StartCoroutine(buildBlueprint());
    }

    /// <summary>
    /// Type 0 reads tile recipes, 1 item recipes and 6 channel recipes; any other type gets an
    /// empty recipe and changes nothing. Adding a tile whose recipe is [(4, 2)] raises
    /// resourceTally[4] by 2, and removing it lowers the same entry by 2.
    /// </summary>
    public static void editResourceTally(int id, int type, bool add = true) {
        resourceTally = resourceTally ?? new int[inventory.inv.Length];
        List<Vector2Int> getRecipe = new List<Vector2Int>();
        switch (type) {
            case 0:
                getRecipe = builderUI.tileRecipes[id];
                break;
            case 1:
                getRecipe = builderUI.itemRecipes[id];
                break;
            case 6:
                getRecipe = builderUI.channelRecipes[id];
                break;
        }
        if (add) {
            //add tally values instead of removing
            for (int c = 0; c < getRecipe.Count; c++) {
                resourceTally[getRecipe[c].x] += getRecipe[c].y;
            }
        } else {
            //go through each material and sequitier and remove from available list
            for (int c = 0; c < getRecipe.Count; c++) {
                resourceTally[getRecipe[c].x] -= getRecipe[c].y;
            }
        }
    }
    /// <summary>
    /// History of picked default blueprint numbers, used to avoid repeats.
    /// </summary>
    private List<int> lastExamples = new List<int>();
    /// <summary>
    /// Ignored while a build is still loading. It closes the menu if open, resets the scene, and
    /// then loads a bundled "default0" to "default5" text asset chosen at random from the numbers
    /// not in recent history.
    /// </summary>
    public void loadDefaultBlueprint() {
        if (playerBuilder.self.loading) {
            return;
        }
        if (menu.activeSelf) {
            toggleMenu();
        }

        resetScene();


        bp = new blueprintData();

        List<int> examples = new List<int> { 0, 1, 2, 3, 4, 5 };
        // Once all six have been picked, the oldest is dropped, so exactly one candidate remains.
        // With history 0..5, the next call can only pick 0 and the one after only 1, so after the
        // first random round the order repeats.
        if (lastExamples.Count == examples.Count) {
            lastExamples.RemoveAt(0);
        }
        for (int i = 0; i < lastExamples.Count; i++) {
            //remove previous choices, unless all are removed last one
            examples.Remove(lastExamples[i]);
        }

        int randomPick = examples[UnityEngine.Random.Range(0, examples.Count)];
        lastExamples.Add(randomPick);
        TextAsset textFile = (TextAsset)Resources.Load("default" + randomPick, typeof(TextAsset));
        if (!textFile) {
            Debug.LogError("   -   could not retrieve blueprint file (file path does not exist)   -   ");
        } else {
            string json = textFile.text;
            bp = JsonUtility.FromJson<blueprintData>(json);
        }
        StartCoroutine(buildBlueprint());
    }

    /// <summary>
    /// Sets the game speed to 0 and marks the builder as loading, then places cells and items one
    /// per 0.01 s. WaitForSecondsRealtime is used because the game speed is 0 during the build. It
    /// then sets channels, assembles rooms, areas and channels, gives rooms oxygen and restores
    /// speed 1.
    /// </summary>
    IEnumerator buildBlueprint() {
        builderUI.self.setSpeed(0);
        playerBuilder.self.stopPlacing();
        playerBuilder.self.loading = true;

        //display loading screen

        playerBuilder.self.loadingScreen.SetActive(true);
        playerBuilder.self.loadingText.text = locHandler.getUItranslation("Forging your Blueprint...");
        yield return new WaitForSecondsRealtime(.1f);

        for (int i = 0; i < bp.cells.Count; i++) {
            if (!playerBuilder.devTools) {
                // Without dev tools, cell IDs 3 and 4 are not placed as cells; they are appended
                // to bp.items as item 75 or 76, so the item pass later places them.
                if (bp.cellID[i] == 3 || bp.cellID[i] == 4) {
                    //removing a roomID piece? get replaced with  matching terrain
                    bp.items.Add(new Vector3Int(bp.cells[i].x, bp.cells[i].y, bp.cells[i].z));
                    int itemType = (bp.cellID[i] == 3) ? 75 : 76;
                    bp.itemID.Add(itemType);
                    bp.itemRotation.Add(0);

                } else {
                    bool byPass = true;
                    // The cost comes from the tile recipe through inventory.getCost and is waived
                    // in blueprinting mode. If it exceeds the credits, the cell is skipped with a
                    // message and the build continues.
                    int cost = inventory.getCost(builderUI.tileRecipes[bp.cellID[i]]);
                    if (playerBuilder.isBlueprinting()) {
                        cost = 0;
                    }
                    if (cost > builderUI.credits) {
                        byPass = false;
                    }

                    if (byPass) {
                        builderUI.credits -= cost;
                        if (bp.cellID[i] != 0) {
                            playerBuilder.self.CommissionCellChange(bp.cells[i].x, bp.cells[i].y, bp.cells[i].z, bp.cellID[i]);
                        }
                        // Wall data is applied only when the file has a left-wall entry for this
                        // cell; files without wall lists leave the walls as they are.
                        if (bp.leftID.Count > i) {
                            playerBuilder.LwallID[bp.cells[i].z, bp.cells[i].x, bp.cells[i].y] = bp.leftID[i];
                            playerBuilder.RwallID[bp.cells[i].z, bp.cells[i].x, bp.cells[i].y] = bp.rightID[i];
                            playerBuilder.CwallID[bp.cells[i].z, bp.cells[i].x, bp.cells[i].y] = bp.centerID[i];
                            playerBuilder.self.setDynamicTileSprite(bp.cells[i].x, bp.cells[i].y, bp.cells[i].z, false);
                        }
                    } else {
                        builderUI.self.showCursorInfo("NOT ENOUGH CREDITS", Color.red);
                    }
                }
                builderUI.self.updateBuildingCredits();
            } else {
                // Dev tools place the cell with no cost check and set no wall data.
                playerBuilder.self.CommissionCellChange(bp.cells[i].x, bp.cells[i].y, bp.cells[i].z, bp.cellID[i]);
            }
            yield return new WaitForSecondsRealtime(.01f);
        }

        //display updating walls near end
        playerBuilder.self.loadingText.text = locHandler.getUItranslation("Almost there...");
        yield return new WaitForSecondsRealtime(.1f);
        for (int i = 0; i < bp.items.Count; i++) {
            if (!playerBuilder.devTools) {
                bool byPass = true;
                // Same credit check as for cells, using the item recipe; rotation comes from the
                // parallel itemRotation list.
                int cost = inventory.getCost(builderUI.itemRecipes[bp.itemID[i]]);
                if (playerBuilder.isBlueprinting()) {
                    cost = 0;
                }
                if (cost > builderUI.credits) {
                    byPass = false;
                }

                if (byPass) {
                    builderUI.credits -= cost;
                    playerBuilder.self.CommissionItemChange(bp.items[i].x, bp.items[i].y, bp.items[i].z, bp.itemID[i], bp.itemRotation[i], null);
                } else {
                    builderUI.self.showCursorInfo("NOT ENOUGH CREDITS", Color.red);
                }
                builderUI.self.updateBuildingCredits();
            } else {
                playerBuilder.self.CommissionItemChange(bp.items[i].x, bp.items[i].y, bp.items[i].z, bp.itemID[i], bp.itemRotation[i], null);
            }
            yield return new WaitForSecondsRealtime(.01f);
        }
        // Channels are written straight into the grid with no cost check; assembleChannels below
        // turns them into built channels.
        for (int i = 0; i < bp.channel.Count; i++) {
            playerBuilder.channelID[bp.channel[i].z, bp.channel[i].x, bp.channel[i].y, bp.channelID[i]] = 1;
        }

        playerBuilder.self.loadingText.text = locHandler.getUItranslation("That'll do!");
        yield return new WaitForSecondsRealtime(.1f);


        //tell playerbuilder to build rooms, areas, then channels
        playerBuilder.self.assembleRooms();
        playerBuilder.self.assembleAreas();
        playerBuilder.self.assembleChannels();

        // Loading is cleared once assembly is done; oxygen is then set from the rebuilt room list.
        playerBuilder.self.loading = false;

        //add oxygen for each room in blueprint
        for (int i = 0; i < playerBuilder.rooms.Count; i++) {
            // Each room gets 100 oxygen per entry in its list, e.g. a room with 12 entries gets
            // 1200.
            playerBuilder.roomOxygen[i] = playerBuilder.rooms[i].Count * 100;
        }

        playerBuilder.self.loadingScreen.SetActive(false);
        builderUI.self.setSpeed(1);
    }
}
