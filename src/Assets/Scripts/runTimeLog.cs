/*
 * Runs an in-game debug console: typed text is matched against a fixed command table and echoed
 * with a canned reply into a scrolling log. The command's table index is then passed to a large
 * switch that edits game state held in other static classes. Output goes through two log
 * overloads, which recolor error markers, pass the text through locHandler translation and fill a
 * pooled line taken from getLogLine. The pool lives in a static list capped at 100 entries and is
 * emptied in Awake, so the instance must wake before anything logs through self. The commands and
 * commandResponse lists are parallel and must keep the same order.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Component that owns the console UI, keeps the pool of log lines and turns command text into
/// calls on other game systems.
/// </summary>
public class runTimeLog : MonoBehaviour
{
    /// <summary>
    /// Parent for every instantiated log line, and the layout that is rebuilt after each line is
    /// written or the menu is toggled.
    /// </summary>
    public RectTransform content;
    /// <summary>
    /// Template cloned for each new log line; only its loggedLine component is kept in lines.
    /// </summary>
    public GameObject linePrefab;
    /// <summary>
    /// Text source for sendCommand when it is called without an action; it is emptied after every
    /// command.
    /// </summary>
    public InputField commandLine;
    /// <summary>
    /// Set in Awake so other code can reach the console as runTimeLog.self; a later Awake replaces
    /// it.
    /// </summary>
    public static runTimeLog self;

    /// <summary>
    /// Static pool of line components. It outlives a single instance, which is why Awake destroys
    /// and forgets any entries left from an earlier one.
    /// </summary>
    public static List<loggedLine> lines = new List<loggedLine>();
    /// <summary>
    /// Panel shown and hidden by toggleLog and clear.
    /// </summary>
    public GameObject logMenu;

    /// <summary>
    /// Command words matched exactly and case-sensitively against the first space-separated token;
    /// a word's position is the case number run in executeCommand, so adding or reordering entries
    /// means changing commandResponse and the switch to match.
    /// </summary>
    private List<string> commands = new List<string>
    {
        "test", //0
        "spawnmob", //1
        "injure", //2
        "spawnmeep", //3
        "newgame", //4
        "tutorial", //5
        "meteors", //6
        "null", //7
        "credits", //8
        "kill", //9
        "spawntrader", //10
        "renown", //11
        "res", //12
        "tutnode", //13
        "rep", //14
        "spawnraid", //15
        "spawndrop", //16
        "newsystem", //17
        "oxygen", //18
        "fill", //19
        "empty", //20
        "event", //21
        "newtrack", //22
        "celldata", //23
        "editskill", //24
        "editattributes", //25
        "edittraits", //26
        "cursortext", //27
        "bombers", //28
        "jobdata", //29
        "spawninvade", //30
        "factiongrowth", //31
        "tuttoggle", //32
        "edgespawn", //33
        "derelict", //34
        "editresearch", //35
        "campflag", //36
        "poo", //37
        "flag", //38
        "tribute", //39
        "editplanet", //40
        "addplanet", //41
        "addmoon", //42
        "adddebris", //43
        "addmineral", //44
        "removemineral", //45
        "addstation", //46
        "removemoons", //47
        "wipeoccupants", //48
        "togglemeteors", //49
        "correctdistances", //50
        "butcher", //51
        "squidcheck", //52
        "campsystem", //53
        "togglecampaign", //54
        "eventcheck" //55
    };

    /// <summary>
    /// Replies logged under the echoed command, taken by the same index as commands; both lists
    /// hold 56 entries, so "eventcheck" at 55 pairs with the last reply here.
    /// </summary>
    private List<string> commandResponse = new List<string>
    {
        "the command log seems to be working just fine...",
        "spawned mob...",
        "applying injury...",
        "spawning a new meeple...",
        "new game state setup...",
        "starting tutorial...",
        "meteor shower initiated",
        "null",
        "edited credits",
        "they had it coming...",
        "trader inbound",
        "edited renown",
        "edited resource",
        "triggering node...",
        "adjusted reputation...",
        "raiding ship incoming...",
        "worker drop off incoming...",
        "generating new system...",
        "replenished all rooms...",
        "filling all channels...",
        "emptying all channels...",
        "attempting to run event...",
        "playing new track...",
        "analysing cell...",
        "editing meeple skill...",
        "editing meeple attributes...",
        "editing meeple traits...",
        "putting text on cursor...",
        "spawning bombers...",
        "checking job data...",
        "spawning invaders...",
        "simulating faction growth...",
        "toggling tutorial...",
        "spawning meeple on map edge...",
        "adding derelict location...",
        "editing research progress...",
        "setting campaign flag...",
        "running sentient poop event...",
        "editing game flag...",
        "running tribute demand event...",
        "editing system body...",
        "adding new system body...",
        "adding moon to body...",
        "adding debris to body...",
        "adding mineral...",
        "removing mineral...",
        "adding station to planet...",
        "removing all extra bodies...",
        "removing all stations and inhabitants...",
        "toggling meteors in this location...",
        "correcting system location distances...",
        "killing all mobs...",
        "checking squid event...",
        "loading campaign system...",
        "toggling campaign mode...",
        "checking if event is stuck...",
    };

    /// <summary>
    /// Registers this instance as self, then destroys every surviving line object and clears the
    /// pool so indexes start from zero again.
    /// </summary>
    private void Awake()
    {
        self = this;
        for (int i = 0; i < lines.Count; i++)
        {
            // Unity's overloaded null test is also true for objects that were already destroyed,
            // so lines freed with an earlier scene are skipped instead of being destroyed twice.
            if (lines[i] != null)
            {
                Destroy(lines[i].gameObject);
            }
        }
        lines.Clear();
    }

    /// <summary>
    /// Returns an index in lines that the caller can overwrite: the first line whose GameObject is
    /// inactive, or a newly instantiated line appended at the end.
    /// </summary>
    private int getLogLine()
    {
        // Trims the oldest entries until 99 remain, so that after a possible append below the pool
        // never exceeds 100. For example, with 100 active lines the first one is destroyed and
        // removed, and then a new one is added as index 99.
        while (lines.Count > 99)
        {
            if (lines[0] != null) Destroy(lines[0].gameObject);
            lines.RemoveAt(0);
        }

        // Reuse is preferred over instantiation; lines are only added when every pooled line is
        // active.
        for (int i = 0; i < lines.Count; i++)
        {
            if (!lines[i].gameObject.activeSelf)
            {
                return i;
            }
        }

        // The -1 start value is always replaced, because the new line has just been appended and
        // sits at Count - 1.
        int startVal = -1;
        GameObject newLine = Instantiate(linePrefab, content);
        lines.Add(newLine.GetComponent<loggedLine>());
        startVal = lines.Count - 1;

        return startVal;
    }

    /// <summary>
    /// logs a line to the runtime log
    /// </summary>
    /// <param name="msg"></param>
    public void log(string msg)
    {
        try
        {
            // Marks errors in red before translation, so the inserted rich-text tags also go
            // through getMeeptranslation.
            msg = colorCheck(msg);
            msg = locHandler.getMeeptranslation(msg);
            int startVal = getLogLine();
            lines[startVal].txt.text = msg;
            // Stores (-1,-1,-1) as the line's position, unlike the overload below, which stores
            // the caller's cord.
            lines[startVal].p = new cord(new cord(-1, -1, -1));
            // Activation comes last so that a reused line shows its new text and position
            // together.
            lines[startVal].gameObject.SetActive(true);
            // Recalculates the content layout in the same frame, so the new line is placed at once
            // instead of on the next layout pass.
            LayoutRebuilder.ForceRebuildLayoutImmediate(content);
        }
        catch (System.Exception e)
        {
            // Any failure in translating, pooling or writing is reported to the Unity console with
            // the exception message, and the line is dropped.
            Debug.LogError("runTimeLog failed to log a line in the tilde Console, wtf happened? - " + e.Message);
        }
    }

    /// <summary>
    /// logs a cord with the runtimelog at a specific cord value. used for marking things like path errors and such.
    /// </summary>
    /// <param name="msg">messae being logged</param>
    /// <param name="newcord">actual cord</param>
    public void log(string msg, cord newcord)
    {
        // Same steps as the plain overload, but the line keeps newcord as its position.
        try
        {
            msg = colorCheck(msg);
            msg = locHandler.getMeeptranslation(msg);
            int startVal = getLogLine();
            lines[startVal].txt.text = msg;
            lines[startVal].p = newcord;
            lines[startVal].gameObject.SetActive(true);
            LayoutRebuilder.ForceRebuildLayoutImmediate(content);
        }
        catch
        {
            // Exception details are discarded here; only a fixed message reaches the Unity
            // console.
            Debug.LogError("runTimeLog failed to log a line in the tilde Console, wtf?");
        }
    }

    /// <summary>
    /// Wraps every occurrence of the literal "!!!ERROR!!!" in a red color tag; all other text is
    /// returned unchanged.
    /// </summary>
    private string colorCheck(string msg)
    {
        msg = msg.Replace("!!!ERROR!!!", "<color=red>!!!ERROR!!!</color>");
        return msg;
    }

    /// <summary>
    /// Only hides the log panel; logged lines stay in lines and reappear when the panel is shown
    /// again.
    /// </summary>
    public void clear()
    {
        logMenu.SetActive(false);
    }

    public void toggleLog()
    {
        // Flips the panel and rebuilds the layout right away, so lines written while it was hidden
        // are laid out correctly when it opens.
        logMenu.SetActive(!logMenu.activeSelf);
        LayoutRebuilder.ForceRebuildLayoutImmediate(content);
    }

    /// <summary>
    /// takes the input from the commandLine and uses it to try and execute code.
    /// </summary>
    public void sendCommand(string action = "")
    {
        // An empty or null action falls back to whatever is typed in commandLine, which allows
        // both UI submission and calls from code with a ready string.
        if (string.IsNullOrEmpty(action))
        {
            action = commandLine.text;
        }

        string command = action;
        // Only the text before the first space picks the command; the rest stays in command for
        // executeCommand to split again.
        string code = command.Split(' ')[0];
        bool isCommand = commands.Contains(code);
        System.Text.StringBuilder strBuild = new System.Text.StringBuilder();
        // The log entry is the full typed text, a newline, and then the reply; "credits 500" logs
        // "credits 500" over "edited credits" and then runs case 8.
        strBuild.Append(command).AppendLine();
        if (isCommand)
        {
            int num = commands.IndexOf(code);
            strBuild.Append(commandResponse[num]);
            // The echo is logged before execution, so anything the command logs appears below it.
            log(strBuild.ToString());
            executeCommand(num, command);
        }
        else
        {
            // Unknown words are echoed in quotes with a not-found note, and nothing runs.
            strBuild.Append("\"").Append(command).Append("\"").Append(" command not found");
            log(strBuild.ToString());
        }

        // Cleared for both known and unknown commands, including ones passed in as action.
        commandLine.text = string.Empty;
    }

    /// <summary>
    /// executes the command, setting a number of internal variables
    /// </summary>
    private void executeCommand(int num, string cmd)
    {
        //used throughout
        string[] args = cmd.Split(' ');

        // Shared holders reused by several cases; each case that relies on one sets or parses it
        // again before use, apart from the defaults given here.
        int meepReference = -1;
        int location = 1;
        int faction = 0;
        int gnum = 100;

        //actual things
        int Type = 0;
        int surface = 0;
        int TexID = 0;
        int debris = 0;
        int Type2 = 0;
        int Richness = 0;

        // Body returned by planetHandler.GetBody for the currently viewed body and location, used
        // by the system-editing cases.
        systemBody SB = null;

        switch (num)
        {
            case 0:
                //command log test response 
                break;
            case 1:
                // Expects "spawnmob [type] [(x,y,z)]"; the mob type defaults to 0 and the position
                // to the player builder's position.
                int spawnMobType = 0;
                int x = 0;
                int y = 0;
                int z = 0;
                cord spawnLoc = playerBuilder.self.p;
                string[] commandSplit = cmd.Split(' ');
                if (commandSplit.Length > 1)
                {
                    int.TryParse(commandSplit[1].Replace("spawnmob", string.Empty).Trim(), out spawnMobType);
                }

                if (commandSplit.Length > 2)
                {
                    // Parentheses are removed and the text is split on commas. Since args are
                    // split on spaces, the coordinate must be written without spaces, e.g.
                    // "(10,5,3)".
                    string[] cordSplit = commandSplit[2].Replace("(", string.Empty).Replace(")", string.Empty).Split(',');
                    if (cordSplit.Length == 3)
                    {
                        int.TryParse(cordSplit[0], out x);
                        int.TryParse(cordSplit[1], out y);
                        int.TryParse(cordSplit[2], out z);
                        // A position outside cellInRange is ignored and the spawn falls back to
                        // the player builder's position.
                        if (playerBuilder.cellInRange(new cord(x, y, z)))
                        {
                            spawnLoc = new cord(x, y, z);
                        }
                    }
                }
                playerBuilder.self.spawnMob(spawnMobType, spawnLoc);
                break;
            case 2:
                // Finds the first meeple whose name matches the argument, ignoring case.
                meepReference = -1;
                string meepName = string.Empty;
                if (cmd.Split(' ').Length > 1)
                {
                    meepName = cmd.Split(' ')[1];
                }

                for (int i = 0; i < meeple.meeps.Count; i++)
                {
                    if (string.Equals(meeple.meeps[i].meepName, meepName, System.StringComparison.OrdinalIgnoreCase))
                    {
                        meepReference = i;
                        break;
                    }
                }

                if (meepReference != -1)
                {
                    meeple.meeps[meepReference].newInjury();
                    log("Applied random injury to " + meepName + string.Empty);
                }
                else
                {
                    // With no name given, meepName is empty; unless some meeple has an empty name,
                    // this branch then injures every meeple in meeple.meeps.
                    log("couldn't find meeple with name '" + meepName + "'. Injuring everyone instead.");
                    for (int i = 0; i < meeple.meeps.Count; i++)
                    {
                        meeple.meeps[i].newInjury();
                    }
                }
                break;
            case 3:
                // Same coordinate parsing as spawnmob, but the coordinate is the first argument:
                // "spawnmeep (x,y,z)".
                int meepSpawnX = 0;
                int meepSpawnY = 0;
                int meepSpawnZ = 0;
                cord meepSpawnLoc = playerBuilder.self.p;
                string[] meepCmdSplit = cmd.Split(' ');
                if (meepCmdSplit.Length > 1)
                {
                    string[] cordSplit = meepCmdSplit[1].Replace("(", string.Empty).Replace(")", string.Empty).Split(',');
                    if (cordSplit.Length == 3)
                    {
                        int.TryParse(cordSplit[0], out meepSpawnX);
                        int.TryParse(cordSplit[1], out meepSpawnY);
                        int.TryParse(cordSplit[2], out meepSpawnZ);
                        if (playerBuilder.cellInRange(new cord(meepSpawnX, meepSpawnY, meepSpawnZ)))
                        {
                            meepSpawnLoc = new cord(meepSpawnX, meepSpawnY, meepSpawnZ);
                        }
                    }
                }

                builderUI.self.spawnMeeple(meepSpawnLoc);
                break;
            case 4:
                playerBuilder.self.newGameSetup();
                break;
            case 5:
                // Triggers whatever node tutorial.node currently holds; tutnode sets that value.
                tutorial.self.triggerNode(tutorial.node);
                break;
            case 6: //initiate the meteor shower type thing
                // Meteor count defaults to 30 when no argument is given; a non-numeric argument
                // gives 0.
                int num2 = 30;
                if (cmd.Split(' ').Length > 1)
                {
                    int.TryParse(cmd.Split(' ')[1], out num2);
                }

                playerBuilder.self.startMeteorShower(num2);
                break;
            // The "null" command has no action beyond the echoed reply.
            case 7:

                break;//credits
            case 8:
                // Adds a signed amount, so "credits -200" lowers the balance; updateCredits is
                // then called so the new value is displayed.
                int creditAmount = 0;
                if (cmd.Split(' ').Length > 1)
                {
                    int.TryParse(cmd.Split(' ')[1], out creditAmount);
                }

                builderUI.credits += creditAmount;
                builderUI.self.updateCredits();
                break;
            case 9: //kill a meeple
                meepReference = -1;
                string killTarget = string.Empty;
                if (cmd.Split(' ').Length > 1)
                {
                    killTarget = cmd.Split(' ')[1];
                }

                // Same case-insensitive first-match name lookup as injure, but a missing name only
                // logs and kills no one.
                for (int i = 0; i < meeple.meeps.Count; i++)
                {
                    if (string.Equals(meeple.meeps[i].meepName, killTarget, System.StringComparison.OrdinalIgnoreCase))
                    {
                        meepReference = i;
                        break;
                    }
                }
                if (meepReference != -1)
                {
                    // The kill is carried out through the meeple's suffocate method.
                    meeple.meeps[meepReference].suffocate();
                    log("DIE " + killTarget + "!!! MWAHAHAHA");
                }
                else
                {
                    log("couldn't find meeple with name '" + killTarget + "'");
                }
                break;
            case 10:
                // Trader count defaults to 1; "spawntrader 3" calls spawnTrader three times, and
                // zero or a negative count spawns none.
                int spawnAmount = 1;
                string[] arguments = cmd.Split(' ');
                if (arguments.Length > 1)
                {
                    int.TryParse(arguments[1].Replace("spawntrader", string.Empty).Trim(), out spawnAmount);
                }

                for (int i = 0; i < spawnAmount; i++)
                {
                    trader.self.spawnTrader();
                }
                break;
            case 11:
                // Renown change defaults to 1 when no amount is given; the value is passed to
                // editRenown as given, sign included.
                int renownAmount = 1;
                string[] cmdargs = cmd.Split(' ');
                if (cmdargs.Length > 1)
                {
                    int.TryParse(cmdargs[1].Replace("renown", string.Empty).Trim(), out renownAmount);
                }

                builderUI.editRenown(renownAmount);
                break;
            case 12:
                int itemID = 0;
                int itemVal = 0;
                string[] cmdargs2 = cmd.Split(' ');
                // Both an item id and an amount are required; "res 4 50" calls
                // inventory.editItem(4, 50), and fewer tokens only print the usage.
                if (cmdargs2.Length > 2)
                {
                    int.TryParse(cmdargs2[1].Trim(), out itemID);
                    int.TryParse(cmdargs2[2].Trim(), out itemVal);
                    inventory.editItem(itemID, itemVal);
                }
                else
                {
                    log("res [id] [amount]");
                }
                break;
            case 13:
                int startNODE = 0;
                int nextNODE = 0;
                string[] cmdargs3 = cmd.Split(' ');
                if (cmdargs3.Length > 2)
                {
                    int.TryParse(cmdargs3[1].Trim(), out startNODE);
                    int.TryParse(cmdargs3[2].Trim(), out nextNODE);
                    // Sets the current and next tutorial node and turns the tutorial flag on, but
                    // does not trigger the node; the tutorial command does that.
                    tutorial.node = startNODE;
                    tutorial.nextNode = nextNODE;
                    tutorial.doingTutorial = true;
                }
                else
                {
                    log("tutnode [id] [next id]");
                }
                break;
            case 14:
                int faction2 = 0;
                int repAdd = 0;
                string[] cmdargs4 = cmd.Split(' ');
                if (cmdargs4.Length > 2)
                {
                    int.TryParse(cmdargs4[1].Trim(), out faction2);
                    int.TryParse(cmdargs4[2].Trim(), out repAdd);
                    // Adds the signed amount to the Alliance value of the faction at that index in
                    // FactionHandler.Factions.
                    FactionHandler.Factions[faction2].Alliance += repAdd;
                }
                else
                {
                    log("rep [faction id] [amount]");
                }
                break;//raiding ship
            case 15:
                // -1 means no level was given and is replaced by a random value; a non-numeric
                // argument parses to 0 and therefore picks level 0 instead of a random one.
                int raidLev = -1;
                string[] cmdargs5 = cmd.Split(' ');
                if (cmdargs5.Length > 1)
                {
                    int.TryParse(cmdargs5[1].Trim(), out raidLev);
                }

                if (raidLev == -1)
                {
                    raidLev = UnityEngine.Random.Range(0, 4); //random(0/1/2/3) range of raiding types
                }

                // Same call as the drop-off command except for the second argument, 2 here and 1
                // there.
                trader.self.spawnTrader(raidLev, 2);
                break;
            case 16: //drop off
                int dropLEv = -1;
                string[] cmdargs6 = cmd.Split(' ');
                if (cmdargs6.Length > 1)
                {
                    int.TryParse(cmdargs6[1].Trim(), out dropLEv);
                }

                if (dropLEv == -1)
                {
                    dropLEv = UnityEngine.Random.Range(0, 4); //random(0/1/2/3) range of raiding types
                }

                trader.self.spawnTrader(dropLEv, 1);
                break;//new system
            case 17:
                // The system type defaults to -1; the transplant flag is true unless a third token
                // is given.
                int spawnSystemType = -1;
                bool transplantAllowed = true;
                if (args.Length > 1)
                {
                    int.TryParse(args[1], out spawnSystemType);
                }

                if (args.Length > 2)
                {
                    // Only the exact texts "True" and "true" count as true; any other third token,
                    // "TRUE" included, turns transplanting off.
                    transplantAllowed = (args[2] == "True" || args[2] == "true");
                }

                // The new system's data is generated first, and then generateSystemFromLocations
                // is called; the second call comes after the first.
                planetHandler.generateNewRandomSystem(spawnSystemType, transplantAllowed);
                planetHandler.self.generateSystemFromLocations();
                break;
            case 18: //refresh oxygen
                // Each room's oxygen is set to its entry count times 100, so a room of 12 entries
                // gets 1200. The two lists are read by the same index.
                for (int i = 0; i < playerBuilder.roomOxygen.Count; i++)
                {
                    playerBuilder.roomOxygen[i] = playerBuilder.rooms[i].Count * 100;
                }
                break;
            case 19: //fill channels
                // Every slot of every channel is set to its matching channelMax value; the outer
                // bound is channels.Length and the inner one is the per-channel count in
                // channelAmount.
                for (int i = 0; i < playerBuilder.channels.Length; i++)
                {
                    for (int j = 0; j < playerBuilder.channelAmount[i].Count; j++)
                    {
                        playerBuilder.channelAmount[i][j] = playerBuilder.channelMax[i][j];
                    }
                }
                break;
            case 20: //empty channels
                // Same traversal as fill, but each amount is set to 0.
                for (int i = 0; i < playerBuilder.channels.Length; i++)
                {
                    for (int j = 0; j < playerBuilder.channelAmount[i].Count; j++)
                    {
                        playerBuilder.channelAmount[i][j] = 0;
                    }
                }
                break;
            case 21: //play event
                string eventName = string.Empty;
                if (cmd.Split(' ').Length > 1)
                {
                    eventName = cmd.Split(' ')[1];
                    // Tokens after the event name are passed on as event arguments: "event Foo a
                    // b" gives {"a","b"}, and a bare name gives an empty array.
                    string[] eventArgs = new string[0];
                    if (args.Length > 2)
                    {
                        eventArgs = new string[args.Length - 2];
                        for (int i = 0; i < eventArgs.Length; i++)
                        {
                            eventArgs[i] = args[i + 2];
                        }
                    }

                    // The arguments are stored on the handler before LoadEvent, so the event reads
                    // this command's values and not those of an earlier event.
                    EventSystemHandler.self.args = eventArgs;
                    EventSystemHandler.LoadEvent(eventName);
                }
                else
                {
                    log("event [event name (case sensitive)]");
                }
                break;
            case 22: //new track
                int trackID = 0;
                // With no argument nothing plays; otherwise the number indexes
                // playerBuilder.loadedtracks directly, and a non-numeric value selects track 0.
                if (args.Length > 1)
                {
                    int.TryParse(args[1], out trackID);
                    AudioHandler.self.newSoundtrack(playerBuilder.self.loadedtracks[trackID]);
                }
                break;
            case 23: //display cell info
                // Reports on the player builder's position unless a cord string is given; the
                // out-of-range note is only logged, and the lookups below still run.
                cord cell = playerBuilder.self.p;
                if (args.Length > 1)
                {
                    cord.GetCordFromString(args[1], out cell);
                }

                log("cell: " + cord.msg(cell));
                if (!playerBuilder.cellInRange(cell))
                {
                    log("cell out of range: min is (0,0,0) and max (63,63,31)");
                }

                log("cellID: " + playerBuilder.getCellID(cell));
                log("itemID: " + playerBuilder.getItemID(cell));
                // roomID and channelID are indexed as [z, x, y], not x, y, z.
                log("roomID: " + playerBuilder.roomID[cell.z, cell.x, cell.y]);
                string textPre = string.Empty;
                // Joins one value per channel slot along the fourth dimension with commas, e.g.
                // "0,3,0" for three slots.
                for (int i = 0; i < playerBuilder.channelID.GetLength(3); i++)
                {
                    if (i != 0)
                    {
                        textPre += ",";
                    }

                    textPre += playerBuilder.channelID[cell.z, cell.x, cell.y, i].ToString();
                }
                log("channelID: " + textPre);
                log("jobs: " + meeple.isJobHere(cell));
                // After the report, the job cell at the same position is updated with a false
                // flag.
                playerBuilder.self.updateJobCell(cell.x, cell.y, cell.z, false);
                break;
            case 24: //edit skill
                // Requires exactly "editskill name skill amount"; an extra or missing token prints
                // the usage.
                if (args.Length == 4)
                {
                    meepReference = -1;
                    for (int i = 0; i < meeple.meeps.Count; i++)
                    {
                        if (string.Equals(meeple.meeps[i].meepName, args[1], System.StringComparison.OrdinalIgnoreCase))
                        {
                            meepReference = i;
                            break;
                        }
                    }

                    if (meepReference == -1)
                    {
                        log("No meeple found with that name");
                        break;
                    }

                    int skillID = -1;
                    int skillDelta = -1;
                    int.TryParse(args[2], out skillID);
                    int.TryParse(args[3], out skillDelta);

                    // The skill number must be a valid index into meeple.roles; the same number
                    // then indexes the meeple's jobExp and jobLevels.
                    if (skillID < 0 || skillID >= meeple.roles.Length)
                    {
                        log("Not a valid skill number");
                        break;
                    }

                    // Experience toward the skill is reset and the level is shifted by the signed
                    // amount, with a floor of 0. A level of 3 with an amount of -5 ends at 0.
                    meeple.meeps[meepReference].jobExp[skillID] = 0;
                    meeple.meeps[meepReference].jobLevels[skillID] += skillDelta;

                    if (meeple.meeps[meepReference].jobLevels[skillID] < 0)
                    {
                        meeple.meeps[meepReference].jobLevels[skillID] = 0;
                    }
                }
                else
                {
                    log("editskill [meepName] [skillnumber] [amount]");
                }
                break;
            case 25: //edit attributes
                // Requires exactly a name and four numbers; any other token count prints the
                // usage.
                if (args.Length == 6)
                {
                    meepReference = -1;
                    for (int i = 0; i < meeple.meeps.Count; i++)
                    {
                        if (string.Equals(meeple.meeps[i].meepName, args[1], System.StringComparison.OrdinalIgnoreCase))
                        {
                            meepReference = i;
                            break;
                        }
                    }

                    if (meepReference == -1)
                    {
                        log("No meeple found with that name");
                        break;
                    }

                    // Each parsed value is clamped to 0–5, so "editattributes Bo 7 -1 3 2" stores
                    // 5, 0, 3, 2. Non-numbers become 0.
                    int[] attributes = new int[4] { -1, -1, -1, -1 };
                    int.TryParse(args[2], out attributes[0]);
                    int.TryParse(args[3], out attributes[1]);
                    int.TryParse(args[4], out attributes[2]);
                    int.TryParse(args[5], out attributes[3]);

                    for (int i = 0; i < attributes.Length; i++)
                    {
                        if (attributes[i] < 0)
                        {
                            attributes[i] = 0;
                        }

                        if (attributes[i] > 5)
                        {
                            attributes[i] = 5;
                        }
                    }

                    // Arguments map in usage order: physical to strengthTrait, willpower to
                    // confidenceTrait, intelligence to workEthic and social to socialTrait.
                    meeple.meeps[meepReference].strengthTrait = attributes[0];
                    meeple.meeps[meepReference].confidenceTrait = attributes[1];
                    meeple.meeps[meepReference].workEthic = attributes[2];
                    meeple.meeps[meepReference].socialTrait = attributes[3];
                }
                else
                {
                    log("editattribute [meepName] [physical] [willpower] [intelligence] [social]");
                }
                break;
            case 26: //edit traits
                if (args.Length == 4)
                {
                    meepReference = -1;
                    for (int i = 0; i < meeple.meeps.Count; i++)
                    {
                        if (string.Equals(meeple.meeps[i].meepName, args[1], System.StringComparison.OrdinalIgnoreCase))
                        {
                            meepReference = i;
                            break;
                        }
                    }

                    if (meepReference == -1)
                    {
                        log("No meeple found with that name");
                        break;
                    }

                    int trait1 = -1;
                    int trait2 = -1;
                    int.TryParse(args[2], out trait1);
                    int.TryParse(args[3], out trait2);

                    // Only the upper bound against miscTraitDescription is checked, so -1 passes
                    // and is stored as given; the usage text offers -1 for no trait.
                    if (trait1 < meeple.miscTraitDescription.Length && trait2 < meeple.miscTraitDescription.Length)
                    {
                        // The meeple's trait list is replaced outright by these two values, not
                        // merged with the old list.
                        meeple.meeps[meepReference].miscTraits = new List<int>
                        {
                            trait1,
                            trait2
                        };
                    }
                    else
                    {
                        log("Invalid trait number given");
                    }
                }
                else
                {
                    log("edittraits [meepName] [trait1 number] [trait2 number] (-1 for no trait)");
                }
                break;
            case 27: //cursortext
                // Removes every "cursortext " substring from the command, so the rest, spaces
                // included, is shown in red at the cursor.
                string msg =  cmd.Replace("cursortext ", string.Empty);
                builderUI.self.showCursorInfo(msg, Color.red);
                break;
            case 28: //bombers
                // Bomber count defaults to 3.
                int number = 3;
                if (args.Length > 1)
                {
                    int.TryParse(args[1], out number);
                }

                bomberHandler.self.spawnBombers(number);
                break;
            case 29: //view jobs
                // -1 lists every role; a number lists that role alone in more detail; a
                // non-numeric argument parses to 0 and lists role 0.
                int roleNum = -1;
                if (args.Length > 1)
                {
                    int.TryParse(args[1], out roleNum);
                }

                if (roleNum == -1)
                {
                    for (int i = 0; i < meeple.jobs.Length; i++)
                    {
                        log("role: " + meeple.roles[i]);

                        // Each role's jobs are read as a dictionary keyed by cord, with a list of
                        // job objects as each value; the overview prints only the suspended state
                        // of each job.
                        IDictionaryEnumerator job = meeple.jobs[i].GetEnumerator();
                        while (job.MoveNext())
                        {
                            List<global::job> jobCell = (List<global::job>)job.Value;
                            log(cord.msg((cord)job.Key));
                            for (int j = 0; j < jobCell.Count; j++)
                            {
                                log("suspended: " + jobCell[j].suspended);
                            }
                        }
                    }
                }
                else if (roleNum < meeple.jobs.Length)
                {
                    IDictionaryEnumerator job = meeple.jobs[roleNum].GetEnumerator();
                    log("role: " + meeple.roles[roleNum]);
                    while (job.MoveNext())
                    {
                        List<global::job> jobCell = (List<global::job>)job.Value;
                        log(cord.msg((cord)job.Key));
                        for (int j = 0; j < jobCell.Count; j++)
                        {
                            // For role 10, each job's patient name is printed when one is set.
                            if (roleNum == 10 && jobCell[j].patient != null)
                            {
                                log("patient: " + jobCell[j].patient.meepName);
                            }

                            log("suspended: " + jobCell[j].suspended);
                            log("assigned: " + jobCell[j].assigned);
                            // noPaths is true when the job has recorded at least one entry in
                            // noPathID.
                            log("noPaths: " + (jobCell[j].noPathID.Count > 0));
                        }
                    }
                }
                else
                {
                    log("invalid job type");
                }
                break;
            case 30: //spawn invaders
                // The default count grows with difficulty: 3 plus dataController.data.difficulty,
                // so difficulty 2 spawns 5.
                int amount2 = 3 + dataController.data.difficulty;
                if (args.Length > 1)
                {
                    int.TryParse(args[1], out amount2);
                }

                // A single edge cord is picked, and every invader, of mob type 5, spawns at that
                // same cell.
                cord pos = playerBuilder.self.randomEdgeCord();
                for (int i = 0; i < amount2; i++)
                {
                    playerBuilder.self.spawnMob(5, pos);
                }
                break;
            case 31: //simulate faction growth
                // Every faction gets the same growth amount, 10 by default, through
                // FactionHandler.FactionGrowth by index.
                int amount3 = 10;
                if (args.Length > 1)
                {
                    int.TryParse(args[1], out amount3);
                }

                log("adding growth to all factions...");
                for (int i = 0; i < FactionHandler.Factions.Count; i++)
                {
                    FactionHandler.self.FactionGrowth(i, amount3);
                }
                break;
            case 32: //toggle tutorial
                tutorial.doingTutorial = !tutorial.doingTutorial;
                break;
            case 33: //spawn meeple on edge
                // Expects "edgespawn [role] [name]"; the role defaults to 0 and the name to a
                // random one from nameList.
                int prof = 0;
                string newMeepName = nameList.getRandomName();
                if (args.Length > 1)
                {
                    int.TryParse(args[1], out prof);
                }

                if (args.Length > 2)
                {
                    newMeepName = args[2];
                }

                cord meepPos = playerBuilder.self.randomEdgeCord();
                meeple newMeep = builderUI.self.spawnMeeple(meepPos);
                newMeep.suited = true; //the map's edge is open space: one who comes from it comes in a suit
                newMeep.role = prof;
                // The chosen or random name goes to the GameObject's name; meepName is only
                // replaced below when a name was typed.
                newMeep.name = newMeepName;
                if (prof > 0)
                {
                    // A role above 0 gets a starting level from 9 to 14, since Random.Range with
                    // ints excludes the upper bound.
                    newMeep.jobLevels[prof] = UnityEngine.Random.Range(9, 15);
                }

                if (args.Length > 2)
                {
                    newMeep.meepName = args[2];
                }

                // Trait 18 is removed if present; the rest of the spawned meeple's traits are
                // kept.
                if (newMeep.miscTraits.Contains(18))
                {
                    newMeep.miscTraits.Remove(18);
                }

                newMeep.hygiene = 30;
                // Hygiene is set and then findSomethingToDo is called, after all fields are in
                // place, so the new meeple begins acting with its final role.
                newMeep.findSomethingToDo();
                break;
            case 34: //add derelict location
                planetHandler.generateCampaignDerelict();
                break;
            case 35: //edit research progress
                // "editresearch 4 250" sets techs[4].progress to 250; progress is overwritten, not
                // added, and the tech id defaults to 1.
                int RSprogress = 0;
                int techID = 1;
                if (args.Length > 1)
                {
                    int.TryParse(args[1], out techID);
                }

                if (args.Length > 2)
                {
                    int.TryParse(args[2], out RSprogress);
                }

                builderUI.techs[techID].progress = RSprogress;
                break;
            case 36: //set campaign flag
                // With an argument the campaign flag is set; without one its current value is only
                // logged.
                int flagVal = 0;
                if (args.Length > 1)
                {
                    int.TryParse(args[1], out flagVal);
                    Campaign.Flag = flagVal;
                }
                else
                {
                    log("Flag is: " + Campaign.Flag);
                }
                break;
            case 37: //sentient poop event
                // The event's arguments and position are set before LoadEvent, with "Bob" as the
                // fixed argument and the player builder's position.
                EventSystemHandler.self.args = new string[1] { "Bob" };
                EventSystemHandler.pos = playerBuilder.self.p;
                EventSystemHandler.LoadEvent("SentientBlob");
                break;
            case 38: //set a flag
                if (args.Length > 2)
                {
                    int ID = 0;
                    int Val = 0;
                    int.TryParse(args[1], out ID);
                    int.TryParse(args[2], out Val);
                    // Writes the value straight into gameFlags at the given index; both numbers
                    // are required.
                    dataController.data.gameFlags[ID] = Val;
                }
                else
                {
                    log("flag [ID] [new value]");
                }
                break;
            case 39: //tribute demand event
                // The demand is a tenth of current credits with a floor of 500, using integer
                // division: 12000 credits gives 1200, and 3000 gives 300, raised to 500.
                int amount = builderUI.credits / 10;
                if (amount < 500)
                {
                    amount = 500;
                }

                EventSystemHandler.self.args = new string[1] { amount.ToString() };
                EventSystemHandler.LoadEvent("WeDemandTribute0");
                break;
            case 40: //edit current body without having to regenerate the system
                // The body type is required; size, surface and texture are optional.
                if (args.Length == 1)
                {
                    log("editplanet [type] [size] [surface] [texID]");
                    break;
                }

                // Fields not given are not kept from the body but reset to the local defaults, so
                // "editplanet 2" also sets size 100, surface 0 and texID 0.
                int.TryParse(args[1], out Type);

                if (args.Length > 2)
                {
                    int.TryParse(args[2], out gnum);
                }

                if (args.Length > 3)
                {
                    int.TryParse(args[3], out surface);
                }

                if (args.Length > 4)
                {
                    int.TryParse(args[4], out TexID);
                }

                // The edited body is the one being viewed, and the system view is then rebuilt
                // from the changed location data.
                SB = planetHandler.self.GetBody(planetHandler.currentViewedBody, planetHandler.currentViewedLocation);
                SB.size = gnum;
                SB.bodyType = Type;
                SB.surfaceType = surface;
                SB.texID = TexID;
                planetHandler.self.generateSystemFromLocations();
                break;
            case 41: //addplanet
                if (args.Length == 1)
                {
                    log("addplanet [size] [moons] [surface]");
                    break;
                }
                break;
            case 42: //addmoon
                // At least location, type, size and surface are needed; texID and min orbit are
                // optional.
                if (args.Length < 5)
                {
                    log("addmoon [location] [type] [size] [surface] [texID] [min orbit]");
                    break;
                }

                int.TryParse(args[1], out location);
                int.TryParse(args[2], out Type);

                // Type 3 builds a new systemBody(3) directly with the given fields and adds it to
                // the location's bodies.
                if (Type == 3)
                {
                    int.TryParse(args[3], out gnum);
                    int.TryParse(args[4], out surface);
                    if (args.Length > 5)
                    {
                        int.TryParse(args[5], out TexID);
                    }

                    systemBody sb = new systemBody(3)
                    {
                        surfaceType = surface,
                        size = gnum,
                        location = location,
                        texID = TexID
                    };
                    planetHandler.systemLocations[location].bodies.Add(sb);
                }
                else if (Type == 2)
                {
                    // Type 2 goes through planetHandler.newMoon with the size as its only option
                    // and bodies[0] of the location as the parent body; min orbit defaults to
                    // 7.0001, and the given fields then overwrite the returned body's values.
                    float minOrbit = 7.0001f;
                    int.TryParse(args[3], out gnum);
                    int.TryParse(args[4], out surface);
                    if (args.Length > 5)
                    {
                        int.TryParse(args[5], out TexID);
                    }

                    if (args.Length > 6)
                    {
                        float.TryParse(args[6], out minOrbit);
                    }

                    List<int> moonoptions = new List<int> { gnum };
                    systemBody sb = planetHandler.newMoon(moonoptions, planetHandler.systemLocations[location].bodies[0], minOrbit);
                    sb.surfaceType = surface;
                    sb.size = gnum;
                    sb.location = location;
                    sb.texID = TexID;
                    planetHandler.systemLocations[location].bodies.Add(sb);
                }

                // Runs for any type, so other type numbers add nothing but still rebuild the
                // system.
                planetHandler.self.generateSystemFromLocations();
                break;
            case 43: //adddebris
                if (args.Length == 1)
                {
                    log("adddebris [debris ID]");
                    break;
                }

                int.TryParse(args[1], out debris);

                SB = planetHandler.self.GetBody(planetHandler.currentViewedBody, planetHandler.currentViewedLocation);
                // Only the debris id of the viewed body changes; the map markers are refreshed
                // instead of regenerating the system.
                SB.debris = debris;
                planetHandler.self.UpdateMapMarkers();
                break;
            case 44: //add mineral
                if (args.Length == 1)
                {
                    log("addmineral [type] [richness]");
                    break;
                }

                int.TryParse(args[1], out Type2);

                if (args.Length > 2)
                {
                    int.TryParse(args[2], out Richness);
                }

                SB = planetHandler.self.GetBody(planetHandler.currentViewedBody, planetHandler.currentViewedLocation);
                // Adds a (type, richness) pair with richness defaulting to 0; the list accepts
                // duplicates, so one type can appear several times.
                SB.minerals.Add(new Vector2Int(Type2, Richness));
                break;
            case 45: //remove mineral
                if (args.Length == 1)
                {
                    log("removemineral [type]");
                    break;
                }

                int.TryParse(args[1], out Type2);

                SB = planetHandler.self.GetBody(planetHandler.currentViewedBody, planetHandler.currentViewedLocation);
                // Removes only the first mineral whose type matches; further entries of the same
                // type stay.
                for (int i = 0; i < SB.minerals.Count; i++)
                {
                    if (SB.minerals[i].x == Type2)
                    {
                        SB.minerals.RemoveAt(i);
                        break;
                    }
                }
                break;
            case 46: //add station
                if (args.Length == 1)
                {
                    log("addstation [faction] [growth]");
                    break;
                }

                // The first number and the optional second one (default 0) are passed in that
                // order, with the viewed body and location, to FactionHandler.AddStationToBody.
                int.TryParse(args[1], out Type2);

                if (args.Length > 2)
                {
                    int.TryParse(args[2], out faction);
                }

                SB = planetHandler.self.GetBody(planetHandler.currentViewedBody, planetHandler.currentViewedLocation);
                FactionHandler.AddStationToBody(planetHandler.currentViewedBody, planetHandler.currentViewedLocation, Type2, faction);
                break;
            case 47: //remove moons and planets
                // Keeps bodies[0] of the viewed location and removes every body after it, then
                // rebuilds the system.
                planetHandler.systemLocations[planetHandler.currentViewedLocation].bodies.RemoveRange(1, planetHandler.systemLocations[planetHandler.currentViewedLocation].bodies.Count - 1);
                planetHandler.self.generateSystemFromLocations();
                break;
            case 48: //wipe all occupants
                // Covers every body in every location: the occupant is reset to 0, the occupant
                // name is emptied and the body is marked unscouted.
                for (int i = 0; i < planetHandler.systemLocations.Count; i++)
                {
                    for (int j = 0; j < planetHandler.systemLocations[i].bodies.Count; j++)
                    {
                        planetHandler.systemLocations[i].bodies[j].occupant = 0;
                        planetHandler.systemLocations[i].bodies[j].occupantName = string.Empty;
                        planetHandler.systemLocations[i].bodies[j].scouted = false;
                    }
                }
                break;
            case 49: //toggle meteors in this system
                // Flips the meteors flag on the body GetBody returns for the current view, then
                // rebuilds the system.
                SB = planetHandler.self.GetBody(planetHandler.currentViewedBody, planetHandler.currentViewedLocation);
                SB.meteors = !SB.meteors;
                planetHandler.self.generateSystemFromLocations();
                break;
            case 50: //generate fresh distances for all planets outside of this local system.
                for (int i = 0; i < planetHandler.systemLocations.Count; i++)
                {
                    // Locations 0 through 7 get fixed distance bands (0 for the first, then
                    // 150–219, 300–439 and so on); locations past index 7 keep their current
                    // distance.
                    switch (i)
                    {
                        case 0:
                            planetHandler.systemLocations[i].distanceFromStar = 0;
                            break;
                        case 1:
                            planetHandler.systemLocations[i].distanceFromStar = UnityEngine.Random.Range(150, 220);
                            break;
                        case 2:
                            planetHandler.systemLocations[i].distanceFromStar = UnityEngine.Random.Range(300, 440);
                            break;
                        case 3:
                            planetHandler.systemLocations[i].distanceFromStar = UnityEngine.Random.Range(500, 550);
                            break;
                        case 4:
                            planetHandler.systemLocations[i].distanceFromStar = UnityEngine.Random.Range(700, 800);
                            break;
                        case 5:
                            planetHandler.systemLocations[i].distanceFromStar = UnityEngine.Random.Range(2500, 3000);
                            break;
                        case 6:
                            planetHandler.systemLocations[i].distanceFromStar = UnityEngine.Random.Range(4400, 5000);
                            break;
                        case 7:
                            planetHandler.systemLocations[i].distanceFromStar = UnityEngine.Random.Range(9000, 11000);
                            break;
                    }

                    // Every body in a location then takes the location's distance from its star.
                    for (int j = 0; j < planetHandler.systemLocations[i].bodies.Count; j++)
                    {
                        planetHandler.systemLocations[i].bodies[j].distance = planetHandler.systemLocations[i].distanceFromStar;
                    }
                }
                break;
            case 51: //butcher sentient blob
                // Calls die on each mob in mob.mobs in index order.
                for (int i = 0; i < mob.mobs.Count; i++)
                {
                    mob.mobs[i].die();
                }
                break;
            case 52: //initiate squid check
                playerBuilder.self.FirstSquidcheck();
                break;
            case 53: //load campaign system
                // The name is checked by substring against the listed text, which is
                // case-sensitive, before loadCampaignSystem gets it.
                if (args.Length > 1 && "Vacarro, Rungora, Erimos, Synnefo".Contains(args[1]))
                {
                    planetHandler.loadCampaignSystem(args[1]);
                }
                else
                {
                    log("Vacarro, Rungora, Erimos, Synnefo (Case sensitive)");
                }
                break;
            case 54: //campaign toggle
                // Flips campaign mode and logs the resulting state.
                Campaign.doingCampaign = !Campaign.doingCampaign;
                if (Campaign.doingCampaign)
                {
                    log("Campaign is now on");
                }
                else
                {
                    log("Campaign is now off");
                }
                break;
            case 55:
                // Reports whether EventSystemHandler.IsInEvent is true; nothing is changed.
                bool stuck = EventSystemHandler.IsInEvent();
                log("is event running: " + stuck);
                break;
        }
    }
}
