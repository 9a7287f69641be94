/*
 * Loads furniture, tile, channel and job data at startup and animates furniture sprites during
 * play. One persistent instance pauses game time, builds the base tables, and loads the built-in
 * furniture sheets from Resources. It then reads each mod directory's channels, tiles and walls,
 * furniture stats and sprites, construction list and jobs, in that order. A mod entry whose name
 * slot is taken moves to a free slot, and the original and new ids are kept in parallel lists so
 * that mod's later files follow the move. Static helpers then choose connection sprites and play
 * clips through tracked coroutines.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using ModIO;

public partial class furnitureAnimator : MonoBehaviour
{
    /// <summary>
    /// Progress label rewritten between loading steps; fadeOutScreen hides its parent object before
    /// the overlay fades.
    /// </summary>
    public Text loadText;
    /// <summary>
    /// Full-screen overlay shown black while loading and faded out by endLoadScreen; when it is
    /// null, both the blackout and the fade are skipped.
    /// </summary>
    public Image screen;

    private List<int> conflictedChannel = new List<int>();
    private List<int> resolvedChannel = new List<int>();
    private List<int> actualChannelID = new List<int>();

    /// <summary>
    /// Channels in load order: the seven built-in ones from setOriginalChannels first, then any
    /// from mod channelData files. A channel's position in this list, not its id, is the index used
    /// by the builderUI channel lists and the playerBuilder channel arrays. For that reason, tag
    /// parsers translate a written id into a position by searching this list.
    /// </summary>
    private List<channel> channels = new List<channel>();

    partial class channel
    {
        public string channelName;
        public string unitName;
        public int id;
        public Color color;

        /// <summary>
        /// Plain holder for one channel's id, display name, unit label and colour; createChannels
        /// copies the name, unit and colour into playerBuilder by list position.
        /// </summary>
        public channel(int theID, string theName, string theUnitName, Color col)
        {
            id = theID;
            channelName = theName;
            unitName = theUnitName;
            color = col;
        }
    }

    /// <summary>
    /// Tile remapping for the mod being read. conflictedTile[i] is a tile id from the mod's files
    /// whose name slot was already used, and resolvedTile[i] is the slot it moved to. addTileData
    /// clears both for each tileStats file. The tile and wall sheet loaders, the banned and
    /// required groups, and the construction list then look ids up here.
    /// </summary>
    private List<int> conflictedTile = new List<int>();
    private List<int> resolvedTile = new List<int>();
    /// <summary>
    /// Tile ids written by the latest tileStats file, after any move.
    /// </summary>
    private List<int> loadedTileID = new List<int>();

    /// <summary>
    /// The same pairing for furniture: conflictedID[i] moved to resolvedID[i]. loadFurnitureStats
    /// clears and refills these lists for each file. The furniture sprite slicer and the
    /// construction list of the same mod then read them, so furniture stats must load before
    /// either.
    /// </summary>
    private List<int> conflictedID = new List<int>();
    private List<int> resolvedID = new List<int>();

    /// <summary>
    /// renderers[i] and coroutines[i] belong together: the renderer being animated and the
    /// enumerator driving it. A finished PlayAnimation sets its renderer slot to null so Animate
    /// can reuse the index. clearCoroutines empties both lists together, which keeps them aligned.
    /// </summary>
    public static List<SpriteRenderer> renderers = new List<SpriteRenderer>();
    public static List<IEnumerator> coroutines = new List<IEnumerator>();
    /// <summary>
    /// Indexed [furniture id][clip index], giving that clip's frames. It is filled with 256 ids by
    /// six clips from Resources, then replaced one clip at a time by mod sheets.
    /// </summary>
    public static List<List<Sprite[]>> spriteSheets = new List<List<Sprite[]>>();
    public static furnitureAnimator self;
    /// <summary>
    /// A name's position here is both the clip number in sprite file names ({id}_{clip}) and the
    /// second index into spriteSheets. Reordering the list changes which files load as which clip.
    /// </summary>
    private static List<string> clipNames = new List<string> { "idle", "use", "icon", "cutoffidle", "cutoffuse", "shoot" };
    public enum animState { front } //sprite sheet index: front = the idle sheet

    /// <summary>
    /// Frame width and height used for the latest mod sheet sliced for each furniture slot, indexed
    /// by the id after any move.
    /// </summary>
    private static Vector2Int[] dimensions = new Vector2Int[256];

    /// <summary>
    /// Stops each tracked animation coroutine and forgets all renderers. Animate starts its
    /// coroutines on self, the same persistent instance, so stopping them here takes effect.
    /// </summary>
    public void clearCoroutines()
    {
        for (int i = 0; i < coroutines.Count; i++)
        {
            this.StopCoroutine(coroutines[i]);
        }
        coroutines.Clear();
        renderers.Clear();
    }

    /// <summary>
    /// Keeps one instance across scene loads. The first instance becomes self, survives scene
    /// changes and starts the loading coroutine. Any later copy destroys its own GameObject, so
    /// loading runs only once.
    /// </summary>
    void Awake()
    {
        if (self == null)
        {
            self = this;
            DontDestroyOnLoad(gameObject);
            StartCoroutine(loadSpriteSheets());
        }
        else
        {
            Debug.Log("destroying furn");
            Destroy(gameObject);
        }
    }

    void loadCategories(string listPath)
    {
        // Line breaks are removed entirely, so entries must be separated by the format's brackets
        // and parentheses rather than by new lines.
        string list = File.ReadAllText(listPath);
        list = list.Replace("\r\n", string.Empty).Replace("\n", string.Empty).Replace("\r", string.Empty).Replace(System.Environment.NewLine, string.Empty);
        list = list.Replace("/*", "$").Replace("*/", "@");
        while (list.Contains("$") && list.Contains("@"))
        {
            int cstart = list.IndexOf('$');
            int cend = list.IndexOf('@', cstart) - cstart + 1;
            // When no @ follows the first $, IndexOf returns -1 and cend is not positive. All
            // remaining markers are then deleted, which also ends the loop.
            if (cstart != -1 && cend > 0)
            {
                list = list.Remove(cstart, cend);
            }
            else
            {
                list = list.Replace("$", string.Empty).Replace("@", string.Empty);
            }
        }
        // Each category starts with '[': "[CATEGORY=2,Tools] CLEAR (5,1,2)(7,0,1)" splits at ']'
        // into the header "CATEGORY=2,Tools" and a body of entries.
        string[] chunks = list.Split('[');
        for (int i = 0; i < chunks.Length; i++)
        {
            // Text before the first '[' and chunks without a closing ']' are skipped.
            if (!chunks[i].Contains("]"))
                continue;

            int categoryID = 0;
            string categoryName = string.Empty;
            string[] parts = chunks[i].Split(']');
            string[] header = parts[0].Split(',');
            string idText = header[0].Replace("CATEGORY=", string.Empty);
            // A missing or unreadable id leaves 0, which the check below rejects.
            int.TryParse(idText, out categoryID);
            if (header.Length > 1)
                categoryName = header[1];

            if (categoryID == 0)
            {
                Debug.LogError("Could not determine category ID, skipping");
                continue;
            }

            bool clear = false;
            // CLEAR empties the category's three lists before this file's entries are added.
            // Without it, entries are appended after the existing ones.
            if (parts[1].Contains("CLEAR"))
            {
                clear = true;
                parts[1] = parts[1].Replace("CLEAR", string.Empty).Trim();
            }
            // Removing '(', braces and spaces, then splitting on ')', turns "(5,1,2)(7,0,1)" into
            // "5,1,2", "7,0,1" and a trailing empty string. addCategoryEntries drops that empty
            // string because it has no three values.
            parts[1] = parts[1].Replace("(", string.Empty).Replace("{", string.Empty).Replace("}", string.Empty).Replace(" ", string.Empty);
            string[] entries = parts[1].Split(')');

            // Only categories 1 to 4 map to builderUI lists; any other id is parsed and then
            // ignored. In each case the category, type and tech lists grow together, so index i in
            // all three describes one build entry.
            switch (categoryID)
            {
                case 1:
                    if (clear)
                    {
                        builderUI.category1.Clear();
                        builderUI.cat1type.Clear();
                        builderUI.cat1tech.Clear();
                    }
                    // The category keeps its previous name unless the header supplies a second
                    // field.
                    if (header.Length > 1)
                        builderUI.cat1name = categoryName;
                    addCategoryEntries(entries, builderUI.category1, builderUI.cat1type, builderUI.cat1tech);
                    break;
                case 2:
                    if (clear)
                    {
                        builderUI.category2.Clear();
                        builderUI.cat2type.Clear();
                        builderUI.cat2tech.Clear();
                    }
                    if (header.Length > 1)
                        builderUI.cat2name = categoryName;
                    addCategoryEntries(entries, builderUI.category2, builderUI.cat2type, builderUI.cat2tech);
                    break;
                case 3:
                    if (clear)
                    {
                        builderUI.category3.Clear();
                        builderUI.cat3type.Clear();
                        builderUI.cat3tech.Clear();
                    }
                    if (header.Length > 1)
                        builderUI.cat3name = categoryName;
                    addCategoryEntries(entries, builderUI.category3, builderUI.cat3type, builderUI.cat3tech);
                    break;
                case 4:
                    if (clear)
                    {
                        builderUI.category4.Clear();
                        builderUI.cat4type.Clear();
                        builderUI.cat4tech.Clear();
                    }
                    if (header.Length > 1)
                        builderUI.cat4name = categoryName;
                    addCategoryEntries(entries, builderUI.category4, builderUI.cat4type, builderUI.cat4tech);
                    break;
            }
        }
    }

    /// <summary>
    /// Appends one build entry per "id,type,tech" triple to the three parallel lists. Types 0 and 4
    /// resolve the id through the current mod's tile remapping, and type 1 through its furniture
    /// remapping. The construction list is therefore read after that mod's tiles and furniture.
    /// </summary>
    void addCategoryEntries(string[] entries, List<int> category, List<int> types, List<int> techs)
    {
        for (int e = 0; e < entries.Length; e++)
        {
            string[] values = entries[e].Split(',');
            int itemID = -1;
            int itemType = -1;
            int tech = -1;
            // Entries without exactly three comma-separated values, such as the trailing empty
            // one, are dropped without a log.
            if (values.Length != 3)
                continue;

            int.TryParse(values[0], out itemID);
            int.TryParse(values[1], out itemType);
            int.TryParse(values[2], out tech);
            if (itemID != -1 && itemType != -1)
            {
                // With conflictedTile [12] and resolvedTile [40], the entry "12,0,1" is stored as
                // item 40 with type 0 and tech 1.
                if (itemType == 0 || itemType == 4)
                {
                    if (conflictedTile.Contains(itemID))
                        itemID = resolvedTile[conflictedTile.IndexOf(itemID)];
                }
                else if (itemType == 1 && conflictedID.Contains(itemID))
                {
                    itemID = resolvedID[conflictedID.IndexOf(itemID)];
                }
                category.Add(itemID);
                types.Add(itemType);
                techs.Add(tech);
            }
            else
            {
                Debug.LogError("something went wrong, can't determine construction list id");
            }
        }
    }

    /// <summary>
    /// Reads one furnitureStats file. Each "[id,name,status]" header is followed by sections split
    /// on '}': tags, recipe, connected, banned and required. Ids 1 to 255 are accepted. An entry
    /// whose name slot is taken moves to the first free slot unless its tags contain OVERWRITE, and
    /// the move is recorded in conflictedID and resolvedID for the rest of this mod.
    /// </summary>
    void loadFurnitureStats(string statsPath)
    {
        // Moves are tracked per file, so the pairs start empty each time.
        conflictedID.Clear();
        resolvedID.Clear();
        // Ids stored so far from this file; used to redirect earlier connection lists when a later
        // entry moves.
        List<int> loadedIDs = new List<int>();
        string stats = File.ReadAllText(statsPath);
        stats = stats.Replace("\r\n", string.Empty).Replace("\n", string.Empty).Replace("\r", string.Empty).Replace(System.Environment.NewLine, string.Empty);
        stats = stats.Replace("/*", "$").Replace("*/", "@");
        while (stats.Contains("$") && stats.Contains("@"))
        {
            int cstart = stats.IndexOf('$');
            int cend = stats.IndexOf('@', cstart) - cstart + 1;
            if (cstart != -1 && cend > 0)
            {
                stats = stats.Remove(cstart, cend);
            }
            else
            {
                stats = stats.Replace("$", string.Empty).Replace("@", string.Empty);
            }
        }
        string[] chunks = stats.Split('[');
        for (int i = 0; i < chunks.Length; i++)
        {
            int id = 0;
            string[] parts = chunks[i].Split(']');
            string[] header = parts[0].Split(',');
            // The header's first field is the id. The text before the first '[' yields 0 and falls
            // through to the skip branch.
            int.TryParse(header[0], out id);
            if (id != 0 && id < 256)
            {
                string[] sections = parts[1].Split('}');
                // OVERWRITE keeps the written id even when its slot is taken, so this entry's
                // tags, recipe, connections and name are written onto the existing item.
                if (!sections[0].Contains("OVERWRITE"))
                {
                    bool taken = builderUI.itemNames[id] != string.Empty;
                    if (taken)
                    {
                        bool foundSlot = false;
                        int originalID = id;
                        // Takes the first slot with an empty name that has not already been handed
                        // out in this file. Checking resolvedID stops two moved entries from
                        // sharing a slot when one has no name to mark its slot as taken. Example:
                        // id 30 taken and slot 50 free gives conflictedID [30] and resolvedID
                        // [50].
                        for (int slot = 0; slot < builderUI.itemNames.Length; slot++)
                        {
                            if (builderUI.itemNames[slot] == string.Empty && !resolvedID.Contains(slot))
                            {
                                foundSlot = true;
                                conflictedID.Add(id);
                                id = slot;
                                resolvedID.Add(id);
                                break;
                            }
                        }
                        if (!foundSlot)
                        {
                            runTimeLog.self.log("!! ERROR !!! NO MORE FREE SLOTS FOR FURNITURE MODS !!!");
                            Debug.LogError("!! ERROR !!! NO MORE FREE SLOTS FOR FURNITURE !!!");
                            // With no free slot, the loop over the whole file stops, so this entry
                            // and the rest of the file are not loaded.
                            break;
                        }
                        //Point already loaded connections at the moved id
                        for (int l = 0; l < loadedIDs.Count; l++)
                        {
                            // Only entries stored earlier in this file are redirected here. Later
                            // entries pick up the move when addAdvancedFurnitureStats reads their
                            // connected ids through conflictedID.
                            for (int b = 0; b < furniture.blockedID[loadedIDs[l]].Length; b++)
                            {
                                if (furniture.blockedID[loadedIDs[l]][b] == originalID)
                                    furniture.blockedID[loadedIDs[l]][b] = id;
                            }
                        }
                    }
                }
                // Tags go to the final id. The sections after the tags are optional, and the three
                // connection sections are read only when all of them are present, that is, five or
                // more sections.
                addTags(id, sections[0]);
                if (sections.Length > 1)
                    addRecipe(id, sections[1]);
                if (sections.Length > 4)
                    addAdvancedFurnitureStats(id, sections[2], sections[3], sections[4]);
                // A second header field names the slot, which also marks it taken for later
                // entries. A third field is parsed straight into builderUI.itemStatusValue for the
                // id.
                if (header.Length > 1)
                    builderUI.itemNames[id] = header[1];
                if (header.Length > 2)
                    int.TryParse(header[2], out builderUI.itemStatusValue[id]);
                loadedIDs.Add(id);
            }
            else if (i > 0)
            {
                // The first chunk is the text before the first '[', so a failure there is expected
                // and not logged.
                Debug.LogError("Could not determine furniture ID, skipping this chunk (Could just be the first clipping, if this happens more than once there could be a problem)");
            }
        }
    }

    /// <summary>
    /// Parses the three placement sections of one furniture entry. CONNECTED needs exactly eight
    /// ids, one per slot of furniture.blockedID[id]. BANNED and REQUIRED each need eight
    /// parenthesised groups of tile ids, stored per slot. Connected ids go through this mod's
    /// furniture remapping, and group ids through its tile remapping.
    /// </summary>
    void addAdvancedFurnitureStats(int id, string connected, string banned, string required)
    {
        connected = connected.Replace("{", string.Empty).Replace("}", string.Empty).Replace("CONNECTED:", string.Empty).Replace(" ", string.Empty);
        string[] connectedSplit = connected.Split(',');
        if (connectedSplit.Length == 8)
        {
            for (int b = 0; b < connectedSplit.Length; b++)
            {
                // Each slot is reset before parsing. A slot written as -1 leaves
                // furniture.blocked[id][b] as it was, while any other value marks the slot
                // blocked.
                furniture.blockedID[id][b] = -1;
                int.TryParse(connectedSplit[b], out furniture.blockedID[id][b]);
                if (furniture.blockedID[id][b] != -1)
                {
                    // Only ids moved earlier in the same stats file are translated here.
                    if (conflictedID.Contains(furniture.blockedID[id][b]))
                        furniture.blockedID[id][b] = resolvedID[conflictedID.IndexOf(furniture.blockedID[id][b])];
                    furniture.blocked[id][b] = true;
                }
            }
        }
        else
        {
            Debug.LogError("!!! ADVANCED FURNITURE STATS FORMATT WRONG !!!" + Environment.NewLine + "there can only be 8 connected ID's (failed to load id = " + id.ToString() + ")");
        }

        banned = banned.Replace("{", string.Empty).Replace("}", string.Empty).Replace("BANNED:", string.Empty).Replace(")", string.Empty).Replace(" ", string.Empty);
        // After the label and ')' are removed, "(1,2)()(3)…" becomes "(1,2((3…". Dropping the
        // first character and splitting on '(' gives "1,2", "", "3" and so on, one string per
        // slot.
        banned = banned.Trim().Substring(1);
        string[] bannedGroups = banned.Split('(');
        // A group count other than eight is logged and the whole section ignored. A single string,
        // meaning no groups at all, is ignored without a log.
        if (bannedGroups.Length == 8)
        {
            for (int g = 0; g < bannedGroups.Length; g++)
            {
                // An empty group leaves that slot's existing list in place instead of clearing it.
                if (bannedGroups[g].Length > 0)
                {
                    string[] values = bannedGroups[g].Split(',');
                    List<int> bannedIDs = new List<int>();
                    for (int v = 0; v < values.Length; v++)
                    {
                        int tileID = -1;
                        int.TryParse(values[v], out tileID);
                        if (tileID != -1)
                        {
                            if (conflictedTile.Contains(tileID))
                                tileID = resolvedTile[conflictedTile.IndexOf(tileID)];
                            bannedIDs.Add(tileID);
                        }
                    }
                    furniture.banned[id][g] = bannedIDs;
                }
            }
        }
        else if (bannedGroups.Length > 1)
        {
            Debug.LogError("!!! ADVANCED FURNITURE STATS FORMATT WRONG !!!" + Environment.NewLine + "there can only be 8 banned ID groupings (failed to load id = " + id.ToString() + ")");
        }

        required = required.Replace("{", string.Empty).Replace("}", string.Empty).Replace("REQUIRED:", string.Empty).Replace(")", string.Empty).Replace(" ", string.Empty);
        // Same layout as BANNED: eight '('-separated groups of tile ids, each going through the
        // tile remapping.
        required = required.Trim().Substring(1);
        string[] requiredGroups = required.Split('(');
        if (requiredGroups.Length == 8)
        {
            for (int g = 0; g < requiredGroups.Length; g++)
            {
                if (requiredGroups[g].Length > 0)
                {
                    string[] values = requiredGroups[g].Split(',');
                    List<int> requiredIDs = new List<int>();
                    for (int v = 0; v < values.Length; v++)
                    {
                        int tileID = -1;
                        int.TryParse(values[v], out tileID);
                        if (tileID != -1)
                        {
                            if (conflictedTile.Contains(tileID))
                                tileID = resolvedTile[conflictedTile.IndexOf(tileID)];
                            requiredIDs.Add(tileID);
                        }
                    }
                    furniture.required[id][g] = requiredIDs;
                }
            }
        }
        else if (requiredGroups.Length > 1)
        {
            Debug.LogError("!!! ADVANCED FURNITURE STATS FORMATT WRONG !!!" + Environment.NewLine + "there can only be 8 required ID groupings (failed to load id = " + id.ToString() + ")");
        }
    }

    /// <summary>
    /// Removes the id from each furniture flag list that addTags can fill, plus a few it never adds
    /// to, so CLEARTAGS starts the item with no flags before the listed ones are added. Productive
    /// and channel lists are not touched here.
    /// </summary>
    void clearTags(int id)
    {
        builderUI.walkableFurniture.Remove(id);
        builderUI.climableTiles.Remove(id);
        builderUI.utilityItems.Remove(id);
        builderUI.flyableFurniture.Remove(id);
        builderUI.outdoorBuildAllowedFurniture.Remove(id);
        builderUI.outdoorFurniture.Remove(id);
        builderUI.largeScaffoldFurniture.Remove(id);
        builderUI.suitableFurniture.Remove(id);
        builderUI.airlockExitfurniture.Remove(id);
        builderUI.airlockEntrancefurniture.Remove(id);
        builderUI.sleepableFurniture.Remove(id);
        builderUI.seatFurniture.Remove(id);
        builderUI.tableFurniture.Remove(id);
        builderUI.deskFurniture.Remove(id);
        builderUI.foodUnits.Remove(id);
        builderUI.foodHoldingUnit.Remove(id);
        builderUI.qualityFood.Remove(id);
        builderUI.oxygenUnits.Remove(id);
        builderUI.nonwallFurniture.Remove(id);
        builderUI.demandableItem.Remove(id);
        builderUI.openableItems.Remove(id);
        builderUI.fixedRotation.Remove(id);
        builderUI.bulkheadFurniture.Remove(id);
        builderUI.doorFurniture.Remove(id);
        builderUI.cutoffWallItem.Remove(id);
        builderUI.quickBuildItem.Remove(id);
        builderUI.smallStorage.Remove(id);
        builderUI.largeStorage.Remove(id);
        builderUI.refineryFurniture.Remove(id);
        builderUI.researchFurniture.Remove(id);
        builderUI.dynamicFurniture.Remove(id);
        builderUI.clearanceFurniture.Remove(id);
        builderUI.shieldGenerator.Remove(id);
        builderUI.shieldGeneratorPart.Remove(id);
    }

    /// <summary>
    /// Reads one tileStats file in the same bracketed layout as furniture stats: "[id,name] tags }
    /// recipe". Ids 1 to 255 with a name field and at least two sections are stored. A taken name
    /// slot moves the tile to the first empty one unless OVERWRITE is given, and the pair is
    /// recorded for this mod's sheets, furniture groups and construction list.
    /// </summary>
    void addTileData(string tileData)
    {
        string stats = File.ReadAllText(tileData);
        loadedTileID.Clear();
        conflictedTile.Clear();
        resolvedTile.Clear();
        stats = stats.Replace("\r\n", string.Empty).Replace("\n", string.Empty).Replace("\r", string.Empty).Replace(System.Environment.NewLine, string.Empty);
        stats = stats.Replace("/*", "$").Replace("*/", "@");
        while (stats.Contains("$") && stats.Contains("@"))
        {
            int cstart = stats.IndexOf('$');
            int cend = stats.IndexOf('@', cstart) - cstart + 1;
            if (cstart != -1 && cend > 0)
            {
                stats = stats.Remove(cstart, cend);
            }
            else
            {
                stats = stats.Replace("$", string.Empty).Replace("@", string.Empty);
            }
        }
        string[] chunks = stats.Split('[');
        for (int i = 0; i < chunks.Length; i++)
        {
            string[] parts = chunks[i].Split(']');
            // A header needs a comma, giving an id and a name, and a closing ']'. Otherwise the
            // chunk is skipped, and logged unless it is the leading text before the first '['.
            if (parts[0].Split(',').Length > 1 && parts.Length > 1)
            {
                string[] sections = parts[1].Split('}');
                int tileID = -1;
                int.TryParse(parts[0].Split(',')[0], out tileID);
                if (tileID > 0 && tileID < 256)
                {
                    if (sections.Length > 1)
                    {
                        if (!sections[0].Contains("OVERWRITE"))
                        {
                            bool taken = builderUI.tileNames[tileID] != string.Empty;
                            if (taken)
                            {
                                bool foundSlot = false;
                                // The name written below fills the chosen slot, so the next taken
                                // tile in this file searches past it.
                                for (int slot = 0; slot < builderUI.tileNames.Length; slot++)
                                {
                                    if (builderUI.tileNames[slot] == string.Empty)
                                    {
                                        conflictedTile.Add(tileID);
                                        tileID = slot;
                                        resolvedTile.Add(tileID);
                                        foundSlot = true;
                                        break;
                                    }
                                }
                                if (!foundSlot)
                                {
                                    runTimeLog.self.log("!!! ERROR !!! NO FREE TILE MOD SLOTS !!!");
                                    Debug.Log("!!! ERROR !!! NO FREE TILE SLOTS !!!");
                                    // With no free slot, the loop over this file stops; the
                                    // current tile and the rest of the file are not stored.
                                    break;
                                }
                            }
                        }
                        // The name is set before tags and recipe, which marks the slot taken for
                        // any later tile in this file.
                        builderUI.tileNames[tileID] = parts[0].Split(',')[1];
                        addTileTags(tileID, sections[0]);
                        addTileRecipe(tileID, sections[1]);
                        loadedTileID.Add(tileID);
                    }
                    else
                    {
                        Debug.Log("!!! CANNOT DETERMINE TILE RECIPE, SKIPPING !!!" + Environment.NewLine + "The formatting for the tileStats file could be off, or this could be an empty line");
                    }
                }
                else
                {
                    Debug.Log("!!! CANNOT DETERMINE TILE ID, SKIPPING !!!" + Environment.NewLine + "The formatting for the tileStats file could be off, or this could be an empty line");
                }
            }
            else if (i > 0)
            {
                Debug.Log("!!! CANNOT DETERMINE TILE ID, SKIPPING !!!" + Environment.NewLine + "The formatting for the tileStats file could be off, or this could be an empty line");
            }
        }
    }

    /// <summary>
    /// Adds the tile to one builderUI list per keyword its tag text contains. Matching is by
    /// substring anywhere in the section, so the keywords need no particular order or separator.
    /// </summary>
    void addTileTags(int id, string tags)
    {
        if (tags.Contains("CLEARTAGS"))
            clearTileTags(id);
        if (tags.Contains("UTILITY"))
            builderUI.utilityTiles.Add(id);
        if (tags.Contains("VERTICAL"))
            builderUI.verticalTile.Add(id);
        if (tags.Contains("BUILDALLOW"))
            builderUI.itemHoldableTiles.Add(id);
        if (tags.Contains("DYNAMICALLOW"))
            builderUI.conduitHoldableTiles.Add(id);
        // HIGHCIRCUIT is removed once recorded so its inner "CIRCUIT" does not also mark the tile
        // conductable. A tile needs its own CIRCUIT keyword for that.
        if (tags.Contains("HIGHCIRCUIT"))
        {
            builderUI.highPowerTile.Add(id);
            tags = tags.Replace("HIGHCIRCUIT", string.Empty);
        }
        if (tags.Contains("CIRCUIT"))
            builderUI.conductableTile.Add(id);
        if (tags.Contains("CLIMB"))
            builderUI.climableTiles.Add(id);
        if (tags.Contains("INTERIOR"))
            builderUI.interiorTiles.Add(id);
        if (tags.Contains("EXTERIOR"))
            builderUI.exteriorTiles.Add(id);
        if (tags.Contains("WALKABLE"))
            builderUI.walkableTiles.Add(id);
        if (tags.Contains("FLYABLE"))
            builderUI.flyableTiles.Add(id);
        if (tags.Contains("POWER"))
            builderUI.powerProducingTile.Add(id);
        // A tile is marked for quick building only when both NONDEMAND and QUICK appear.
        if (tags.Contains("NONDEMAND") && tags.Contains("QUICK"))
            builderUI.quickBuildTile.Add(id);
        if (tags.Contains("WALLS"))
            builderUI.simpleTile.Add(id);
        // Each comma-separated "CHANNEL:n" adds the tile to that channel's tile list, with n
        // translated from a channel id to its position in channels. If no channel has that id, the
        // number itself is used as the position when it is in range. Otherwise the values are
        // logged.
        if (tags.Contains("CHANNEL:"))
        {
            string[] tagSplit = tags.Split(',');
            for (int t = 0; t < tagSplit.Length; t++)
            {
                if (!tagSplit[t].Contains("CHANNEL:"))
                    continue;

                string[] channelSplit = tagSplit[t].Split(':');
                int channelID = -1;
                if (channelSplit.Length > 1)
                    int.TryParse(channelSplit[1], out channelID);
                if (channelID != -1)
                {
                    for (int c = 0; c < channels.Count; c++)
                    {
                        if (channels[c].id == channelID)
                        {
                            channelID = c;
                            break;
                        }
                    }
                }
                if (channelID != -1 && channelID < builderUI.channelTile.Count)
                {
                    builderUI.channelTile[channelID].Add(id);
                }
                else
                {
                    Debug.Log(builderUI.channelTile.Count);
                    Debug.Log(channelID);
                    Debug.Log("!!! ERROR !!! Could not determine channel to attribute to furniture, either formatting is wrong or the channel does not exist");
                }
            }
        }
    }

    /// <summary>
    /// Takes the tile out of the keyword lists before the CLEARTAGS section's own keywords are
    /// added. verticalTile, highPowerTile and the channel tile lists keep the tile.
    /// </summary>
    void clearTileTags(int id)
    {
        builderUI.itemHoldableTiles.Remove(id);
        builderUI.conduitHoldableTiles.Remove(id);
        builderUI.conductableTile.Remove(id);
        builderUI.climableTiles.Remove(id);
        builderUI.interiorTiles.Remove(id);
        builderUI.exteriorTiles.Remove(id);
        builderUI.walkableTiles.Remove(id);
        builderUI.flyableTiles.Remove(id);
        builderUI.powerProducingTile.Remove(id);
        builderUI.demandableTile.Remove(id);
        builderUI.quickBuildTile.Remove(id);
        builderUI.simpleTile.Remove(id);
        builderUI.utilityTiles.Remove(id);
    }

    /// <summary>
    /// Adds the furniture id to one builderUI list per keyword in its tag section. Matching is by
    /// substring, so LARGESTORAGE also matches STORAGE and the item lands in both storage lists.
    /// Productive and channel values are parsed from comma-separated entries below.
    /// </summary>
    void addTags(int id, string tags)
    {
        if (tags.Contains("CLEARTAGS"))
            clearTags(id);
        if (tags.Contains("WALKABLE"))
            builderUI.walkableFurniture.Add(id);
        if (tags.Contains("UTILITY"))
            builderUI.utilityItems.Add(id);
        if (tags.Contains("CLIMB"))
            builderUI.climableTiles.Add(id);
        if (tags.Contains("LOCKABLE"))
            builderUI.clearanceFurniture.Add(id);
        if (tags.Contains("FLYABLE"))
            builderUI.flyableFurniture.Add(id);
        if (tags.Contains("INTERACTIVE"))
            builderUI.openableItems.Add(id);
        if (tags.Contains("SUIT"))
            builderUI.suitableFurniture.Add(id);
        if (tags.Contains("STORAGE"))
            builderUI.smallStorage.Add(id);
        if (tags.Contains("LARGESTORAGE"))
            builderUI.largeStorage.Add(id);
        if (tags.Contains("DYNAMIC"))
            builderUI.dynamicFurniture.Add(id);
        if (tags.Contains("SHIELDGENERATE"))
            builderUI.shieldGenerator.Add(id);
        if (tags.Contains("ENTRANCE"))
            builderUI.airlockEntrancefurniture.Add(id);
        if (tags.Contains("EXIT"))
            builderUI.airlockExitfurniture.Add(id);
        if (tags.Contains("SLEEP"))
            builderUI.sleepableFurniture.Add(id);
        if (tags.Contains("TABLE"))
            builderUI.tableFurniture.Add(id);
        if (tags.Contains("CHAIR"))
            builderUI.seatFurniture.Add(id);
        if (tags.Contains("REFINERY"))
            builderUI.refineryFurniture.Add(id);
        if (tags.Contains("RESEARCH"))
            builderUI.researchFurniture.Add(id);
        if (tags.Contains("HOLDFOOD"))
            builderUI.foodHoldingUnit.Add(id);
        if (tags.Contains("GOODFOOD"))
            builderUI.qualityFood.Add(id);
        if (tags.Contains("CREATEFOOD"))
            builderUI.foodUnits.Add(id);
        if (tags.Contains("NOROTATE"))
            builderUI.fixedRotation.Add(id);
        if (tags.Contains("OXYGEN"))
            builderUI.oxygenUnits.Add(id);
        if (tags.Contains("FIXEDZ"))
            builderUI.nonwallFurniture.Add(id);
        if (tags.Contains("ROOMSPLIT"))
            builderUI.bulkheadFurniture.Add(id);
        if (tags.Contains("AREASPLIT"))
            builderUI.doorFurniture.Add(id);
        if (tags.Contains("CUTOFF"))
            builderUI.cutoffWallItem.Add(id);
        if (tags.Contains("QUICK"))
            builderUI.quickBuildItem.Add(id);
        if (tags.Contains("LARGESCAFFOLD"))
            builderUI.largeScaffoldFurniture.Add(id);
        if (tags.Contains("OUTDOOR"))
            builderUI.outdoorFurniture.Add(id);

        // Appends one row to each parallel output list with defaults: credits 0, oxygen 0,
        // resource output -1, consumption -1, shield 0, rate 0.1 and type 0. outputIndex is that
        // new row, so the values written at outputIndex in each list belong to this item.
        if (tags.Contains("PRODUCTIVE"))
        {
            string[] tagSplit = tags.Split(',');
            int outputIndex = builderUI.outputType.Count;
            builderUI.productiveItem.Add(id);
            builderUI.creditOutput.Add(0);
            builderUI.oxygenOutput.Add(0);
            builderUI.resourceOutput.Add(-1);
            builderUI.resourceConsumption.Add(-1);
            builderUI.shieldpowerOutput.Add(0);
            builderUI.outputRate.Add(0.1f);
            builderUI.outputType.Add(0);
            // Each existing channel gets a 0 for the new row, keeping every channelOutput list as
            // long as outputType. loadChannelData pads channels added later in the same way.
            for (int c = 0; c < builderUI.channelOutput.Count; c++)
            {
                builderUI.channelOutput[c].Add(0);
            }
            for (int t = 0; t < tagSplit.Length; t++)
            {
                string tag = tagSplit[t];
                if (tag.Contains("CHANNEL:"))
                {
                    // Same id-to-position lookup as for tiles. Here an unmatched and out-of-range
                    // id is dropped without a log.
                    string channelText = tag.Substring(tag.IndexOf(':') + 1);
                    int channelID = -1;
                    int.TryParse(channelText, out channelID);
                    if (channelID != -1)
                    {
                        for (int c = 0; c < channels.Count; c++)
                        {
                            if (channels[c].id == channelID)
                            {
                                channelID = c;
                                break;
                            }
                        }
                    }
                    if (channelID != -1 && channelID < builderUI.channelFurniture.Count)
                        builderUI.channelFurniture[channelID].Add(id);
                }

                // Each value keeps its default unless the tag supplies another. A written 0, or -1
                // for the resource fields, cannot be told apart from a missing tag and leaves the
                // default.
                int value = 0;
                if (tag.Contains("CREDITOUTPUT:"))
                    int.TryParse(tag.Substring(tag.IndexOf(':') + 1), out value);
                if (value != 0)
                    builderUI.creditOutput[outputIndex] = value;

                value = -1;
                if (tag.Contains("RESOURCEOUTPUT:"))
                    int.TryParse(tag.Substring(tag.IndexOf(':') + 1), out value);
                if (value != -1)
                    builderUI.resourceOutput[outputIndex] = value;

                value = -1;
                if (tag.Contains("RESOURCECONSUMPTION:"))
                    int.TryParse(tag.Substring(tag.IndexOf(':') + 1), out value);
                if (value != -1)
                    builderUI.resourceConsumption[outputIndex] = value;

                value = 0;
                if (tag.Contains("SHIELDOUTPUT:"))
                    int.TryParse(tag.Substring(tag.IndexOf(':') + 1), out value);
                if (value != 0)
                    builderUI.shieldpowerOutput[outputIndex] = value;

                value = 0;
                if (tag.Contains("OXYGENOUTPUT:"))
                    int.TryParse(tag.Substring(tag.IndexOf(':') + 1), out value);
                if (value != 0)
                    builderUI.oxygenOutput[outputIndex] = value;

                float rate = 0f;
                if (tag.Contains("OUTPUTRATE:"))
                    float.TryParse(tag.Substring(tag.IndexOf(':') + 1), out rate);
                // Rates below 0.01 are raised to 0.01, so OUTPUTRATE:0.005 stores 0.01. A rate of
                // 0, or one that fails to parse, keeps the default 0.1.
                if (rate < 0.01f && rate != 0f)
                    rate = 0.01f;
                if (rate != 0f)
                    builderUI.outputRate[outputIndex] = rate;

                value = -1;
                if (tag.Contains("OUTPUTTYPE:"))
                    int.TryParse(tag.Substring(tag.IndexOf(':') + 1), out value);
                if (value != -1)
                    builderUI.outputType[outputIndex] = value;

                // "CHANNELOUTPUT:1:10" splits into "CHANNELOUTPUT", "1" and "10". Channel id 1 is
                // looked up by id in channels, and 10 is written to that channel's entry for this
                // item's row.
                if (tag.Contains("CHANNELOUTPUT:"))
                {
                    string[] outputSplit = tag.Split(':');
                    int channelID = -1;
                    value = 0;
                    if (outputSplit.Length > 2)
                    {
                        int.TryParse(outputSplit[1], out channelID);
                        int.TryParse(outputSplit[2], out value);
                        if (channelID != -1 && value != 0)
                        {
                            int channelIndex = -1;
                            for (int c = 0; c < channels.Count; c++)
                            {
                                if (channelID == channels[c].id)
                                {
                                    channelIndex = c;
                                    break;
                                }
                            }
                            if (channelIndex != -1 && channelIndex < builderUI.channelOutput.Count)
                            {
                                builderUI.channelOutput[channelIndex][outputIndex] = value;
                            }
                            else
                            {
                                Debug.LogError("!!! ERROR !!! Could not find a channel with this ID");
                                Debug.Log(channelIndex);
                                Debug.Log(channelID);
                                Debug.Log(builderUI.channelOutput.Count);
                            }
                        }
                        else
                        {
                            Debug.LogError("!!! ERROR !!! Could not determine channel output (make sure the format is correct, eg. CHANNELOUTPUT:1:10 (or output was set to 0)");
                        }
                    }
                    else
                    {
                        Debug.LogError("!!! ERROR !!! Could not determine channel output (make sure the format is correct, eg. CHANNELOUTPUT:1:10");
                    }
                }
            }
        }
        else if (tags.Contains("CHANNEL:"))
        {
            // Reached only without PRODUCTIVE, which makes this the only place CHANNELSTORAGE is
            // read; a productive item's channel membership comes from the loop above.
            string[] tagSplit = tags.Split(',');
            for (int t = 0; t < tagSplit.Length; t++)
            {
                if (tagSplit[t].Contains("CHANNEL:"))
                {
                    string[] channelSplit = tagSplit[t].Split(':');
                    int channelID = -1;
                    if (channelSplit.Length > 1)
                        int.TryParse(channelSplit[1], out channelID);
                    if (channelID != -1)
                    {
                        for (int c = 0; c < channels.Count; c++)
                        {
                            if (channels[c].id == channelID)
                            {
                                channelID = c;
                                break;
                            }
                        }
                    }
                    if (channelID != -1 && channelID < builderUI.channelFurniture.Count)
                    {
                        builderUI.channelFurniture[channelID].Add(id);
                    }
                    else
                    {
                        Debug.Log(builderUI.channelFurniture.Count);
                        Debug.Log(channelID);
                        Debug.Log("!!! ERROR !!! Could not determine channel to attribute to furniture, either formatting is wrong or the channel does not exist");
                    }
                }
                // "CHANNELSTORAGE:3:500" adds the item to channel 3's storage list and 500 to the
                // matching amount list, keeping the two aligned. The text "CHANNELSTORAGE:" does
                // not contain "CHANNEL:", so it is not also read as membership.
                if (tagSplit[t].Contains("CHANNELSTORAGE:"))
                {
                    string[] storageSplit = tagSplit[t].Split(':');
                    int channelID = -1;
                    int capacity = 0;
                    if (storageSplit.Length > 2)
                    {
                        int.TryParse(storageSplit[1], out channelID);
                        int.TryParse(storageSplit[2], out capacity);
                        if (channelID != -1)
                        {
                            for (int c = 0; c < channels.Count; c++)
                            {
                                if (channels[c].id == channelID)
                                {
                                    channelID = c;
                                    break;
                                }
                            }
                        }
                        // The bound check uses channelFurniture while the writes go to
                        // channelStorage. loadChannelData adds a row to both in the same step.
                        if (channelID != -1 && channelID < builderUI.channelFurniture.Count)
                        {
                            builderUI.channelStorage[channelID].Add(id);
                            builderUI.channelStorageAmount[channelID].Add(capacity);
                        }
                        else
                        {
                            Debug.Log("!!! ERROR !!! Could not determine channel to attribute to furniture, either formatting is wrong or the channel does not exist");
                        }
                    }
                    else
                    {
                        Debug.Log("!!! ERROR !!! Could not determine channel to attribute to furniture, either formatting is wrong or the channel does not exist");
                    }
                }
            }
        }
    }

    /// <summary>
    /// Replaces the tile's recipe only when the section contains RECIPE:. Otherwise any recipe set
    /// by the base tables stays.
    /// </summary>
    void addTileRecipe(int id, string chunk)
    {
        if (!chunk.Contains("RECIPE:"))
            return;
        builderUI.tileRecipes[id] = parseRecipe(chunk);
    }

    /// <summary>
    /// Same as addTileRecipe, for builderUI.itemRecipes.
    /// </summary>
    void addRecipe(int id, string chunk)
    {
        if (!chunk.Contains("RECIPE:"))
            return;
        builderUI.itemRecipes[id] = parseRecipe(chunk);
    }

    /// <summary>
    /// Turns "RECIPE:0,5,0,2" into (resource index, amount) pairs for positive amounts only, here
    /// (1,5) and (3,2). A value's position in the list is its resource index, and unreadable values
    /// count as 0 and are left out.
    /// </summary>
    List<Vector2Int> parseRecipe(string chunk)
    {
        chunk = chunk.Replace(" ", string.Empty).Replace("RECIPE:", string.Empty).Replace("{", string.Empty).Replace("}", string.Empty).Replace("\r\n", string.Empty).Replace("\n", string.Empty).Replace("\r", string.Empty).Replace(System.Environment.NewLine, string.Empty);
        string[] amountSplit = chunk.Split(',');
        int[] amounts = new int[amountSplit.Length];
        for (int i = 0; i < amountSplit.Length; i++)
        {
            int.TryParse(amountSplit[i], out amounts[i]);
        }
        List<Vector2Int> recipe = new List<Vector2Int>();
        for (int resource = 0; resource < amounts.Length; resource++)
        {
            if (amounts[resource] > 0)
                recipe.Add(new Vector2Int(resource, amounts[resource]));
        }
        return recipe;
    }

    /// <summary>
    /// Runs the whole startup load as a coroutine so the loading text can refresh between steps.
    /// Game time stays at 0 until the end, which is why each timed wait uses
    /// WaitForSecondsRealtime; a scaled wait would not finish while the time scale is 0.
    /// </summary>
    IEnumerator loadSpriteSheets()
    {
        Time.timeScale = 0f;

        if (screen != null)
        {
            screen.color = Color.black;
            screen.gameObject.SetActive(true);
        }

        yield return new WaitForSecondsRealtime(0.05f);
        loadText.text = "initialising assets...";

        // Clearing channels here lets setOriginalChannels place the built-in channels at positions
        // 0 to 6.
        channels.Clear();
        conflictedTile.Clear();
        resolvedTile.Clear();
        loadedTileID.Clear();
        conflictedID.Clear();
        resolvedID.Clear();
        playerBuilder.modJob.Clear();
        playerBuilder.modJobInput.Clear();
        playerBuilder.modJobConditions.Clear();
        playerBuilder.modJobStats.Clear();
        playerBuilder.modJobFinish.Clear();

        loadText.text = "setting research tree...";
        yield return new WaitForSecondsRealtime(0.05f);
        // The base tables are built in this order before any mod is read, so mod files add to or
        // overwrite those defaults.
        builderUI.initialiseResearch();

        loadText.text = "setting construction behaviours...";
        yield return new WaitForSecondsRealtime(0.05f);
        builderUI.initialiseCategories();

        loadText.text = "setting item tags...";
        yield return new WaitForSecondsRealtime(0.05f);
        builderUI.initialiseFurnitureStats();

        loadText.text = "setting item behaviours...";
        yield return new WaitForSecondsRealtime(0.05f);
        furniture.createFurniture();

        loadText.text = "setting useable tags...";
        yield return new WaitForSecondsRealtime(0.05f);
        builderUI.initialiseTags();

        loadText.text = "setting tile behaviours...";
        yield return new WaitForSecondsRealtime(0.05f);
        builderUI.initialiseTileStats();

        loadText.text = "organising static spritesheets...";
        yield return new WaitForSecondsRealtime(0.05f);
        sprites.loadOriginalSprites();

        loadText.text = "setting main channels...";
        yield return new WaitForSecondsRealtime(0.05f);
        // Built-in channels go in before mods are read, so channels from mod channelData files are
        // appended after them.
        setOriginalChannels();

        spriteSheets.Clear();

        loadText.text = "organising animated spritesheets...";
        yield return new WaitForSecondsRealtime(0.05f);
        // Each furniture id from 0 to 255 gets six clip slots, filled from Resources files named
        // "{id}_{clip}" under Sprites/furniture. An id with no such files gets empty arrays, which
        // PlayAnimation treats as nothing to play.
        for (int id = 0; id < 256; id++)
        {
            spriteSheets.Add(new List<Sprite[]>());
            for (int clip = 0; clip < clipNames.Count; clip++)
            {
                Sprite[] sprs = Resources.LoadAll<Sprite>("Sprites/furniture/" + id.ToString() + "_" + clip.ToString());
                spriteSheets[id].Add(sprs);
            }
        }

        //MOD CHECKS
        loadText.text = "checking for mods...";
        yield return new WaitForSecondsRealtime(0.05f);
        // Mods come from the subfolders of "mods" under the persistent data path, then from each
        // subfolder of every installed mod.io mod directory. They load in that order, so a later
        // mod can move, overwrite or clear data from an earlier one.
        string dataPath = Path.Combine(Application.persistentDataPath, "mods");
        List<string> validDirectories = new List<string>();
        if (Directory.Exists(dataPath))
        {
            string[] directories = Directory.GetDirectories(dataPath);
            for (int i = 0; i < directories.Length; i++)
            {
                validDirectories.Add(directories[i]);
            }
        }

        List<string> moddioDirectories = ModIO.ModManager.GetInstalledModDirectories(true);
        for (int i = 0; i < moddioDirectories.Count; i++)
        {
            string[] directories = Directory.GetDirectories(moddioDirectories[i]);
            for(int j = 0; j < directories.Length; j++)
            {
                validDirectories.Add(directories[j]);
            }
        }

        for (int mod = 0; mod < validDirectories.Count; mod++)
        {
            Debug.Log("checking mod " + mod);
            // Only the first channelData file is read. Channels load before tiles and furniture
            // because their CHANNEL tags look ids up in channels.
            string channelPath = Path.Combine(validDirectories[mod], "channels");
            if (Directory.Exists(channelPath))
            {
                string[] channelStat = Directory.GetFiles(channelPath, "channelData*");
                if (channelStat.Length > 0)
                {
                    if (File.Exists(channelStat[0]))
                    {
                        string channelChunk = File.ReadAllText(channelStat[0]);
                        loadChannelData(channelChunk);
                    }
                }
                // Icon files named icon_{id} are loaded only when an id can be read, but each
                // sprite is appended to channelIcons. Its position therefore follows loading
                // order, not the parsed id.
                string[] channelIcons = Directory.GetFiles(channelPath, "icon_*");
                for (int i = 0; i < channelIcons.Length; i++)
                {
                    int iconID = -1;
                    string[] iconName = channelIcons[i].Split('.');
                    string[] iconSplit = iconName[0].Split('_');
                    if (iconSplit.Length > 1)
                    {
                        int.TryParse(iconSplit[1], out iconID);
                    }
                    else
                    {
                        Debug.LogError("!!! ERROR !!! Could not determine channel ID from icon_ name");
                    }
                    if (iconID != -1)
                    {
                        byte[] iconChunk = File.ReadAllBytes(channelIcons[i]);
                        // The 1x1 size is only a starting value; LoadImage resizes the texture to
                        // the image it reads.
                        Texture2D icon = new Texture2D(1, 1);
                        icon.filterMode = FilterMode.Point;

                        icon.LoadImage(iconChunk);

                        Sprite addedIcon = Sprite.Create(icon, new Rect(0, 0, icon.width, icon.height), new Vector2(0.5f, 0.5f), 100);
                        sprites.channelIcons.Add(addedIcon);
                    }
                    else
                    {
                        Debug.LogError("!!! ERROR !!! Could not determine channel ID from icon_ name");
                    }
                }
            }
            //TILES
            string tDataPath = Path.Combine(validDirectories[mod], "tiles");
            if (Directory.Exists(tDataPath))
            {
                // Tile stats load before the sheets so that sheet file ids can go through the
                // remapping the stats create.
                string[] tileStats = Directory.GetFiles(tDataPath, "tileStats*");
                if (tileStats.Length > 0)
                    addTileData(tileStats[0]);

                string[] tileSheets = Directory.GetFiles(tDataPath, "tile_*");
                // Roof files are only counted in the progress total here.
                string[] tileRoofs = Directory.GetFiles(tDataPath, "roof_*");
                for (int i = 0; i < tileSheets.Length; i++)
                {
                    if (loadText != null)
                    {
                        loadText.text = "tiles " + mod + "/" + validDirectories.Count + " " + i + "/" + (tileSheets.Length + tileRoofs.Length);
                    }

                    // Yielding one frame per sheet lets the progress text draw.
                    yield return null;

                    int tileID = -1;
                    // A name like "tile_12_100_200_32.png" gives id 12, frames 100 wide and 200
                    // high, and 32 pixels per unit. Without the size fields, the defaults 100, 200
                    // and 32 apply.
                    string tileName = Path.GetFileName(tileSheets[i]);
                    if (tileName.Contains("."))
                        tileName = tileName.Split('.')[0];
                    if (tileName.Split('_').Length > 1)
                    {
                        int.TryParse(tileName.Split('_')[1], out tileID);
                    }
                    if (tileID != -1 && tileID < 256)
                    {
                        // The sheet is stored under the slot the tile moved to in this mod's
                        // tileStats.
                        if (conflictedTile.Contains(tileID))
                        {
                            tileID = resolvedTile[conflictedTile.IndexOf(tileID)];
                        }
                        int spriteWidth = 100;
                        int spriteHeight = 200;
                        float pixelsPerUnit = 32;
                        string[] nameSplit = tileName.Split('_');
                        if (nameSplit.Length > 3)
                        {
                            int.TryParse(nameSplit[2], out spriteWidth);
                            int.TryParse(nameSplit[3], out spriteHeight);
                            if (nameSplit.Length > 4)
                            {
                                float.TryParse(nameSplit[4], out pixelsPerUnit);
                            }
                        }
                        int bulkYOffset = 0;
                        int yMul = 1;

                        //Split and add the spritesheet to the tile
                        byte[] imageChunk = File.ReadAllBytes(tileSheets[i]);
                        Texture2D tileTex = new Texture2D(1, 1);
                        tileTex.filterMode = FilterMode.Point;
                        tileTex.LoadImage(imageChunk);
                        // Slicing walks left to right along rows from the top of the image. On a
                        // 300 pixel wide sheet with 100 pixel frames, the row wraps at the fourth
                        // frame because 300 < 100*3+3. The next row starts at x 0 and y = height -
                        // 2 * frame height. If the image runs out of rows, the loop stops and the
                        // remaining slots of the 140 stay null.
                        Sprite[] slicedSprites = new Sprite[140];
                        for (int s = 0; s < 140; s++)
                        {
                            if (tileTex.width < spriteWidth * bulkYOffset + bulkYOffset)
                            {
                                bulkYOffset = 0;
                                yMul++;
                            }
                            if (tileTex.height - spriteHeight * yMul < 0)
                            {
                                Debug.LogError("!!! INVALID SPRITESHEET !!!" + Environment.NewLine + "The Height or Width of the spritesheet is too small and cannot contain the number of sprites it's trying to produce");
                                break;
                            }
                            slicedSprites[s] = Sprite.Create(tileTex, new Rect(spriteWidth * bulkYOffset, tileTex.height - spriteHeight * yMul, spriteWidth, spriteHeight), new Vector2(0.5f, 0.5f), pixelsPerUnit);
                            bulkYOffset++;
                        }

                        // The whole 140-entry array replaces sprites.tilesheet for that tile.
                        sprites.tilesheet[tileID] = slicedSprites;
                    }
                    else
                    {
                        Debug.LogError("!!! TILE SHEET UNRECOGNISED !!!" + Environment.NewLine + "Could not determine the tile spritesheet's id from the file name");
                    }
                    if (loadText != null)
                    {
                        loadText.text = "tiles " + mod + "/" + validDirectories.Count + " " + (i + 1) + "/" + (tileSheets.Length + tileRoofs.Length);
                    }
                }
                // Wall sheets named "simple_{id}_…" are sliced the same way into 20 frames and
                // also replace sprites.tilesheet for the tile.
                string[] wallSheets = Directory.GetFiles(tDataPath, "simple_*");
                for (int i = 0; i < wallSheets.Length; i++)
                {
                    if (loadText != null)
                    {
                        loadText.text = "wall " + mod + "/" + validDirectories.Count + " " + i + "/" + wallSheets.Length;
                    }

                    yield return null;

                    int tileID = -1;
                    string tileName = Path.GetFileName(wallSheets[i]);
                    if (tileName.Contains("."))
                        tileName = tileName.Split('.')[0];
                    if (tileName.Split('_').Length > 1)
                    {
                        int.TryParse(tileName.Split('_')[1], out tileID);
                    }
                    if (tileID != -1 && tileID < 256)
                    {
                        // ovID keeps the id as written in the mod, because the optional
                        // {id}_wall.png and {id}_floor.png icons are named by it, while tileID may
                        // point at the moved slot.
                        int ovID = tileID;
                        if (conflictedTile.Contains(tileID))
                        {
                            tileID = resolvedTile[conflictedTile.IndexOf(tileID)];
                        }
                        int spriteWidth = 100;
                        int spriteHeight = 200;
                        float pixelsPerUnit = 32;
                        string[] nameSplit = tileName.Split('_');
                        if (nameSplit.Length > 3)
                        {
                            int.TryParse(nameSplit[2], out spriteWidth);
                            int.TryParse(nameSplit[3], out spriteHeight);
                            if (nameSplit.Length > 4)
                            {
                                float.TryParse(nameSplit[4], out pixelsPerUnit);
                            }
                        }
                        int bulkYOffset = 0;
                        int yMul = 1;

                        //Split and add the spritesheet to the tile
                        byte[] imageChunk = File.ReadAllBytes(wallSheets[i]);
                        Texture2D tileTex = new Texture2D(1, 1);
                        tileTex.filterMode = FilterMode.Point;
                        tileTex.LoadImage(imageChunk);
                        Sprite[] slicedSprites = new Sprite[20];
                        for (int s = 0; s < 20; s++)
                        {
                            if (tileTex.width < spriteWidth * bulkYOffset + bulkYOffset)
                            {
                                bulkYOffset = 0;
                                yMul++;
                            }
                            if (tileTex.height - spriteHeight * yMul < 0)
                            {
                                Debug.LogError("!!! INVALID SPRITESHEET !!!" + Environment.NewLine + "The Height or Width of the spritesheet is too small and cannot contain the number of sprites it's trying to produce");
                                break;
                            }
                            slicedSprites[s] = Sprite.Create(tileTex, new Rect(spriteWidth * bulkYOffset, tileTex.height - spriteHeight * yMul, spriteWidth, spriteHeight), new Vector2(0.5f, 0.5f), pixelsPerUnit);
                            bulkYOffset++;
                        }

                        string wallFileName = Path.Combine(tDataPath, ovID.ToString() + "_wall.png");
                        if (File.Exists(wallFileName))
                        {
                            byte[] iconChunk = File.ReadAllBytes(wallFileName);
                            Texture2D icon = new Texture2D(1, 1);
                            icon.filterMode = FilterMode.Point;

                            icon.LoadImage(iconChunk);

                            Sprite addedIcon = Sprite.Create(icon, new Rect(0, 0, icon.width, icon.height), new Vector2(0.5f, 0.5f), pixelsPerUnit);
                            sprites.wallIcons[tileID] = addedIcon;
                        }
                        else
                        {
                            // Without a wall icon file the first frame is used, and without a
                            // floor icon the third frame.
                            sprites.wallIcons[tileID] = slicedSprites[0];
                        }
                        string tileIconName = Path.Combine(tDataPath, ovID.ToString() + "_floor.png");
                        if (File.Exists(tileIconName))
                        {
                            byte[] iconChunk = File.ReadAllBytes(tileIconName);
                            Texture2D icon = new Texture2D(1, 1);
                            icon.filterMode = FilterMode.Point;

                            icon.LoadImage(iconChunk);

                            Sprite addedIcon = Sprite.Create(icon, new Rect(0, 0, icon.width, icon.height), new Vector2(0.5f, 0.5f), pixelsPerUnit);
                            sprites.tileIcons[tileID] = addedIcon;
                        }
                        else
                        {
                            sprites.tileIcons[tileID] = slicedSprites[2];
                        }

                        sprites.tilesheet[tileID] = slicedSprites;
                    }
                    else
                    {
                        Debug.LogError("!!! TILE SHEET UNRECOGNISED !!!" + Environment.NewLine + "Could not determine the wall spritesheet's id from the file name");
                    }
                    if (loadText != null)
                    {
                        loadText.text = "wall " + mod + "/" + validDirectories.Count + " " + (i + 1) + "/" + wallSheets.Length;
                    }
                }
            }
            yield return null;

            //FURNITURE
            string fDataPath = Path.Combine(validDirectories[mod], "furniture");
            if (Directory.Exists(fDataPath))
            {
                // Furniture stats load before slicing, since the slicer reads the conflictedID
                // pairs they create.
                string[] furnitureStats = Directory.GetFiles(fDataPath, "furnitureStats*");
                if (furnitureStats.Length > 0)
                {
                    if (loadText != null)
                    {
                        loadText.text = "loading furniture stats";
                    }

                    yield return null;
                    loadFurnitureStats(furnitureStats[0]);
                }
                loadText.text = "slicing furniture sprite sheets";
                // Sprite files are named by the mod's own id ("{id}_{clip}…") but stored under
                // actId, the slot that id moved to. One frame is yielded per id, so this step
                // takes at least 256 frames for each mod with a furniture folder.
                for (int id = 0; id < 256; id++)
                {
                    int actId = id;
                    if (conflictedID.Contains(actId))
                    {
                        actId = resolvedID[conflictedID.IndexOf(actId)];
                    }
                    for (int clip = 0; clip < clipNames.Count; clip++)
                    {
                        string fileChunk = string.Empty;
                        string fileName = id.ToString() + "_" + clip.ToString();
                        // The pattern "{id}_{clip}*" takes the first matching file.
                        // "3_1_64_64_32.png" gives the use clip of id 3 with 64x64 frames at 32
                        // pixels per unit.
                        string[] relevantFiles = Directory.GetFiles(fDataPath, fileName + "*");
                        if (relevantFiles.Length > 0)
                        {
                            fileChunk = relevantFiles[0];
                            byte[] imageChunk = File.ReadAllBytes(fileChunk);

                            fileName = Path.GetFileName(fileChunk);
                            if (fileName.Contains("."))
                            {
                                string[] cSplit = fileName.Split('.');
                                fileName = cSplit[0];
                            }

                            int spriteWidth = 100;
                            int spriteHeight = 200;
                            float pixelsPerUnit = 32;
                            string[] nameSplit = fileName.Split('_');
                            if (nameSplit.Length > 3)
                            {
                                int.TryParse(nameSplit[2], out spriteWidth);
                                int.TryParse(nameSplit[3], out spriteHeight);
                                if (nameSplit.Length > 4)
                                {
                                    float.TryParse(nameSplit[4], out pixelsPerUnit);
                                }
                            }
                            else
                            {
                                Debug.LogError("!!! INCORRECT FILE NAME !!!" + Environment.NewLine + "Could not determine dimensions of the sprites according to file name, using default 100x200 dimensions. This is likely happeneing because the file name hasn't been formatted correctly, eg 1_0_100_200");
                            }
                            // A zero size would divide by zero when the frames are counted below,
                            // so it falls back to the default.
                            if (spriteWidth == 0)
                            {
                                spriteWidth = 100;
                                Debug.LogError("!!! CANNOT SET DIMENSION TO ZERO !!!" + Environment.NewLine + "You cannot set the X dimension of your sprites to zero (perhaps you've formatted incorectly?) using default 100");
                            }
                            if (spriteHeight == 0)
                            {
                                spriteHeight = 200;
                                Debug.LogError("!!! CANNOT SET DIMENSION TO ZERO !!!" + Environment.NewLine + "You cannot set the Y dimension of your sprites to zero (perhaps you've formatted incorectly?) using default 200");
                            }

                            Texture2D tempTex = new Texture2D(1, 1);
                            tempTex.LoadImage(imageChunk);
                            tempTex.filterMode = FilterMode.Point;

                            dimensions[actId] = new Vector2Int(spriteWidth, spriteHeight);
                            int bulkYOffset = 0;
                            int yMul = 1;
                            // Only whole frames count: a 400x400 image with 100x200 frames gives 4
                            // * 2 = 8. Integer division drops partial frames at the right and
                            // bottom edges.
                            int totalSprites = tempTex.width / dimensions[actId].x * (tempTex.height / dimensions[actId].y);


                            Sprite[] slicedSprites = new Sprite[totalSprites];

                            for (int i = 0; i < totalSprites; i++)
                            {
                                if (tempTex.width < dimensions[actId].x * bulkYOffset + bulkYOffset)
                                {
                                    bulkYOffset = 0;
                                    yMul++;
                                }
                                if (tempTex.height - dimensions[actId].y * yMul < 0)
                                {
                                    Debug.LogError("!!! INVALID SPRITESHEET !!!" + Environment.NewLine + "The Height or Width of the spritesheet is too small and cannot contain the number of sprites it's trying to produce");
                                    break;
                                }
                                slicedSprites[i] = Sprite.Create(tempTex, new Rect(dimensions[actId].x * bulkYOffset, tempTex.height - dimensions[actId].y * yMul, dimensions[actId].x, dimensions[actId].y), new Vector2(0.5f, 0.5f), pixelsPerUnit);
                                bulkYOffset++;
                            }
                            // The clip gets a fresh array sized to the new sheet, so a mod sheet
                            // shorter than the built-in one leaves no old frames behind.
                            spriteSheets[actId][clip] = new Sprite[slicedSprites.Length];
                            // The icon comes from {id}_icon.png if present. Otherwise it is frame
                            // 2 of this clip, or the last frame if there are fewer than three. It
                            // is reassigned for each clip found, so without an icon file the last
                            // loaded clip decides.
                            string iconPath = Path.Combine(fDataPath, id.ToString() + "_icon.png");
                            if (File.Exists(iconPath))
                            {
                                byte[] iconChunk = File.ReadAllBytes(iconPath);
                                Texture2D icon = new Texture2D(1, 1);
                                icon.LoadImage(iconChunk);
                                icon.filterMode = FilterMode.Point;

                                Sprite addedIcon = Sprite.Create(icon, new Rect(0, 0, icon.width, icon.height), new Vector2(0.5f, 0.5f), pixelsPerUnit);
                                sprites.furnIcons[actId] = addedIcon;
                            }
                            else
                            {
                                if (slicedSprites.Length > 0)
                                    sprites.furnIcons[actId] = slicedSprites[Math.Min(2, slicedSprites.Length - 1)];
                            }
                            for (int i = 0; i < slicedSprites.Length; i++)
                            {
                                spriteSheets[actId][clip][i] = slicedSprites[i];
                            }
                        }
                    }
                    if (loadText != null)
                    {
                        loadText.text = "furniture " + (mod + 1) + "/" + validDirectories.Count + " " + id + "%";
                    }

                    yield return null;
                }
            }

            //CONSTRUCTIONMENU
            string[] constructionLists = Directory.GetFiles(validDirectories[mod], "constructionList*");
            // Only the first constructionList file in the mod's root folder is read. It comes
            // after tiles and furniture so its ids can be remapped.
            if (constructionLists.Length > 0)
            {
                if (loadText != null)
                {
                    loadText.text = "loading construction list";
                }

                yield return null;
                loadCategories(constructionLists[0]);
            }

            //JOBLIST
            fDataPath = Path.Combine(validDirectories[mod], "jobs");
            // Jobs from every mod go into the same playerBuilder lists, in mod order.
            if (Directory.Exists(fDataPath))
            {
                if (loadText != null)
                {
                    loadText.text = "loading custom jobs";
                }

                yield return null;

                // Each job_ file has the form "{conditions} metrics {finish}". All spaces are
                // removed, then the first {…}, the last {…} and the text between them become the
                // three parts.
                string[] jobs = Directory.GetFiles(fDataPath, "job_*");
                for (int i = 0; i < jobs.Length; i++)
                {
                    string mJobText = File.ReadAllText(jobs[i]);
                    mJobText = mJobText.Replace("\r\n", string.Empty).Replace("\n", string.Empty).Replace("\r", string.Empty).Replace(" ", string.Empty).Replace(System.Environment.NewLine, string.Empty);
                    mJobText = mJobText.Replace("/*", "$").Replace("*/", "@");
                    while (mJobText.Contains("$") && mJobText.Contains("@"))
                    {
                        int cstart = mJobText.IndexOf('$');
                        int cend = mJobText.IndexOf('@', cstart) - cstart + 1;
                        if (cstart != -1 && cend > 0)
                        {
                            mJobText = mJobText.Remove(cstart, cend);
                        }
                        else
                        {
                            mJobText = mJobText.Replace("$", string.Empty).Replace("@", string.Empty);
                        }
                    }
                    mJobText = mJobText.Trim();
                    // For "{INPUT:3}ROLE:2;LENGTH:5{DONE}", the conditions are "INPUT:3", the
                    // metrics "ROLE:2;LENGTH:5" and the finish "DONE". The layout expects two
                    // separate brace pairs.
                    string modJobCon = mJobText.Substring(mJobText.IndexOf('{'), mJobText.IndexOf('}') - mJobText.IndexOf('{'));
                    string modJobFin = mJobText.Substring(mJobText.LastIndexOf('{'), mJobText.LastIndexOf('}') - mJobText.LastIndexOf('{'));
                    string modJobMet = mJobText.Substring(mJobText.IndexOf('}'), mJobText.LastIndexOf('{') - mJobText.IndexOf('}'));
                    modJobCon = modJobCon.Replace("{", string.Empty).Replace("}", string.Empty).Trim();
                    modJobFin = modJobFin.Replace("{", string.Empty).Replace("}", string.Empty).Trim();
                    modJobMet = modJobMet.Replace("{", string.Empty).Replace("}", string.Empty).Trim();

                    // Metrics are separated by ';', each as KEY:value.
                    string[] modJobMetrSplit = modJobMet.Split(';');

                    //Metrics
                    cord modJobCord = new cord(0, 0, 0);
                    // Defaults apply for any metric not given: role 0, length 1, indexes 0, no
                    // credits, not indoors, no input channel (-1) and all 20 resource amounts 0.
                    int modJobRole = 0;
                    int modJobLength = 1;
                    int modJobIndex1 = 0;
                    int modJobIndex2 = 0;
                    int modJobCredits = 0;
                    bool isInside = false;
                    int modJobChan = 0;
                    int modInputChannel = -1;
                    int[] modJobResoruces = new int[20];

                    // Keys are checked in a fixed else-if order, so a metric containing more than
                    // one key is read as the first match. CORD:1,2,0 sets the coordinate only with
                    // exactly three values. RESOURCES needs exactly 20 values, one per resource
                    // index, or it is logged and ignored.
                    for (int t = 0; t < modJobMetrSplit.Length; t++)
                    {
                        if (modJobMetrSplit[t].Contains("CORD:"))
                        {
                            string[] cordSplit = modJobMetrSplit[t].Substring(modJobMetrSplit[t].IndexOf(':') + 1, modJobMetrSplit[t].Length - modJobMetrSplit[t].IndexOf(':') - 1).Replace(" ", string.Empty).Trim().Split(',');
                            if (cordSplit.Length == 3) 
                            {
                                int cX = 0;
                                int cY = 0;
                                int cZ = 0;
                                int.TryParse(cordSplit[0], out cX);
                                int.TryParse(cordSplit[1], out cY);
                                int.TryParse(cordSplit[2], out cZ);
                                modJobCord = new cord(cX, cY, cZ);
                            }
                        }
                        else if (modJobMetrSplit[t].Contains("ROLE:"))
                        {
                            string iRole = modJobMetrSplit[t].Substring(modJobMetrSplit[t].IndexOf(':') + 1, modJobMetrSplit[t].Length - modJobMetrSplit[t].IndexOf(':') - 1).Replace(" ", string.Empty).Trim();
                            int.TryParse(iRole, out modJobRole);
                        }
                        else if (modJobMetrSplit[t].Contains("LENGTH:"))
                        {
                            string jLength = modJobMetrSplit[t].Substring(modJobMetrSplit[t].IndexOf(':') + 1, modJobMetrSplit[t].Length - modJobMetrSplit[t].IndexOf(':') - 1).Replace(" ", string.Empty).Trim();
                            int.TryParse(jLength, out modJobLength);
                        }
                        else if (modJobMetrSplit[t].Contains("INDEX1:"))
                        {
                            string jIndex1 = modJobMetrSplit[t].Substring(modJobMetrSplit[t].IndexOf(':') + 1, modJobMetrSplit[t].Length - modJobMetrSplit[t].IndexOf(':') - 1).Replace(" ", string.Empty).Trim();
                            int.TryParse(jIndex1, out modJobIndex1);
                        }
                        else if (modJobMetrSplit[t].Contains("INDEX2:"))
                        {
                            string jIndex2 = modJobMetrSplit[t].Substring(modJobMetrSplit[t].IndexOf(':') + 1, modJobMetrSplit[t].Length - modJobMetrSplit[t].IndexOf(':') - 1).Replace(" ", string.Empty).Trim();
                            int.TryParse(jIndex2, out modJobIndex2);
                        }
                        else if (modJobMetrSplit[t].Contains("CREDITS:"))
                        {
                            string iCredits = modJobMetrSplit[t].Substring(modJobMetrSplit[t].IndexOf(':') + 1, modJobMetrSplit[t].Length - modJobMetrSplit[t].IndexOf(':') - 1).Replace(" ", string.Empty).Trim();
                            int.TryParse(iCredits, out modJobCredits);
                        }
                        else if (modJobMetrSplit[t].Contains("RESOURCES:"))
                        {
                            string[] iRes = modJobMetrSplit[t].Substring(modJobMetrSplit[t].IndexOf(':') + 1, modJobMetrSplit[t].Length - modJobMetrSplit[t].IndexOf(':') - 1).Replace(" ", string.Empty).Trim().Split(',');
                            if (iRes.Length == 20)
                            {
                                for (int r = 0; r < 20; r++)
                                {
                                    int.TryParse(iRes[r], out modJobResoruces[r]);
                                }
                            }
                            else
                            {
                                Debug.LogError("!!! ERROR !!! Failed to load mod job resources, the number of resources does not equal 20");
                            }
                        }
                        else if (modJobMetrSplit[t].Contains("INDOORS"))
                        {
                            isInside = true;
                        }
                    }

                    string[] modJobConSplit = modJobCon.Split(';');
                    // Only the first INPUT: entry is read. Its number becomes the job's input
                    // channel.
                    for (int st = 0; st < modJobConSplit.Length; st++)
                    {
                        if (modJobConSplit[st].Contains("INPUT:"))
                        {
                            try
                            {
                                string inc = modJobConSplit[st].Substring(modJobConSplit[st].IndexOf(':') + 1, modJobConSplit[st].Length - modJobConSplit[st].IndexOf(':') - 1).Replace(" ", string.Empty).Trim();
                                int.TryParse(inc, out modInputChannel);
                            }
                            catch (Exception)
                            {
                                Debug.Log("failed to load input for job " + Path.GetFileName(jobs[i]));
                            }
                            break;
                        }
                    }

                    // The job's index is the current count of modJob, and the five modJob lists
                    // are appended together, so index i in each describes the same job. The raw
                    // metric, condition and finish strings are kept alongside the job.
                    job modJ = new job(modJobCord, modJobRole, modJobLength, modJobIndex1, modJobIndex2, modJobChan, playerBuilder.modJob.Count, isInside, modJobCredits, modJobResoruces);

                    playerBuilder.modJob.Add(modJ);
                    playerBuilder.modJobInput.Add(modInputChannel);
                    playerBuilder.modJobStats.Add(modJobMet);
                    playerBuilder.modJobConditions.Add(modJobCon);
                    playerBuilder.modJobFinish.Add(modJobFin);
                }
            }
        }

        // Channel arrays are sized only after every mod's channelData is read, since their length
        // is the final channel count.
        createChannels();
        inventory.initialiseResources();
        builderUI.self.createBuildSlots();

        // Game time resumes only now, after all mod data is in place.
        Time.timeScale = 1f;
        builderUI.self.setSpeed(1);

        locHandler.translateUI();
        playerBuilder.self.startLoadSequence();
    }

    /// <summary>
    /// Allocates the per-channel arrays in playerBuilder and builderUI.channelRecipes with one
    /// entry per loaded channel, fills each with empty lists, and copies names, units and colours
    /// across. Position i in each array is channels[i]. playerBuilder.channelID gets a 32 x 64 x 64
    /// grid per channel.
    /// </summary>
    public void createChannels()
    {
        playerBuilder.channels = new List<List<cord>>[channels.Count];
        playerBuilder.self.channelUtilityPaths = new List<List<cord>>[channels.Count];
        playerBuilder.self.channelUtilityNodes = new List<cord>[channels.Count];
        playerBuilder.self.channelUtilityJobNodes = new List<cord>[channels.Count];
        playerBuilder.self.channelUtilityRemoveNodes = new List<cord>[channels.Count];
        playerBuilder.channelID = new int[32, 64, 64, channels.Count];
        playerBuilder.channelAmount = new List<int>[channels.Count];
        playerBuilder.channelMax = new List<int>[channels.Count];
        playerBuilder.channelName = new string[channels.Count];
        playerBuilder.channelUnitName = new string[channels.Count];
        playerBuilder.channelColor = new Color[channels.Count];
        builderUI.channelRecipes = new List<Vector2Int>[channels.Count];

        //Set some of the original channel recipes
        builderUI.channelRecipes[1] = new List<Vector2Int> { new Vector2Int(10, 1) };
        // Built-in channels 1 to 6 each get a recipe of one unit of a single resource index. These
        // fixed positions need at least seven channels, which setOriginalChannels provides.
        builderUI.channelRecipes[2] = new List<Vector2Int> { new Vector2Int(7, 1) };
        builderUI.channelRecipes[3] = new List<Vector2Int> { new Vector2Int(16, 1) };
        builderUI.channelRecipes[4] = new List<Vector2Int> { new Vector2Int(16, 1) };
        builderUI.channelRecipes[5] = new List<Vector2Int> { new Vector2Int(16, 1) };
        builderUI.channelRecipes[6] = new List<Vector2Int> { new Vector2Int(15, 1) };

        for (int i = 0; i < playerBuilder.channels.Length; i++)
        {
            playerBuilder.channels[i] = new List<List<cord>>();
            playerBuilder.self.channelUtilityPaths[i] = new List<List<cord>>();
            playerBuilder.self.channelUtilityNodes[i] = new List<cord>();
            playerBuilder.self.channelUtilityJobNodes[i] = new List<cord>();
            playerBuilder.self.channelUtilityRemoveNodes[i] = new List<cord>();
            playerBuilder.channelAmount[i] = new List<int>();
            playerBuilder.channelMax[i] = new List<int>();
            // Channels without a fixed recipe, mod channels included, get an empty recipe rather
            // than null.
            if (builderUI.channelRecipes[i] == null)
                builderUI.channelRecipes[i] = new List<Vector2Int>();
        }
        for (int i = 0; i < channels.Count; i++)
        {
            playerBuilder.channelName[i] = channels[i].channelName;
            playerBuilder.channelUnitName[i] = channels[i].unitName;
            playerBuilder.channelColor[i] = channels[i].color;
        }
    }

    /// <summary>
    /// Reads channel definitions of the form "{CHANNEL:7,Steam,Litres}" (id, name, unit). Each
    /// accepted channel is appended to channels in yellow and gets a new row in builderUI's channel
    /// output, furniture, tile, storage and storage amount lists. Mod channels therefore sit after
    /// the built-in ones at matching positions.
    /// </summary>
    void loadChannelData(string stats)
    {
        stats = stats.Replace("\r\n", string.Empty).Replace("\n", string.Empty).Replace("\r", string.Empty).Replace(System.Environment.NewLine, string.Empty);
        stats = stats.Replace("/*", "$").Replace("*/", "@");
        while (stats.Contains("$") && stats.Contains("@"))
        {
            int cstart = stats.IndexOf('$');
            int cend = stats.IndexOf('@', cstart) - cstart + 1;
            if (cstart != -1 && cend > 0)
            {
                stats = stats.Remove(cstart, cend);
            }
            else
            {
                stats = stats.Replace("$", string.Empty).Replace("@", string.Empty);
            }
        }
        // Closing braces are dropped and the text split on '{', leaving one "CHANNEL:…" chunk per
        // definition.
        stats = stats.Replace("}", string.Empty).Trim();
        string[] chunks = stats.Split('{');

        for (int i = 0; i < chunks.Length; i++)
        {
            if (chunks[i].Contains("CHANNEL"))
            {
                int ID = -1; //ID of the channel
                string Name = string.Empty; //Name of the channel
                string unitName = string.Empty; //Name of the unit used by the channel

                string[] chunk = chunks[i].Split(',');

                if(chunk.Length > 0)
                {
                    int.TryParse(chunk[0].Replace("CHANNEL:", string.Empty).Trim(), out ID);
                }
                if (chunk.Length > 1)
                {
                    Name = chunk[1].Trim();
                }
                if (chunk.Length > 2)
                {
                    unitName = chunk[2].Trim();
                }

                // A repeated id adds another channel; lookups by id stop at the first channel that
                // has it.
                if(ID != -1)
                {
                    channel newChannel = new channel(ID, Name, unitName, Color.yellow);
                    channels.Add(newChannel);
                    builderUI.channelOutput.Add(new List<int>());
                    builderUI.channelFurniture.Add(new List<int>());
                    builderUI.channelTile.Add(new List<int>());
                    builderUI.channelStorage.Add(new List<int>());
                    builderUI.channelStorageAmount.Add(new List<int>());
                    // The new output row gets a 0 for each productive item already loaded, so
                    // channelOutput[c] stays as long as outputType.
                    for(int j = 0; j < builderUI.outputType.Count; j++)
                    {
                        builderUI.channelOutput[builderUI.channelOutput.Count - 1].Add(0);
                    }
                    Debug.Log("added channel with id = " + ID);
                    Debug.Log("total channels = " + channels.Count);
                }
                else
                {
                    Debug.Log("!!! ERROR !!! Could not determine the id of new channel in channelData");
                }

            }
        }
    }

    /// <summary>
    /// Adds the built-in channels, ids 0 ("Null") to 6, and their icons in the same order, so for
    /// these channels the list position, id and icon index line up.
    /// </summary>
    public void setOriginalChannels()
    {
        channel none = new channel(0, "Null", "null", Color.white);
        channels.Add(none);
        channel power = new channel(1, "Power", "k/w", Color.blue);
        channels.Add(power);
        channel advPower = new channel(2, "Advanced Power", "l/w", Color.green);
        channels.Add(advPower);
        channel fuel = new channel(3, "Fuel", "Litres", Color.magenta);
        channels.Add(fuel);
        channel water = new channel(4, "Water", "Litres", Color.cyan);
        channels.Add(water);
        channel waste = new channel(5, "Wastage", "Litres", new Color(0.8f, 0.5f, 0.0f, 1));
        channels.Add(waste);
        channel oxygen = new channel(6, "Oxygen", "m³", Color.white);
        channels.Add(oxygen);

        //Add original channel Icons
        sprites.channelIcons.Add(Resources.Load<Sprite>("Sprites/UI/xs"));
        sprites.channelIcons.Add(Resources.Load<Sprite>("Sprites/UI/Power"));
        sprites.channelIcons.Add(Resources.Load<Sprite>("Sprites/UI/AdvancedPower"));
        sprites.channelIcons.Add(Resources.Load<Sprite>("Sprites/UI/fuelicon"));
        sprites.channelIcons.Add(Resources.Load<Sprite>("Sprites/UI/watericon"));
        sprites.channelIcons.Add(Resources.Load<Sprite>("Sprites/UI/wasteicon"));
        sprites.channelIcons.Add(Resources.Load<Sprite>("Sprites/UI/oxygenicon"));
    }

    /// <summary>
    /// Starts a fade of ten steps 0.02 real seconds apart, about 0.2 seconds in all.
    /// </summary>
    public void endLoadScreen()
    {
        if(screen != null)
        {
            StartCoroutine(fadeOutScreen(10));
        }
    }

    /// <summary>
    /// Hides the loading text's parent first, then lowers the overlay alpha by 1/length per step.
    /// With length 10, a fully opaque overlay goes 0.9, 0.8, … 0 and is then disabled.
    /// </summary>
    IEnumerator fadeOutScreen(int length)
    {
        loadText.transform.parent.gameObject.SetActive(false);
        yield return null;
        Color col = screen.color;
        float amount = 1 / (float)length;
        for (int i = 0; i < length; i++)
        {
            yield return new WaitForSecondsRealtime(0.02f);
            col.a -= amount;
            screen.color = col;
        }
        screen.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows the idle-sheet frame whose index is the job's newCell, for ids listed in
    /// builderUI.spriteStageItem. Other ids and cells without a renderer are left alone.
    /// </summary>
    public static void setSpriteStage(cord pos, job here)
    {
        int id = playerBuilder.itemID[pos.z, pos.x, pos.y];
        SpriteRenderer itemRen = playerBuilder.itemRens[pos.z, pos.x, pos.y];
        if (itemRen == null || !builderUI.spriteStageItem.Contains(id))
            return;
        int stage = here.newCell;
        itemRen.sprite = spriteSheets[id][0][stage];
    }

    /// <summary>
    /// Picks one of up to 64 idle-sheet frames from which neighbours count as connected, then
    /// redraws same-id neighbours. Side neighbours come from adjacency slots 4, 1, 3 and 6, and
    /// vertical ones from 8 and 9. These are the same slots used for the neighbour refresh at the
    /// end.
    /// </summary>
    public static void setDynamicSprite(cord pos, bool updateAdjacents = true)
    {
        int id = playerBuilder.itemID[pos.z, pos.x, pos.y];
        SpriteRenderer itemRen = playerBuilder.itemRens[pos.z, pos.x, pos.y];
        if (itemRen == null)
            return;
        int[] adjIDs = playerBuilder.GetAdjacentItemIDs(pos.x, pos.y, pos.z);
        int spriteNumber = -1;
        // A neighbour connects when it holds the same item id.
        bool itemTopBool = adjIDs[4] == id;
        bool itemLeftBool = adjIDs[1] == id;
        bool itemBottomBool = adjIDs[3] == id;
        bool itemRightBool = adjIDs[6] == id;

        bool itemUpBool = adjIDs[8] == id;
        bool itemDownBool = adjIDs[9] == id;

        int[] adjCells = playerBuilder.GetAdjacentCellIDs(pos.x, pos.y, pos.z);

        //Check all channel connectability
        for (int i = 0; i < playerBuilder.channels.Length; i++)
        {
            // An item on a channel also connects to tiles and items on that same channel.
            if (builderUI.channelFurniture[i].Contains(id))
            {
                if (!itemTopBool)
                    itemTopBool = builderUI.channelTile[i].Contains(adjCells[4]) || builderUI.channelFurniture[i].Contains(adjIDs[4]);
                if (!itemLeftBool)
                    itemLeftBool = builderUI.channelTile[i].Contains(adjCells[1]) || builderUI.channelFurniture[i].Contains(adjIDs[1]);
                if (!itemBottomBool)
                    itemBottomBool = builderUI.channelTile[i].Contains(adjCells[3]) || builderUI.channelFurniture[i].Contains(adjIDs[3]);
                if (!itemRightBool)
                    itemRightBool = builderUI.channelTile[i].Contains(adjCells[6]) || builderUI.channelFurniture[i].Contains(adjIDs[6]);

                if (!itemUpBool)
                    itemUpBool = builderUI.channelTile[i].Contains(adjCells[8]) || builderUI.channelFurniture[i].Contains(adjIDs[8]);
                if (!itemDownBool)
                    itemDownBool = builderUI.channelTile[i].Contains(adjCells[9]) || builderUI.channelFurniture[i].Contains(adjIDs[9]);
            }
        }

        // Outdoor items also connect to interior tiles, utility tiles or items, and any channel
        // tile or item.
        if (builderUI.outdoorFurniture.Contains(playerBuilder.itemID[pos.z, pos.x, pos.y]))
        {
            if (!itemTopBool)
                itemTopBool = builderUI.interiorTiles.Contains(adjCells[4]) || builderUI.utilityItems.Contains(adjIDs[4]) || builderUI.utilityTiles.Contains(adjCells[4]) || playerBuilder.IsChannelFurniture(adjIDs[4]) || playerBuilder.IsChannelTile(adjCells[4]);
            if (!itemLeftBool)
                itemLeftBool = builderUI.interiorTiles.Contains(adjCells[1]) || builderUI.utilityItems.Contains(adjIDs[1]) || builderUI.utilityTiles.Contains(adjCells[1]) || playerBuilder.IsChannelFurniture(adjIDs[1]) || playerBuilder.IsChannelTile(adjCells[1]);
            if (!itemBottomBool)
                itemBottomBool = builderUI.interiorTiles.Contains(adjCells[3]) || builderUI.utilityItems.Contains(adjIDs[3]) || builderUI.utilityTiles.Contains(adjCells[3]) || playerBuilder.IsChannelFurniture(adjIDs[3]) || playerBuilder.IsChannelTile(adjCells[3]);
            if (!itemRightBool)
                itemRightBool = builderUI.interiorTiles.Contains(adjCells[6]) || builderUI.utilityItems.Contains(adjIDs[6]) || builderUI.utilityTiles.Contains(adjCells[6]) || playerBuilder.IsChannelFurniture(adjIDs[6]) || playerBuilder.IsChannelTile(adjCells[6]);

            if (!itemUpBool)
                itemUpBool = builderUI.interiorTiles.Contains(adjCells[8]) || builderUI.utilityItems.Contains(adjIDs[8]) || builderUI.utilityTiles.Contains(adjCells[8]) || playerBuilder.IsChannelFurniture(adjIDs[8]) || playerBuilder.IsChannelTile(adjCells[8]);
            if (!itemDownBool)
                itemDownBool = builderUI.interiorTiles.Contains(adjCells[9]) || builderUI.utilityItems.Contains(adjIDs[9]) || builderUI.utilityTiles.Contains(adjCells[9]) || playerBuilder.IsChannelFurniture(adjIDs[9]) || playerBuilder.IsChannelTile(adjCells[9]);
        }

        // The 16 branches cover every combination of the four side flags. Example: connected above
        // and below only gives 15.
        if (!itemTopBool && !itemLeftBool && !itemRightBool && !itemBottomBool)
        {
            spriteNumber = 0;
        }
        else if (itemTopBool && itemLeftBool && itemRightBool && itemBottomBool)
        {
            spriteNumber = 1;
        }
        else if (itemTopBool && itemLeftBool && !itemRightBool && itemBottomBool)
        {
            spriteNumber = 2;
        }
        else if (itemTopBool && !itemLeftBool && itemRightBool && itemBottomBool)
        {
            spriteNumber = 3;
        }
        else if (itemTopBool && itemLeftBool && itemRightBool && !itemBottomBool)
        {
            spriteNumber = 4;
        }
        else if (!itemTopBool && itemLeftBool && itemRightBool && itemBottomBool)
        {
            spriteNumber = 5;
        }
        else if (!itemTopBool && itemLeftBool && !itemRightBool && !itemBottomBool)
        {
            spriteNumber = 6;
        }
        else if (itemTopBool && !itemLeftBool && !itemRightBool && !itemBottomBool)
        {
            spriteNumber = 7;
        }
        else if (!itemTopBool && !itemLeftBool && !itemRightBool && itemBottomBool)
        {
            spriteNumber = 8;
        }
        else if (!itemTopBool && !itemLeftBool && itemRightBool && !itemBottomBool)
        {
            spriteNumber = 9;
        }
        else if (itemTopBool && itemLeftBool && !itemRightBool && !itemBottomBool)
        {
            spriteNumber = 10;
        }
        else if (itemTopBool && !itemLeftBool && itemRightBool && !itemBottomBool)
        {
            spriteNumber = 11;
        }
        else if (!itemTopBool && !itemLeftBool && itemRightBool && itemBottomBool)
        {
            spriteNumber = 12;
        }
        else if (!itemTopBool && itemLeftBool && !itemRightBool && itemBottomBool)
        {
            spriteNumber = 13;
        }
        else if (!itemTopBool && itemLeftBool && itemRightBool && !itemBottomBool)
        {
            spriteNumber = 14;
        }
        else if (itemTopBool && !itemLeftBool && !itemRightBool && itemBottomBool)
        {
            spriteNumber = 15;
        }

        // Vertical links shift into later blocks of 16. With top and bottom only plus an up link,
        // the frame is 15 + 16 = 31; up and down together add 48, so a full sheet has 64 frames.
        if (itemUpBool && !itemDownBool)
        {
            spriteNumber += 16; //up sprite
        }
        else if (!itemUpBool && itemDownBool)
        {
            spriteNumber += 32; //down sprite
        }
        else if (itemUpBool && itemDownBool)
        {
            spriteNumber += 48; //up & down sprite
        }

        if (spriteNumber == -1)
            return;
        // A sheet too short for the chosen frame keeps the current sprite.
        if(spriteSheets[id][0].Length <= spriteNumber)
            return;
        itemRen.sprite = spriteSheets[id][0][spriteNumber];
        // Neighbours are refreshed with updateAdjacents false, so they redraw themselves without
        // refreshing their own neighbours, and the recursion stops after one step.
        if (updateAdjacents)
        {
            if (adjIDs[4] == id)
                setDynamicSprite(new cord(pos, 0, 1, 0), false);
            if (adjIDs[1] == id)
                setDynamicSprite(new cord(pos, 1, 0, 0), false);
            if (adjIDs[6] == id)
                setDynamicSprite(new cord(pos, -1, 0, 0), false);
            if (adjIDs[3] == id)
                setDynamicSprite(new cord(pos, 0, -1, 0), false);
            if (adjIDs[8] == id)
                setDynamicSprite(new cord(pos, 0, 0, 1), false);
            if (adjIDs[9] == id)
                setDynamicSprite(new cord(pos, 0, 0, -1), false);
        }
    }

    /// <summary>
    /// Plays the use clip once, or idle when on is false, in the item's sprite direction, for ids
    /// listed in builderUI.toggleAnimation. Any animation already running on that renderer is
    /// replaced.
    /// </summary>
    public static void ExecuteToggleAnimation(cord pos, bool on = true)
    {
        if (!playerBuilder.cellInRange(pos))
            return;
        SpriteRenderer toAnim = playerBuilder.itemRens[pos.z, pos.x, pos.y];
        string anim = on ? "use" : "idle";
        int id = playerBuilder.itemID[pos.z, pos.x, pos.y];
        int rot = playerBuilder.rotationToSpriteDirection(playerBuilder.itemRotation[pos.z, pos.x, pos.y]);
        if (toAnim == null)
            return;
        if (!builderUI.toggleAnimation.Contains(id))
            return;
        Animate(toAnim, anim, id, rot, false, true);
    }

    /// <summary>
    /// Starts a clip on self and records it in the renderers/coroutines pair. A renderer already in
    /// the list reuses its index: with interrupt true its coroutine is stopped, and with interrupt
    /// false the call returns and the running one continues. Otherwise a null slot left by a
    /// finished animation is reused, or a new pair is appended.
    /// </summary>
    public static void Animate(SpriteRenderer renderer, string clip, int furnitureID, int direction, bool loop = true, bool interrupt = true)
    {
        int rendIndex = -1;
        for (int i = 0; i < renderers.Count; i++)
        {
            if (renderers[i] == renderer)
            {
                if (coroutines[i] != null)
                {
                    if (interrupt)
                    {
                        self.StopCoroutine(coroutines[i]);
                    }
                    else
                    {
                        return;
                    }
                }
                rendIndex = i;
                break;
            }
        }
        if (rendIndex == -1)
        {
            for (int i = 0; i < renderers.Count; i++)
            {
                if (renderers[i] == null)
                {
                    renderers[i] = renderer;
                    rendIndex = i;
                    break;
                }
            }
        }
        IEnumerator temp = self.PlayAnimation(renderer, furnitureID, clipNames.IndexOf(clip), direction, loop);
        if (rendIndex == -1)
        {
            renderers.Add(renderer);
            rendIndex = renderers.Count - 1;
            coroutines.Add(temp);
        }
        else
        {
            coroutines[rendIndex] = temp;
        }
        // Running on self keeps the coroutine on the persistent loader object, whichever object
        // made the call.
        self.StartCoroutine(temp);
    }

    /// <summary>
    /// Shows the final frame of a clip for a direction. Directions 0 to 3 each own a quarter of the
    /// sheet: with 12 frames and direction 1, each quarter has 3 and frame 3*1 + 2 = 5 is shown.
    /// Any other direction uses the whole sheet as one strip.
    /// </summary>
    public void SetToLastFrame(SpriteRenderer ren, int id, string clip, int direction)
    {
        int sheet = clipNames.IndexOf(clip);
        int maxFrames = spriteSheets[id][sheet].Length;
        if (direction > 3 || direction < 0)
            direction = 0;
        else
            maxFrames = spriteSheets[id][sheet].Length / 4;

        // An empty sheet, or one with fewer than four frames when a direction 0 to 3 is given,
        // yields 0 frames and the sprite is not changed.
        if (maxFrames == 0)
            return;

        if(ren != null)
            ren.sprite = spriteSheets[id][sheet][(maxFrames * direction) + (maxFrames - 1)];
    }

    /// <summary>
    /// Steps through one direction's frames every 0.1 seconds of scaled time, so it pauses while
    /// the time scale is 0, then repeats from the first frame while loop is true. A one-frame clip
    /// is shown once without looping. It stops once the renderer is destroyed, and at the end it
    /// clears the renderer's slot so Animate can reuse the index.
    /// </summary>
    IEnumerator PlayAnimation(SpriteRenderer ren, int id, int sheet, int direction, bool loop)
    {
        int maxFrames = spriteSheets[id][sheet].Length;
        if (direction > 3 || direction < 0)
            direction = 0;
        else
            maxFrames = spriteSheets[id][sheet].Length / 4;

        if (maxFrames == 0)
            yield break;
        if (maxFrames == 1)
            loop = false;
        if (ren != null)
            ren.sprite = spriteSheets[id][sheet][maxFrames * direction];
        for (int i = 1; i < maxFrames; i++)
        {
            yield return new WaitForSeconds(0.1f);
            if (ren == null)
                break;
            // Frames for direction d start at maxFrames * d: with 8 frames, direction 2 plays
            // indices 4 and 5.
            ren.sprite = spriteSheets[id][sheet][i + (maxFrames * direction)];
        }
        while (loop)
        {
            yield return new WaitForSeconds(0.1f);
            if (ren == null)
                break;
            ren.sprite = spriteSheets[id][sheet][maxFrames * direction];

            for (int i = 1; i < maxFrames; i++)
            {
                yield return new WaitForSeconds(0.1f);
                if (ren == null)
                    break;
                ren.sprite = spriteSheets[id][sheet][i + (maxFrames * direction)];
            }
        }
        if (renderers.Contains(ren))
        {
            renderers[renderers.IndexOf(ren)] = null;
        }
    }
}
