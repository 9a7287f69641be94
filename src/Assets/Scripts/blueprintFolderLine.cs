/*
 * Manages one blueprint folder row, letting the player rename, delete, select and hover a folder
 * under blueprints.mainDirectory. The row keeps the folder's current name in defaultName, and
 * every action passes that name to the shared blueprints instance.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class blueprintFolderLine : MonoBehaviour{
    public Text title;
    public GameObject bg;
    public InputField renamer;
    public string defaultName;
    /// <summary>
    /// Set while a rename runs, so a second call during it returns at once.
    /// </summary>
    bool processing;

    public void renameFolder(){
        if (processing) {
            return;
        }

        processing = true;

        // An empty renamer text combines to mainDirectory itself, which exists whenever the folder
        // being renamed exists, so such a rename is reported as taken.
        string origPath = Path.Combine(blueprints.mainDirectory, defaultName);
        string newPath = Path.Combine(blueprints.mainDirectory, renamer.text);

        if (Directory.Exists(newPath)) {
            builderUI.self.showCursorInfo("NAME TAKEN", Color.red);
            // Puts the old name back in the field so the row shows the folder's real name.
            renamer.text = defaultName;
        } else {
            Directory.Move(origPath, newPath);
            // Updating defaultName keeps later renames, deletes and selects pointed at the moved
            // folder.
            defaultName = renamer.text;
        }
        processing = false;
    }

    public void deleteFolder(){
        // The folder must be stored as selected before the confirm dialog opens, so the
        // confirmation acts on this row's folder.
        blueprints.self.selectedFolder = defaultName;
        blueprints.self.toggleFolderDeleteconfirm();
    }

    public void select(){ blueprints.self.selectFolder(defaultName); blueprints.self.createSlots(); }

    public void onHover(){ blueprints.self.hoveredFolder = defaultName; }

    public void offHover(){
        // Cleared only if this row still owns the hover, so entering another row before this one's
        // exit fires keeps the new row's hover.
        if (blueprints.self.hoveredFolder == defaultName) {
            blueprints.self.hoveredFolder = string.Empty;
        }
    }
}
