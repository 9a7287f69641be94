/*
 * Saves and loads game state. Settings go to a file named "settings" under the persistent data
 * path. Each station is turned from the live static game objects into a gameData made of parallel
 * lists, then written with JsonUtility. saveGameData copies the running station into the static
 * data field, and saveGameDataToFile writes it, the shared saveGameStats and every other loaded
 * station into a "[SAVE]" folder as "[STATION]<name>.json" files. Stations that are loaded but not
 * being played sit in previousStations; results from playerBuilder.otherstations are applied to
 * them before they are written or switched to.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.IO;
using UnityEngine.UI;

/// <summary>
/// All members except isStationNameTaken are static, so every call reads and writes one shared set
/// of data no matter which instance of the component exists.
/// </summary>
public class dataController : MonoBehaviour {
    /// <summary>
    /// The station being played. saveGameData replaces it with a fresh copy of the live state, and
    /// the load methods and changeCurrentStation replace it with deserialized or swapped data.
    /// </summary>
    static public gameData data = new gameData();
    /// <summary>
    /// Save-wide stats written as gameData.json: game version, save time, the current station's
    /// file name and display name, and its system position.
    /// </summary>
    static public saveGameStats maindata = new saveGameStats();
    /// <summary>
    /// A copy of the options statics. loadOptionsData and saveOptionsData each rebuild it from
    /// scratch.
    /// </summary>
    static public optionsData optdata = new optionsData();
    /// <summary>
    /// The data for station that are currently loaded but not acitvely being played (they can be active)
    /// </summary>
    static public List<gameData> previousStations = new List<gameData>();

    /// <summary>
    /// Searches only the top level of the current save folder and returns true at the first match.
    /// </summary>
    bool isStationNameTaken(string attemptedName)
    {
        // Builds the name with the same "[STATION]" prefix and ".json" suffix that
        // saveGameDataToFile uses for station files.
        string soughtStationName = "[STATION]" + attemptedName + ".json";
        string[] allFiles = Directory.GetFiles(Path.Combine(saveAndLoad.mainDirectory, saveAndLoad.currentSaveDirectory), "*.json");
        for (int i = 0; i < allFiles.Length; i++)
        {
            // Case is ignored, so "Alpha" collides with an existing "[STATION]alpha.json".
            if (soughtStationName.Equals(Path.GetFileName(allFiles[i]), StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
        }
        return false;
    }
    #region SETTINGS

    /// <summary>
    /// Reads the settings file and copies each stored value into the options statics and into the
    /// custom resolution text fields on options.self. When the file is absent, only optdata is
    /// reset to a new optionsData and the options statics keep their current values.
    /// </summary>
    static public void loadOptionsData()
    {
        string path = Path.Combine(Application.persistentDataPath, "settings");
        optdata = new optionsData();
        if (File.Exists(path)) {
            string toLoad = File.ReadAllText(path);
            optdata = JsonUtility.FromJson<optionsData>(toLoad);

            //MASTER
            options.masterVolume = optdata.masterVolume;
            options.musicVolume = optdata.musicVolume;
            options.soundVolume = optdata.soundVolume;
            options.resolution = optdata.lastResolution;
            options.fullscreen = optdata.fullscreen;
            options.cameraSensitivity = optdata.cameraSensitivity;
            options.zoomSensitivity = optdata.zoomSensitivity;
            options.mousescroll = optdata.mousescroll;
            options.buildGuides = optdata.buildGuides;

            // The custom size is stored as an int but shown as text, so it is converted here;
            // saveOptionsData parses it back.
            options.self.customWidth.text = optdata.customWidth.ToString();
            options.self.customHeight.text = optdata.customHeight.ToString();
            //controls
            options.moveUp = optdata.moveUp;
            options.moveDown = optdata.moveDown;
            options.moveLeft = optdata.moveLeft;
            options.moveRight = optdata.moveRight;
            options.homeKey = optdata.homeKey;
            options.downLayer = optdata.downLayer;
            options.upLayer = optdata.upLayer;

            options.secondarymoveUp = optdata.secondarymoveUp;
            options.secondarymoveDown = optdata.secondarymoveDown;
            options.secondarymoveLeft = optdata.secondarymoveLeft;
            options.secondarymoveRight = optdata.secondarymoveRight;
            options.secondarydownLayer = optdata.secondarydownLayer;
            options.secondaryupLayer = optdata.secondaryupLayer;

            options.zoom = optdata.zoom;
            options.pause = optdata.pause;
            options.speedup = optdata.speedup;
            options.slowdown = optdata.slowdown;
            options.buildkey = optdata.buildkey;
            options.salvagekey = optdata.salvagekey;
            options.cancelkey = optdata.cancelkey;
            options.rotateKey = optdata.rotateKey;
            options.toggleTradeAirlock = optdata.toggleTradeAirlock;
            options.refinerykey = optdata.refinerykey;
            options.researchkey = optdata.researchkey;
            options.mapkey = optdata.mapkey;
            options.meepKey = optdata.meepKey;
            options.hierarchykey = optdata.hierarchykey;
            options.blueprintKey = optdata.blueprintKey;
            options.shipmenuKey = optdata.shipmenuKey;
            options.showTips = optdata.showTips;

            options.autosaving = optdata.autosaving;
            options.autozoom = optdata.autozoom;
            options.autosaveInterval = optdata.autosaveInterval;
            options.vsync = optdata.vsync;
        }
        else
        {
            // Reached when no settings have been saved yet. Nothing is copied and the method
            // returns.
            Debug.LogError("   -   no settings file found (likely it has not been created yet)   -   ");
        }
    }
    /// <summary>
    /// Rebuilds optdata entirely from the current options statics and overwrites the settings file.
    /// Any optionsData field not copied below is written with its default value.
    /// </summary>
    static public void saveOptionsData()
    {
        optdata = new optionsData();
        //master
        optdata.masterVolume = options.masterVolume;
        optdata.musicVolume = options.musicVolume;
        optdata.soundVolume = options.soundVolume;
        optdata.lastResolution = options.resolution;
        optdata.fullscreen = options.fullscreen;
        optdata.cameraSensitivity = options.cameraSensitivity;
        optdata.zoomSensitivity = options.zoomSensitivity;
        // TryParse puts 0 in the field when the text is not a number, so an empty box or "abc" is
        // saved as 0 instead of throwing.
        Int32.TryParse(options.self.customWidth.text, out optdata.customWidth);
        Int32.TryParse(options.self.customHeight.text, out optdata.customHeight);
        optdata.buildGuides = options.buildGuides;
        optdata.mousescroll = options.mousescroll;
        //controls
        optdata.moveUp = options.moveUp;
        optdata.moveDown = options.moveDown;
        optdata.moveLeft = options.moveLeft;
        optdata.moveRight = options.moveRight;
        optdata.homeKey = options.homeKey;
        optdata.downLayer = options.downLayer;
        optdata.upLayer = options.upLayer;

        optdata.secondarymoveUp = options.secondarymoveUp;
        optdata.secondarymoveDown = options.secondarymoveDown;
        optdata.secondarymoveLeft = options.secondarymoveLeft;
        optdata.secondarymoveRight = options.secondarymoveRight;
        optdata.secondarydownLayer = options.secondarydownLayer;
        optdata.secondaryupLayer = options.secondaryupLayer;

        optdata.zoom = options.zoom;
        optdata.pause = options.pause;
        optdata.speedup = options.speedup;
        optdata.slowdown = options.slowdown;
        optdata.buildkey = options.buildkey;
        optdata.salvagekey = options.salvagekey;
        optdata.cancelkey = options.cancelkey;
        optdata.rotateKey = options.rotateKey;
        optdata.toggleTradeAirlock = options.toggleTradeAirlock;
        optdata.refinerykey = options.refinerykey;
        optdata.researchkey = options.researchkey;
        optdata.mapkey = options.mapkey;
        optdata.meepKey = options.meepKey;
        optdata.hierarchykey = options.hierarchykey;
        optdata.blueprintKey = options.blueprintKey;
        optdata.shipmenuKey = options.shipmenuKey;
        optdata.showTips = options.showTips;

        optdata.autosaving = options.autosaving;
        optdata.autozoom = options.autozoom;
        optdata.autosaveInterval = options.autosaveInterval;
        optdata.vsync = options.vsync;

        // Written to the same fixed path that loadOptionsData reads.
        string o = JsonUtility.ToJson(optdata);
        string filepath = Path.Combine(Application.persistentDataPath, "settings");

        File.WriteAllText(filepath, o);
    }
    #endregion
    #region SAVE AND LOAD

    /// <summary>
    /// Writes screenshot.png into the "[SAVE]"-prefixed folder for the given save name, the same
    /// folder layout saveGameDataToFile builds.
    /// </summary>
    static public void saveScreenshot(string directory)
    {
        string filepath = Path.Combine(Path.Combine(saveAndLoad.mainDirectory, "[SAVE]" + directory), "screenshot.png");
        ScreenCapture.CaptureScreenshot(filepath);
    }

    /// <summary>
    /// Allocates empty board grids, each 32 layers by 64 by 64 and indexed [z, x, y] like the loops
    /// in saveGameData, and empties the meeple list and resets renown to 0.
    /// </summary>
    static public void resetCurrentGameData()
    {
        builderUI.renown = 0;
        playerBuilder.cellID = new int[32, 64, 64];
        playerBuilder.LwallID = new int[32, 64, 64];
        playerBuilder.RwallID = new int[32, 64, 64];
        playerBuilder.CwallID = new int[32, 64, 64];
        playerBuilder.breachedTile = new bool[32, 64, 64];
        playerBuilder.itemID = new int[32, 64, 64];
        playerBuilder.itemRens = new SpriteRenderer[32, 64, 64];
        playerBuilder.tiles = new GameObject[32, 64, 64];
        playerBuilder.items = new GameObject[32, 64, 64];
        playerBuilder.jobTiles = new GameObject[32, 64, 64];
        playerBuilder.tileRens = new SpriteRenderer[32, 64, 64];
        playerBuilder.LwallRens = new SpriteRenderer[32, 64, 64];
        playerBuilder.RwallRens = new SpriteRenderer[32, 64, 64];
        playerBuilder.CwallRens = new SpriteRenderer[32, 64, 64];
        playerBuilder.jobRens = new SpriteRenderer[32, 64, 64];
        playerBuilder.scaffold = new GameObject[32, 64, 64];
        playerBuilder.scaffoldRens = new SpriteRenderer[32, 64, 64];
        meeple.meeps = new List<meeple>();
    }

    /// <summary>
    /// Copies the live station into a new data object. Each category is stored as parallel lists:
    /// index n of every list in a category describes the same cell, meeple, mob, job or ship.
    /// Entries must therefore be appended in lockstep. When exemptTrade is true the trader ships
    /// are skipped, which is how changeCurrentStation calls it.
    /// </summary>
    static public void saveGameData(bool exemptTrade = false)
    {
        // These two run before anything is read, so whatever they update on playerBuilder is in
        // place when the copy below starts.
        playerBuilder.self.calibrateRoomAssignment();
        playerBuilder.self.calibrateChannelAssignments();
        // gameFlags is the only field carried over from the old data. Every other field starts
        // from the defaults of a fresh gameData, so the lists below begin empty.
        int[] flags = data.gameFlags;
        data = new gameData();
        data.gameFlags = flags;
        maindata.version = titleUI.version;
        maindata.major = titleUI.major;
        maindata.minor = titleUI.minor;
        // Day/month/year, then the hour in 24-hour form without zero padding, minutes, seconds,
        // and the UTC offset.
        maindata.date = DateTime.Now.ToString("dd/MM/yyyy H:mm:ss zzz");
        #region board
        data.bgColor = CameraController.self.BGren.color;
        data.bgSprite = CameraController.self.bgSprite;
        data.lastLayer = playerBuilder.self.p.z;
        data.campaign = Campaign.doingCampaign;
        data.campaignFlag = Campaign.Flag;
        data.campaignCustom = Campaign.custom;
        data.campaignFlagTimer = Campaign.FlagTimer;
        data.campaignStored = Campaign.stored;
        data.hyperCharge = playerBuilder.self.hyperCharge;
        data.shieldCharge = playerBuilder.shieldPower;
        data.hyperCharging = playerBuilder.self.chargingHyperdrive;
        // Walks every layer but only the first mapRadius rows and columns. The grids are indexed
        // [z, x, y] while the loops nest z, then y, then x.
        for (int z = 0; z < 32; z++)
        {
            for (int y = 0; y < data.mapRadius; y++)
            {
                for (int x = 0; x < data.mapRadius; x++)
                {
                    // A tile is stored when its floor or any of its three walls is set, and all
                    // four IDs are then written together under one coordinate index. For example,
                    // floor 0 with a left wall of 5 gives an entry with cellID 0 and LwallID 5.
                    if (playerBuilder.cellID[z, x, y] != 0 || playerBuilder.LwallID[z, x, y] != 0 || playerBuilder.RwallID[z, x, y] != 0 || playerBuilder.CwallID[z, x, y] != 0)
                    {
                        data.cellID.Add(playerBuilder.cellID[z, x, y]);
                        data.LwallID.Add(playerBuilder.LwallID[z, x, y]);
                        data.RwallID.Add(playerBuilder.RwallID[z, x, y]);
                        data.CwallID.Add(playerBuilder.CwallID[z, x, y]);
                        data.cellxcord.Add(x);
                        data.cellycord.Add(y);
                        data.cellzcord.Add(z);
                        data.cellbreached.Add(playerBuilder.breachedTile[z, x, y]);
                    }
                    // Items have their own coordinate lists, so an item's index does not line up
                    // with a cell's index.
                    if (playerBuilder.itemID[z, x, y] != 0)
                    {
                        data.itemID.Add(playerBuilder.itemID[z, x, y]);
                        data.itemRotation.Add(playerBuilder.itemRotation[z, x, y]);
                        data.itemxcord.Add(x);
                        data.itemycord.Add(y);
                        data.itemzcord.Add(z);
                    }
                    // Channel slot 0 is skipped. Each other slot with a nonzero group adds one
                    // entry to channel, channelID and channelGroupID, so a single tile can add
                    // several entries.
                    for (int i = 1; i < playerBuilder.channelID.GetLength(3);i++)
                    {
                        if (playerBuilder.channelID[z, x, y, i]!=0) {
                            data.channel.Add(new Vector3Int(x,y,z));
                            data.channelID.Add(i);
                            data.channelGroupID.Add(playerBuilder.channelID[z, x, y, i]);
                        }
                    }
                }
            }
        }
        #endregion
        #region meeple
        for (int i = 0; i < meeple.meeps.Count; i++)
        {
            // Known meeple and relations are flattened into comma-separated strings. For example,
            // [3, 7, 12] becomes "3,7,12" and an empty list becomes an empty string.
            string allianceList = string.Empty;
            for (int a = 0; a < meeple.meeps[i].knownMeeple.Count; a++)
            {
                if (a > 0)
                {
                    allianceList += ",";
                }
                allianceList += meeple.meeps[i].knownMeeple[a].ToString();
            }
            string relationList = string.Empty;
            for (int aq = 0; aq < meeple.meeps[i].relations.Count; aq++)
            {
                if (aq > 0)
                {
                    relationList += ",";
                }
                relationList += meeple.meeps[i].relations[aq].ToString();
            }
            data.meepKnown.Add(allianceList);
            data.meepRelations.Add(relationList);
            data.meepxcord.Add(meeple.meeps[i].p.x);
            data.meepycord.Add(meeple.meeps[i].p.y);
            data.meepzcord.Add(meeple.meeps[i].p.z);
            //injuries as string encoding.
            string encodeI_Type = string.Empty;
            // The nested injury lists are flattened into six comma-separated strings with one
            // value per injury, so the nth value in each string belongs to the same injury. Only
            // the type string is checked before adding separators, and all six get a comma at the
            // same time, which keeps their value counts equal.
            string encodeI_Placement = string.Empty;
            string encodeI_Part = string.Empty;
            string encodeI_Progress = string.Empty;
            string encodeI_Healing = string.Empty;
            string encodeI_Infected = string.Empty;
            for (int a = 0; a < meeple.meeps[i].injuries.Length; a++)
            {
                for (int o = 0; o < meeple.meeps[i].injuries[a].Count; o++)
                {
                    for (int o2 = 0; o2 < meeple.meeps[i].injuries[a][o].Count; o2++)
                    {
                        if (encodeI_Type != string.Empty)
                        {
                            encodeI_Type += ",";
                            encodeI_Placement += ",";
                            encodeI_Part += ",";
                            encodeI_Progress += ",";
                            encodeI_Healing += ",";
                            encodeI_Infected += ",";
                        }
                        encodeI_Type += meeple.meeps[i].injuries[a][o][o2].type.ToString();
                        encodeI_Placement += meeple.meeps[i].injuries[a][o][o2].placement.ToString();
                        encodeI_Part += meeple.meeps[i].injuries[a][o][o2].part.ToString();
                        encodeI_Progress += meeple.meeps[i].injuries[a][o][o2].progress;
                        encodeI_Healing += meeple.meeps[i].injuries[a][o][o2].healing.ToString();
                        encodeI_Infected += meeple.meeps[i].injuries[a][o][o2].infected.ToString();
                    }
                }
            }
            data.meepInjuryType.Add(encodeI_Type);
            data.meepInjuryPlacement.Add(encodeI_Placement);
            data.meepInjuryPart.Add(encodeI_Part);
            data.meepInjuryProgress.Add(encodeI_Progress);
            data.meepInjuryHealing.Add(encodeI_Healing);
            data.meepInjuryInfected.Add(encodeI_Infected);
            data.meepCarriedMedicals.Add(meeple.meeps[i].medicalSupplies);
            data.meepCarriedFood.Add(meeple.meeps[i].carriedFood);
            data.meepCarriedFoodItem.Add(meeple.meeps[i].carriedFoodItem);
            data.meepUniqueID.Add(meeple.meeps[i].uniqueID);
            data.meeprole.Add(meeple.meeps[i].role);
            data.meepskin.Add(meeple.meeps[i].skin);
            // A meeple without a valid current job gets position (0,0,0) and index -1, so the job
            // lists stay aligned with the other meeple lists.
            if (meeple.isValidID(meeple.meeps[i].currentJob))
            {
                data.meepjobPos.Add(cord.v3(meeple.meeps[i].currentJob.pos));
                data.meepjobIndex.Add(meeple.meeps[i].currentJob.index);
            }
            else {
                data.meepjobPos.Add(new Vector3Int(0, 0, 0));
                data.meepjobIndex.Add(-1);
            }
            data.meepSuited.Add(meeple.meeps[i].suited);
            data.meepIndoors.Add(meeple.meeps[i].indoors);
            //old data
            data.meepStress.Add(meeple.meeps[i].stress);
            //new data
            data.meepOxygen.Add(meeple.meeps[i].oxygen);
            data.meepSleepLength.Add(meeple.meeps[i].sleepLength);
            data.meepTiredness.Add(meeple.meeps[i].tiredness);
            data.meepHygiene.Add(meeple.meeps[i].hygiene);
            data.meepHunger.Add(meeple.meeps[i].hunger);
            data.meepName.Add(meeple.meeps[i].meepName);
            data.meepMood.Add(meeple.meeps[i].happiness);
            // Log entries are joined with line breaks and no trailing break, so three entries give
            // two breaks.
            StringBuilder ms = new StringBuilder();
            for (int i2 = 0; i2 < meeple.meeps[i].meepLog.Count; i2++)
            {
                ms.Append(meeple.meeps[i].meepLog[i2]);
                if (i2 < (meeple.meeps[i].meepLog.Count - 1))
                {
                    ms.AppendLine();
                }
            }
            data.meepLog.Add(ms.ToString());
            // Job levels become a comma list; for example, levels 2, 0 and 5 give "2,0,5".
            // Experience is written the same way just below, over the same count.
            StringBuilder jobLevelBuilder = new StringBuilder();
            for (int a = 0; a < meeple.meeps[i].jobLevels.Length; a++)
            {
                jobLevelBuilder.Append(meeple.meeps[i].jobLevels[a].ToString());
                if (a != (meeple.meeps[i].jobLevels.Length - 1))
                {
                    jobLevelBuilder.Append(",");
                }
            }
            data.meepJobLevels.Add(jobLevelBuilder.ToString());
            StringBuilder jobExpBuilder = new StringBuilder();
            for (int a = 0; a < meeple.meeps[i].jobLevels.Length; a++)
            {
                jobExpBuilder.Append(meeple.meeps[i].jobExp[a].ToString());
                if (a != (meeple.meeps[i].jobLevels.Length - 1))
                {
                    jobExpBuilder.Append(",");
                }
            }
            data.meepJobExp.Add(jobExpBuilder.ToString());
            data.meepSocial.Add(meeple.meeps[i].socialTrait);
            data.meepConfidence.Add(meeple.meeps[i].confidenceTrait);
            data.meepStrength.Add(meeple.meeps[i].strengthTrait);
            data.meepWorkEthic.Add(meeple.meeps[i].workEthic);
            // Only the first two misc traits are kept, and a missing one is stored as -1. A meeple
            // with one trait saves that trait plus -1.
            if (meeple.meeps[i].miscTraits.Count > 0)
            {
                data.meepTrait1.Add(meeple.meeps[i].miscTraits[0]);
            }
            else
            {
                data.meepTrait1.Add(-1);
            }
            if (meeple.meeps[i].miscTraits.Count > 1)
            {
                data.meepTrait2.Add(meeple.meeps[i].miscTraits[1]);
            }
            else
            {
                data.meepTrait2.Add(-1);
            }
            data.meepBed.Add(new Vector3Int(meeple.meeps[i].ownedBed.x, meeple.meeps[i].ownedBed.y, meeple.meeps[i].ownedBed.z));
        }
        #endregion
        #region mobs
        for (int i = 0; i < mob.mobs.Count; i++)
        {
            // Null entries in mob.mobs are skipped, so a saved mob's index need not match its
            // position in the live list.
            if (mob.mobs[i] != null)
            {
                data.mobID.Add(mob.mobs[i].mobID);
                data.mobcord.Add(new Vector3Int(mob.mobs[i].p.x, mob.mobs[i].p.y, mob.mobs[i].p.z));
                data.mobType.Add(mob.mobs[i].type);
                data.mobHealth.Add(mob.mobs[i].health);
                data.mobHunger.Add(mob.mobs[i].hunger);
                data.mobOxygen.Add(mob.mobs[i].oxygen);
                data.mobMood.Add(mob.mobs[i].happiness);
                data.mobAlliance.Add(mob.mobs[i].alliance);
                data.mobSuited.Add(mob.mobs[i].suited);
            }
        }
        #endregion
        #region jobs
        // Gathers jobs from meeple.getJobs for every index of meeple.jobs before filtering them in
        // one pass.
        List<job> allJobs = new List<job>();
        for (int z = 0; z < meeple.jobs.Length; z++)
        {
            allJobs.AddRange(meeple.getJobs(z));
        }
        for (int i = 0; i < allJobs.Count; i++)
        {
            // Jobs with role 3 or 4 are left out of the save entirely.
            if (allJobs[i].role != 4 && allJobs[i].role != 3)
            {
                data.jobcord.Add(new Vector3Int(allJobs[i].pos.x, allJobs[i].pos.y, allJobs[i].pos.z));
                data.jobStartingProgress.Add(allJobs[i].startingProgress);
                data.jobProgress.Add(allJobs[i].progress);
                data.jobAssigned.Add(allJobs[i].assigned);
                data.jobRole.Add(allJobs[i].role);
                data.jobNewCell.Add(allJobs[i].newCell);
                data.jobCellType.Add(allJobs[i].newCellType);
                data.jobRotation.Add(allJobs[i].rotation);
                data.jobSuspended.Add(allJobs[i].suspended);
                data.jobText.Add(allJobs[i].text);
                data.jobCol1.Add(allJobs[i].col1);
                data.jobCol2.Add(allJobs[i].col2);
                // Each job adds exactly one CordGroup, so jobAdjacents stays the same length as
                // the other job lists.
                data.jobAdjacents.Add(new CordGroup(allJobs[i].adjacents));
            }
        }
        #endregion
        #region other station data
        // The manufacturing arrays are sized to the current inventory length and filled index by
        // index, one entry per inventory slot.
        data.manufactureRequests = new int[inventory.inv.Length];
        data.manufactureMinimums = new int[inventory.inv.Length];
        data.manufactureMode = new int[inventory.inv.Length];
        for (int i = 0; i < inventory.inv.Length;i++)
        {
            data.manufactureMode[i] = inventory.manufacturingMode[i];
            data.manufactureRequests[i] = inventory.manufacturingRequest[i];
            data.manufactureMinimums[i] = inventory.manufacturingMinimum[i];
        }
        for (int i = 0; i < playerBuilder.roomOxygen.Count;i++)
        {
            data.roomOxygen.Add(playerBuilder.roomOxygen[i]);
        }
        // Builds one comma-separated string per channel from that channel's amount list. A channel
        // with no amounts gets an empty string, so positions still line up with channels.
        string[] channelAmounts = new string[playerBuilder.channels.Length];
        for (int i = 0; i < channelAmounts.Length;i++)
        {
            string na = string.Empty;
            for (int a = 0; a < playerBuilder.channelAmount[i].Count;a++)
            {
                if (a!=0)
                {
                    na += ",";
                }
                na += playerBuilder.channelAmount[i][a].ToString();
            }
            channelAmounts[i] = na;
        }
        data.channelAmounts.Clear();
        data.channelAmounts.AddRange(channelAmounts);
        data.inventory = new int[inventory.inv.Length];
        for (int i = 0; i < inventory.inv.Length; i++)
        {
            data.inventory[i] = inventory.inv[i];
        }
        //ships
        if (!exemptTrade)
        {
            // Only ships whose GameObject is active are stored. Resources, demand and price are
            // appended for every slot of res into flat lists, so those lists hold res.Length
            // entries per saved ship, in ship order.
            for (int i = 0; i < trader.ships.Count; i++)
            {
                if (trader.ships[i].gameObject.activeSelf)
                {
                    data.shipProgress.Add(trader.ships[i].progress);
                    data.shipPos.Add(new Vector3Int(trader.ships[i].airlock.x, trader.ships[i].airlock.y, trader.ships[i].airlock.z));
                    data.shipRotation.Add(trader.ships[i].rotation);
                    data.shipOffside.Add(trader.ships[i].offside);
                    data.shipSprite.Add(trader.ships[i].tier);
                    data.shipCredits.Add(trader.ships[i].credits);
                    data.shipFaction.Add(trader.ships[i].faction);
                    data.shipIsRaiding.Add(trader.ships[i].raiding);
                    data.shipIsDropoff.Add(trader.ships[i].dropoff);
                    data.shipIsWaitingFor.Add(trader.ships[i].waitingFor);
                    for (int o = 0; o < trader.ships[i].res.Length; o++)
                    {
                        data.shipResources.Add(trader.ships[i].res[o]);
                        data.shipDemand.Add(trader.ships[i].demand[o]);
                        data.shipPrice.Add(trader.ships[i].price[o]);
                    }
                }
            }
        }
        //docks
        for (int i = 0; i < playerBuilder.docks.Count; i++)
        {
            data.docks.Add(new Vector3Int(playerBuilder.docks[i].x, playerBuilder.docks[i].y, playerBuilder.docks[i].z));
            // dockStatus is read with the same index as docks, so the two lists are written in
            // step.
            data.dockStatus.Add(playerBuilder.dockStatus[i]);
        }
        //tutorial
        data.doingTutorial = tutorial.doingTutorial;
        data.tutorialProgress = tutorial.node;
        // Each bulkhead's clearance values are concatenated with no separator; values 1, 0 and 1
        // give "101".
        for (int i = 0; i < playerBuilder.bulkheads.Count; i++)
        {
            data.bulkhead.Add(new Vector3Int(playerBuilder.bulkheads[i].x, playerBuilder.bulkheads[i].y, playerBuilder.bulkheads[i].z));
            string clear = string.Empty;
            for (int a = 0; a < playerBuilder.clearance[i].Length; a++)
            {
                clear += playerBuilder.clearance[i][a];
            }
            data.clearances.Add(clear);
        }
        //bombers
        data.numberOfBombers = 0;
        // If bomberHandler.self is null, numberOfBombers stays 0 and no bomber lists are filled.
        // Otherwise only active bombers are counted and stored.
        if (bomberHandler.self != null)
        {
            for (int i = 0; i < bomberHandler.self.bombers.Count; i++)
            {
                if (bomberHandler.self.bombers[i].active)
                {
                    data.numberOfBombers++;
                    data.bomberHealth.Add(bomberHandler.self.bombers[i].health);
                    data.bomberTimer.Add(bomberHandler.self.bombers[i].timer);
                    data.bomberDirection.Add(bomberHandler.self.bombers[i].direction);
                }
            }
        }
        //extra board data
        for (int i = 0; i < playerBuilder.self.asteroidResources.Length; i++)
        {
            for (int a = 0; a < playerBuilder.self.asteroidResources[i].Count; a++)
            {
                // Each value is paired with the index of the outer array it came from, stored as
                // the Vector2Int's y, so the nested arrays can be rebuilt from flat lists. A value
                // of 7 in asteroidResources[2] is stored as (7, 2).
                data.areaMinerals.Add(new Vector2Int(playerBuilder.self.asteroidResources[i][a], i));
                data.areaRichness.Add(new Vector2Int(playerBuilder.self.asteroidRichness[i][a], i));
            }
        }
        for (int i = 0; i < gas.gasses.Count; i++)
        {
            data.gasses.Add(new Vector3Int(gas.gasses[i].p.x, gas.gasses[i].p.y, gas.gasses[i].p.z));
            data.gasType.Add(gas.gasses[i].type);
        }
        data.mapResources = new int[playerBuilder.self.mapResources.Length];
        for (int i = 0; i < playerBuilder.self.mapResources.Length; i++)
        {
            data.mapResources[i] = playerBuilder.self.mapResources[i];
        }
        data.tradeBonus = trader.tradeBonus;
        data.credits = builderUI.credits;
        data.renown = builderUI.renown;
        data.meteorTimer = playerBuilder.self.meteorTimer;
        data.pirateDanger = playerBuilder.self.pirateDanger;
        data.climateDanger = playerBuilder.self.climateDanger;
        data.eventClock = playerBuilder.self.eventClock;
        data.actualTimestamp = playerBuilder.self.actualTimestamp;
        // Progress is stored in the order of builderUI.techs.Keys without the keys themselves, so
        // restoring it depends on that same order.
        foreach (int work in builderUI.techs.Keys)
        {
            data.researchProgress.Add(builderUI.techs[work].progress);
        }
        data.researchAssigned = builderUI.researchAssigned;
        // Station identity and system position come from maindata, so maindata must already
        // describe the current station when this runs.
        data.stationFileName = maindata.currentStation;
        data.stationName = maindata.currentStationName;
        data.systemLocation = maindata.location;
        data.systemBody = maindata.body;
        data.system = maindata.system;
        #endregion
    }
    /// <summary>
    /// Loads one station file into data without touching maindata or previousStations. It then
    /// loads the system by a fixed name and loads the ship data.
    /// </summary>
    static public void loadGameData(string filepath)
    {
        string toLoad = File.ReadAllText(filepath);
        data = JsonUtility.FromJson<gameData>(toLoad);
        planetHandler.loadSystem("Vacarro");
        shipHandler.loadShipData();
    }
    /// <summary>
    /// Full load. data and maindata are set before loadAllStationsIntoMemory runs because that
    /// method skips the file whose stationFileName matches data. The system is then loaded by the
    /// name stored in the station data.
    /// </summary>
    static public void loadGameData(string filepath, saveGameStats stats)
    {
        previousStations.Clear();
        string toLoad = File.ReadAllText(filepath);
        data = JsonUtility.FromJson<gameData>(toLoad);
        maindata = stats;
        loadAllStationsIntoMemory();
        planetHandler.loadSystem(data.systemName);
        shipHandler.loadShipData();
    }
    /// <summary>
    /// Opens the data for all stations and put them into memory.
    /// </summary>
    static public void loadAllStationsIntoMemory()
    {
        // Matches every file in the save folder whose name starts with "[STATION]", including the
        // current station, which is filtered out below.
        string[] allStation = Directory.GetFiles(saveAndLoad.thisSaveDirectory(), "[STATION]*");
        for (int i = 0; i < allStation.Length; i++)
        {
            if (File.Exists(allStation[i]))
            {
                string toLoad = File.ReadAllText(allStation[i]);
                gameData stationlogicData = JsonUtility.FromJson<gameData>(toLoad);
                // The current station is already in data, so it is compared by its stored
                // stationFileName and left out rather than held twice.
                if (stationlogicData.stationFileName == data.stationFileName)
                {
                    continue;
                }
                else {
                    previousStations.Add(stationlogicData);
                }
            }
        }
    }
    /// <summary>
    /// Linear search of the idle stations. When none matches it returns the active station's data,
    /// never null.
    /// </summary>
    static public gameData getStationByFileName(string fileName)
    {
        for (int i = 0; i < previousStations.Count; i++)
        {
            if (previousStations[i].stationFileName == fileName)
            {
                return previousStations[i];
            }
        }
        return data;
    }
    /// <summary>
    /// Compares only pos.y against systemLocation and pos.z against systemBody; pos.x is ignored.
    /// Falls back to data the same way getStationByFileName does.
    /// </summary>
    static public gameData getStationByLocation(Vector3Int pos)
    {
        for (int i = 0; i < previousStations.Count; i++)
        {
            if (previousStations[i].systemLocation == pos.y && previousStations[i].systemBody == pos.z)
            {
                return previousStations[i];
            }
        }
        return data;
    }
    /// <summary>
    /// Idle stations are checked first, and only the first match is renamed. If none matches, the
    /// active station is checked, and maindata's current name is updated too so gameData.json
    /// agrees with it.
    /// </summary>
    static public void renameStation(Vector3Int pos, string newName)
    {
        for (int i = 0; i < previousStations.Count; i++)
        {
            if (previousStations[i].systemLocation == pos.y && previousStations[i].systemBody == pos.z)
            {
                previousStations[i].stationName = newName;
                return;
            }
        }
        if (data.systemLocation == pos.y && data.systemBody == pos.z)
        {
            data.stationName = newName;
            maindata.currentStationName = newName;
        }
        else {
            Debug.Log("Something went wrong, couldnt find the station that you want to change the name of position = "+cord.msg(new cord(pos)));
        }
    }


    /// <summary>
    /// Applies results gathered while a station was idle. Every meeple whose unique ID appears in
    /// logic.deadMeeple has its entry removed at the same index from each per-meeple list, which
    /// keeps the lists parallel. The inventory is then overwritten from logic.resources.
    /// </summary>
    static public gameData applyIdleLogicToGameData(gameData logicData, idleLogic logic)
    {
        #region deadMeeple
        for (int i = 0; i < logic.deadMeeple.Count; i++)
        {
            for (int p = 0; p < logicData.meepUniqueID.Count; p++)
            {
                if (logicData.meepUniqueID[p] == logic.deadMeeple[i])
                {
                    logicData.meepBed.RemoveAt(p);
                    logicData.meepjobPos.RemoveAt(p);
                    logicData.meepjobIndex.RemoveAt(p);
                    logicData.meepIndoors.RemoveAt(p);
                    logicData.meepCarriedFood.RemoveAt(p);
                    logicData.meepCarriedFoodItem.RemoveAt(p);
                    logicData.meepCarriedMedicals.RemoveAt(p);
                    logicData.meepLog.RemoveAt(p);
                    logicData.meepMood.RemoveAt(p);
                    logicData.meepName.RemoveAt(p);
                    logicData.meeprole.RemoveAt(p);
                    logicData.meepRoom.RemoveAt(p);
                    logicData.meepskin.RemoveAt(p);
                    logicData.meepKnown.RemoveAt(p);
                    logicData.meepRelations.RemoveAt(p);
                    logicData.meepxcord.RemoveAt(p);
                    logicData.meepycord.RemoveAt(p);
                    logicData.meepzcord.RemoveAt(p);
                    logicData.meepHunger.RemoveAt(p);
                    logicData.meepHygiene.RemoveAt(p);
                    logicData.meepSleepLength.RemoveAt(p);
                    logicData.meepTiredness.RemoveAt(p);
                    logicData.meepOxygen.RemoveAt(p);
                    logicData.meepInjuryHealing.RemoveAt(p);
                    logicData.meepInjuryPart.RemoveAt(p);
                    logicData.meepInjuryType.RemoveAt(p);
                    logicData.meepInjuryInfected.RemoveAt(p);
                    logicData.meepInjuryProgress.RemoveAt(p);
                    logicData.meepInjuryPlacement.RemoveAt(p);
                    logicData.meepSuited.RemoveAt(p);
                    logicData.meepSocial.RemoveAt(p);
                    logicData.meepStrength.RemoveAt(p);
                    logicData.meepWorkEthic.RemoveAt(p);
                    logicData.meepConfidence.RemoveAt(p);
                    logicData.meepTrait1.RemoveAt(p);
                    logicData.meepTrait2.RemoveAt(p);
                    logicData.meepStress.RemoveAt(p);
                    logicData.meepJobLevels.RemoveAt(p);
                    logicData.meepJobExp.RemoveAt(p);
                    logicData.meepUniqueID.RemoveAt(p);
                }
            }
        }
        #endregion
        // A station saved with fewer inventory slots than the game now uses gets a new zero-filled
        // array of the current size before copying. For example, 10 saved slots with 12 current
        // gives 12 slots, all starting at 0.
        if (logicData.inventory.Length < inventory.inv.Length)
        {
            logicData.inventory = new int[inventory.inv.Length];
        }
        // Overwrites the start of the inventory with logic.resources. Slots beyond its length keep
        // whatever value they had after the step above.
        for (int i = 0; i < logic.resources.Length; i++)
        {
            logicData.inventory[i] = logic.resources[i];
        }
        return logicData;
    }
    /// <summary>
    /// Finds the idle logic for a station by matching stationName against
    /// playerBuilder.otherstations, and returns the data unchanged if none matches.
    /// </summary>
    static public gameData applyIdleLogicToGameData(gameData logicData)
    {
        for (int i = 0; i < playerBuilder.otherstations.Count; i++)
        {
            if (logicData.stationName == playerBuilder.otherstations[i].stationName)
            {
                idleLogic logic = playerBuilder.otherstations[i];
                return applyIdleLogicToGameData(logicData, logic);
            }
        }
        return logicData;
    }

    /// <summary>
    /// Switches play to the station at the given system position. The current station is saved
    /// first without trader ships, then moved into previousStations while the target moves into
    /// data. maindata is pointed at the new station, idle results are applied, and the singleplayer
    /// scene is loaded to build it.
    /// </summary>
    static public void changeCurrentStation(Vector3Int pos)
    {
        Debug.Log("sending to body: " + cord.msg(new cord(pos)));
        saveGameData(true);
        string filePath = string.Empty;
        for (int i = 0; i < previousStations.Count; i++)
        {
            if (previousStations[i].systemLocation == pos.y && previousStations[i].systemBody == pos.z)
            {
                filePath = previousStations[i].stationFileName;
                //re-add current data to back of queue
                previousStations.Add(data);
                //load new data
                data = previousStations[i];
                // Removing at i is still correct after the Add because the new entry went to the
                // end. With 3 idle stations and a match at index 1, data takes entry 1, the old
                // data becomes entry 3, and entry 1 is then removed.
                previousStations.RemoveAt(i);
                break;
            }
        }
        // An empty filePath means no idle station sits at that position and data was not swapped.
        // The method hides the loading screen, logs the positions it does know, and returns
        // without loading a scene.
        if (String.IsNullOrEmpty(filePath))
        {
            Debug.LogError("Could not find the station belonging to this body in pool of idle logics");
            planetHandler.self.loadScreen.SetActive(false);
            Debug.Log("previousStations.Count = " + previousStations.Count.ToString());
            for (int i = 0; i < previousStations.Count; i++)
            {
                Debug.Log("station (" + previousStations[i].systemLocation.ToString() + "," + previousStations[i].systemBody.ToString() + ")");
            }
            return;
        }
        maindata.currentStation = data.stationFileName;
        maindata.currentStationName = data.stationName;
        // The lookup matches by stationName, so it uses the name just taken from the new data.
        data = applyIdleLogicToGameData(data);

        SceneManager.LoadScene("singleplayer");
    }

    /// <summary>
    /// Writes the whole save: the active station, the shared maindata as gameData.json, and every
    /// idle station with its idle logic applied, followed by system, ship and faction data.
    /// currentSaveDirectory is set first, so later lookups through saveAndLoad use this save name.
    /// </summary>
    static public async void saveGameDataToFile(string fileName)
    {
        saveAndLoad.currentSaveDirectory = fileName;
        string completeFilepath = Path.Combine(saveAndLoad.mainDirectory, "[SAVE]" + fileName);
        // When this check finds nothing at the folder path, the folder is created through
        // saveAndLoad.createNewDirectory.
        if (!File.Exists(completeFilepath))
        {
            saveAndLoad.createNewDirectory(fileName);
        }

        string o = JsonUtility.ToJson(data);
        string filepath = Path.Combine(completeFilepath, "[STATION]" + data.stationFileName + ".json");
        File.WriteAllText(filepath, o);
        // Set before maindata is serialized so that gameData.json names the station just written.
        maindata.currentStation = data.stationFileName;

        o = JsonUtility.ToJson(maindata);
        filepath = Path.Combine(completeFilepath, "gameData.json");
        File.WriteAllText(filepath, o);


        for (int i = 0; i < previousStations.Count; i++)
        {
            for (int a = 0; a < playerBuilder.otherstations.Count; a++)
            {
                // Idle logic is matched here by filePath against stationFileName, while the
                // single-argument overload matches by stationName.
                if (playerBuilder.otherstations[a].filePath == previousStations[i].stationFileName)
                {
                    // The result is stored back into previousStations, so the applied changes also
                    // remain in memory after saving.
                    previousStations[i] = applyIdleLogicToGameData(previousStations[i], playerBuilder.otherstations[a]);
                    break;
                }
            }

            filepath = Path.Combine(completeFilepath, "[STATION]" + previousStations[i].stationFileName + ".json");
            o = JsonUtility.ToJson(previousStations[i]);
            File.WriteAllText(filepath, o);
        }

        // Called after all station files are written; FactionHandler is given the save folder path
        // directly.
        planetHandler.saveSystem();
        shipHandler.saveShipData();
        FactionHandler.SaveFactions(completeFilepath);
    }


    #endregion

}
