/*
 * Runs a story campaign as a static state machine keyed on the integer Flag, with stages grouped
 * in the runs 1–13, 100–115, 200–212 and 300–308. Other code calls TriggerFlag with the stage it
 * expects to leave. A matching call moves Flag forward, resets FlagTimer, makes that stage's world
 * changes, loads the named event through EventSystemHandler and posts an objective tip through
 * ShowGoal. The custom counters and stored strings are static state shared by events, checks and
 * goal text. A once-per-second coroutine started in Start advances FlagTimer and fires the stage
 * changes that depend on time or item counts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Campaign : MonoBehaviour
{
    public static bool doingCampaign;
    /// <summary>
    /// Current stage; it starts at 0, which no case in TriggerFlag or ShowGoal handles.
    /// </summary>
    public static int Flag = 0;
    /// <summary>
    /// Seconds counted by FlagStateclock since the last stage change; every successful TriggerFlag
    /// sets it back to 0.
    /// </summary>
    public static int FlagTimer = 0;
    /// <summary>
    /// Counters indexed by slot. TriggerCustomAccumulative increments them, TriggerOnetimeMisc
    /// treats a nonzero value as already fired, and the four-argument TriggerFlag compares one
    /// against a threshold. Those methods reject indexes of 256 and up.
    /// </summary>
    public static int[] custom = new int[256];
    /// <summary>
    /// Strings kept between stages and read by index into event arguments and objective text. This
    /// class writes only slot 5, in stage 1.
    /// </summary>
    public static string[] stored = new string[64];

    [SerializeField] private GameObject cutscene;
    [SerializeField] private Image screen;
    [SerializeField] private Image foreground;
    [SerializeField] private Image midground;
    [SerializeField] private Image background;
    [SerializeField] private Text text;
    public static bool inCutscene = false;

    void Start()
    {
        StartCoroutine(FlagStateclock());
    }

    /// <summary>
    /// Adds a counter gate: the move to next happens only if custom[customReq] is at least
    /// reqAmount. Example: FlagStateclock's TriggerFlag(2, 3, 0, 3) advances only once custom[0]
    /// reaches 3.
    /// </summary>
    public static void TriggerFlag(int current, int next, int customReq, int reqAmount)
    {
        if (!doingCampaign)
        {
            return;
        }

        // Requiring the expected current stage means a repeated or late trigger for a stage
        // already left returns without effect.
        if (current != Flag)
        {
            return;
        }

        if (custom.Length <= customReq)
        {
            return;
        }

        if (custom[customReq] < reqAmount)
        {
            return;
        }

        // Passing the gate hands off to the two-argument overload, which checks doingCampaign and
        // the stage again.
        TriggerFlag(current, next);
    }

    public static void TriggerFlag(int current, int next)
    {
        if (!doingCampaign)
        {
            return;
        }

        if (current != Flag)
        {
            return;
        }

        // Flag changes before the stage actions run, so anything they call that reads Flag already
        // sees the new stage.
        Flag = next;
        cord spawnPoint = new cord(0, 0, 0);
        string baseName = "";

        // Resetting the timer gives each stage its own count of seconds for the timed checks in
        // FlagStateclock.
        FlagTimer = 0;

        switch (next)
        {
            case 1:
                // The name is kept in stored[5] for later use; stages 2–4 pass their names to the
                // event directly instead.
                stored[5] = nameList.getRandomName();
                Run("TheEagleHasLanded0");
                break;

            case 2:
                baseName = nameList.getRandomName();
                // The same fresh name goes into a console command with a number and to the event
                // as its argument, so both refer to one name.
                runTimeLog.self.sendCommand("edgespawn 4 " + baseName);
                // Event arguments are set before Run so that the event loads with them in place.
                EventSystemHandler.self.args = new string[] { baseName };
                Run("TheEagleHasLanded1");
                break;
            case 3:
                baseName = nameList.getRandomName();
                runTimeLog.self.sendCommand("edgespawn 10 " + baseName);
                EventSystemHandler.self.args = new string[] { baseName };
                Run("TheEagleHasLanded2");
                break;
            case 4:
                baseName = nameList.getRandomName();
                runTimeLog.self.sendCommand("edgespawn 12 " + baseName);
                // Stage 4 also passes the name of the first entry in shipHandler.ships, so that
                // list must not be empty here.
                EventSystemHandler.self.args = new string[] { shipHandler.ships[0].shipName, baseName };
                Run("TheEagleHasLanded3");
                break;

            case 5:
                // Stages 5–8 read names from stored[0] to stored[3], which this class never
                // writes.
                EventSystemHandler.self.args = new string[] { stored[0], stored[1] };
                Run("AnUnexpectedFind0");
                break;
            case 6:
                EventSystemHandler.self.args = new string[] { stored[0], stored[2] };
                Run("AnUnexpectedFind1");
                break;
            case 7:
                EventSystemHandler.self.args = new string[] { stored[0], stored[1] };
                Run("AnUnexpectedFind2");
                break;
            case 8:
                // The derelict is generated before the event loads and before the objective to
                // scout the new location is posted.
                planetHandler.generateCampaignDerelict();
                EventSystemHandler.self.args = new string[] { stored[2], stored[1], stored[0], stored[3] };
                Run("AnUnexpectedFind3");
                break;

            case 9:
                Run("ThisChangesEverything0");
                break;
            case 10:
                EventSystemHandler.self.args = new string[] { stored[4] };
                Run("ThisChangesEverything1");
                break;
            case 11:
                FlagTimer = 0;
                Run("ThisChangesEverything2");
                break;
            case 12:
                Run("ThisChangesEverything3");
                // Body 0 of location 3 is renamed only after its event has been loaded.
                planetHandler.systemLocations[3].bodies[0].bodyName = "Strayhaven";
                break;
            case 13:
                Run("ThisChangesEverything4");
                break;
            case 100:
                // Passes four body names: body 0 at location 3, then the bodies holding the first
                // station of factions 0, 1 and 2. This needs at least three factions, each with at
                // least one station.
                EventSystemHandler.self.args = new string[] {
                    planetHandler.self.GetBody(0, 3, 0).bodyName,
                    planetHandler.self.GetBody(FactionHandler.Factions[0].Stations[0].systemBody, FactionHandler.Factions[0].Stations[0].systemLocation, 0).bodyName,
                    planetHandler.self.GetBody(FactionHandler.Factions[1].Stations[0].systemBody, FactionHandler.Factions[1].Stations[0].systemLocation, 0).bodyName,
                    planetHandler.self.GetBody(FactionHandler.Factions[2].Stations[0].systemBody, FactionHandler.Factions[2].Stations[0].systemLocation, 0).bodyName
                };
                Run("AGiantLeap0");
                break;
            case 101:
                Run("UnidentifiedFloatingObject0");
                break;
            case 102:
                Run("UnidentifiedFloatingObject1");
                break;
            case 103:
                FactionHandler.AddDregFaction();
                // The first argument is 2 plus the difficulty, as text; stages 105 and 107 pass
                // the same number.
                EventSystemHandler.self.args = new string[] { (2 + playerBuilder.difficulty).ToString(), stored[6] };
                Run("UnidentifiedFloatingObject2");
                break;
            case 104:
                EventSystemHandler.self.args = new string[] { nameList.getRandomName() };
                Run("TheRungoranThreat0");
                break;
            case 105:
                EventSystemHandler.self.args = new string[] { (2 + playerBuilder.difficulty).ToString() };
                Run("TheRungoranThreat1");
                break;
            case 106:
                Run("TheRungoranThreat2");
                break;
            case 107:
                EventSystemHandler.self.args = new string[] { (2 + playerBuilder.difficulty).ToString() };
                Run("TheRungoranThreat3");
                break;
            case 108:
                // Uses the first crew member with role 2, or falls back to the first entry, so
                // meeple.meeps must not be empty.
                string crewMeep = meeple.meeps[0].meepName;
                for (int m = 0; m < meeple.meeps.Count; m++)
                {
                    if (meeple.meeps[m].role == 2)
                    {
                        crewMeep = meeple.meeps[m].meepName;
                        break;
                    }
                }
                systemBody body6 = planetHandler.self.GetBody(0, 5, 0);
                string siteName = body6.bodyName;

                EventSystemHandler.self.args = new string[] { crewMeep, siteName };
                Run("TheRungoranThreat4");
                // Debris on body 0 of location 5 is set after the event loads; stage 109 sets the
                // same value and stage 111 sets it to -1.
                body6.debris = 5;
                break;
            case 109:
                Run("TheRungoranThreat5");
                planetHandler.self.GetBody(0, 5, 0).debris = 5;
                break;
            case 110:
                Run("TheRungoranThreat6");
                break;
            case 111:
                Run("TheRungoranThreat7");
                planetHandler.self.GetBody(0, 5, 0).debris = -1;
                break;
            case 112:
                // Stages 112–114 read names from stored[10] to stored[13].
                EventSystemHandler.self.args = new string[] { stored[10], stored[11], stored[12], stored[13] };
                Run("TheRungoranThreat8");
                break;
            case 113:
                EventSystemHandler.self.args = new string[] { stored[10], stored[11], stored[12], stored[13] };
                Run("BreadcrumbsFromABygoneEra0");
                break;
            case 114:
                EventSystemHandler.self.args = new string[] { stored[10], stored[12] };
                Run("BreadcrumbsFromABygoneEra1");
                break;
            case 115:
                FlagTimer = 0;
                Run("BreadcrumbsFromABygoneEra2");
                break;

            //Erimos
            case 200:
                FlagTimer = 0;
                Run("PerforatedExpectations0");
                // Stages 200–202 and 209 each set debris 6 on body 0 of location 4.
                planetHandler.systemLocations[4].bodies[0].debris = 6;
                break;
            case 201:
                Run("PerforatedExpectations1");
                planetHandler.systemLocations[4].bodies[0].debris = 6;
                break;
            case 202:
                Run("PerforatedExpectations2");
                planetHandler.systemLocations[4].bodies[0].debris = 6;
                break;
            case 203:
                // The last argument is 2 plus the difficulty, the same value stages 103, 105 and
                // 107 pass to their events.
                FactionHandler.AddStationToBody(0, 4, 3, 2 + playerBuilder.difficulty);
                Run("HomeIsWhereTheHeartBreaks0");
                break;
            case 204:
                FlagTimer = 0;
                // Stages 204–206 read their names from stored[20] to stored[22].
                EventSystemHandler.self.args = new string[] { stored[20], stored[21] };
                Run("HomeIsWhereTheHeartBreaks1");
                break;
            case 205:
                FlagTimer = 0;
                EventSystemHandler.self.args = new string[] { stored[21] };
                Run("HomeIsWhereTheHeartBreaks2");
                break;
            case 206:
                EventSystemHandler.self.args = new string[] { stored[22] };
                Run("AClashAmidstTheStars0");
                break;
            case 207:
                Run("AClashAmidstTheStars1");
                break;
            case 208:
                Run("AClashAmidstTheStars2");
                break;
            case 209:
                planetHandler.systemLocations[4].bodies[0].debris = 6;
                Run("AClashAmidstTheStars3");
                break;
            case 210:
                Run("AClashAmidstTheStars4");
                break;
            case 211:
                Run("Revelations0");
                break;

            case 212:
                Run("UnchartedTerritory0");
                break;

            //Synnefo
            case 300:
                FlagTimer = 0;
                Run("ALeapInTheDark0");
                break;
            case 301:
                Run("ALeapInTheDark1");
                break;
            case 302:
                // Adds mineral entries with x of 36 to five bodies. FlagStateclock moves stage 302
                // to 303 once inventory.inv[36] reaches 100.
                planetHandler.self.GetBody(0, 1, 0).minerals.Add(new Vector2Int(36, 3));
                planetHandler.self.GetBody(0, 2, 0).minerals.Add(new Vector2Int(36, 1));
                planetHandler.self.GetBody(1, 2, 0).minerals.Add(new Vector2Int(36, 2));
                planetHandler.self.GetBody(0, 6, 0).minerals.Add(new Vector2Int(36, 1));
                planetHandler.self.GetBody(1, 6, 0).minerals.Add(new Vector2Int(36, 2));
                Run("TheEnigmaticTemple0");
                break;
            case 303:
                Run("TheEnigmaticTemple1");
                break;
            case 304:
                Run("TheEnigmaticTemple2");
                break;
            case 305:
                EventSystemHandler.self.args = new string[] { stored[31] };
                Run("TheSquientist0");
                // Eleven mobs of types 0–3, each at its own edge point, because randomEdgeCord is
                // called for every spawn.
                for (int b = 0; b < 11; b++)
                {
                    playerBuilder.self.spawnMob(Random.Range(0, 4), playerBuilder.self.randomEdgeCord());
                }
                break;
            case 306:
                EventSystemHandler.self.args = new string[] { stored[31] };
                Run("TheSquientist1");
                for (int b = 0; b < 7; b++)
                {
                    // Seven mobs of types 10–13, each at a separate edge point.
                    playerBuilder.self.spawnMob(Random.Range(10, 14), playerBuilder.self.randomEdgeCord());
                }
                break;
            case 307:
                EventSystemHandler.self.args = new string[] { stored[31] };
                Run("TheSquientist2");
                break;
            case 308:
                EventSystemHandler.self.args = new string[] { stored[31] };
                Run("TheSquientist3");
                break;
        }
        // Runs after every transition that reaches the switch, including a next value with no
        // case, so the objective follows the new Flag.
        ShowGoal();
    }



    /// <summary>
    /// Loads an event only while Flag lies between min and max. Example: min 100 with max 113 fires
    /// for Flag 100–113 but not for 114.
    /// </summary>
    public static void TriggerMisc(string eventName, int min = 0, int max = 0)
    {
        if (!doingCampaign)
        {
            return;
        }

        if (Flag < min)
        {
            return;
        }

        //this is done so I dont need to fill in in every max with tons of zeros
        if (max < Flag && max > 0)
        {
            return;
        }
        EventSystemHandler.LoadEvent(eventName, 0);
    }

    /// <summary>
    /// Fires an event once per slot: the first call sets custom[customFlag] to 1, and every later
    /// call with that slot returns while the value stays above 0.
    /// </summary>
    public static void TriggerOnetimeMisc(string eventName, int customFlag)
    {
        if (!doingCampaign)
        {
            return;
        }

        if (custom.Length <= customFlag)
        {
            return;
        }

        if(custom[customFlag] > 0)
        {
            return;
        }
        
        // Marking the slot before loading means any later call, even one made during LoadEvent,
        // already sees the slot as used.
        custom[customFlag] = 1;

        EventSystemHandler.LoadEvent(eventName, 0);
    }

    /// <summary>
    /// Counts every occurrence in the slot and loads the event each time; the four-argument
    /// TriggerFlag compares these counts.
    /// </summary>
    public static void TriggerCustomAccumulative(string eventName, int customFlag)
    {
        if (!doingCampaign)
        {
            return;
        }

        if (custom.Length <= customFlag)
        {
            return;
        }

        custom[customFlag]++;

        EventSystemHandler.LoadEvent(eventName, 0);
    }

    /// <summary>
    /// Loads an event without the doingCampaign check; TriggerFlag uses it for every stage event.
    /// </summary>
    public static void Run(string eventName)
    {
        EventSystemHandler.LoadEvent(eventName, 0);
    }

    /// <summary>
    /// Ticks once per second of scaled game time, so it stops while timeScale is 0, then restarts
    /// itself.
    /// </summary>
    IEnumerator FlagStateclock()
    {
        yield return new WaitForSeconds(1);
        FlagTimer++;
        // The checks run in order within one tick. When this moves stage 1 to 2, FlagTimer becomes
        // 0 and 0 % 60 is 0, so the next check tries 2 to 3 in the same tick.
        if (Flag == 1 && builderUI.rank > 1)
        {
            TriggerFlag(1, 2);
        }
        // After that, stage 2 retries every 60 seconds and advances once custom[0] is at least 3.
        if (Flag == 2 && FlagTimer % 60 == 0)
        {
            TriggerFlag(2, 3, 0, 3);
        }
        // Stage 11 lasts just over 600 seconds; below, stages 200, 203 and 204 wait just over 60,
        // 10 and 60 seconds.
        if (Flag == 11 && FlagTimer > 600)
        {
            FlagTimer = 0;
            TriggerFlag(11, 12);
        }

        if (Flag == 200 && FlagTimer > 60)
        {
            FlagTimer = 0;
            TriggerFlag(200, 201);
        }

        if (Flag == 203 && FlagTimer > 10)
        {
            FlagTimer = 0;
            TriggerFlag(203, 204);
        }
        if (Flag == 204 && FlagTimer > 60)
        {
            FlagTimer = 0;
            TriggerFlag(204, 205);
        }

        // Advances once the inventory holds at least 100 of index 36, the same index stage 302
        // added to body minerals.
        if (Flag == 302 && inventory.inv[36] >= 100)
        {
            TriggerFlag(302, 303);
        }

        // While Flag is 100 or higher, more than 45 seconds into a stage and gameFlags[0] is still
        // 0, each tick runs FirstSquidcheck and sends ten mobs of types 0–3 from one shared edge
        // point.
        if (Flag >= 100 && FlagTimer > 45 && dataController.data.gameFlags[0] == 0)
        {
            playerBuilder.self.FirstSquidcheck();
            cord attackPoint = playerBuilder.self.randomEdgeCord();
            for (int b = 0; b < 10; b++)
            {
                playerBuilder.self.spawnMob(Random.Range(0, 4), attackPoint);
            }
        }

        // Same pattern from stage 114 on, keyed on gameFlags[1] and spawning types 10–13.
        if (Flag > 113 && FlagTimer > 45 && dataController.data.gameFlags[1] == 0 && dataController.data.gameFlags[1] == 0)
        {
            playerBuilder.self.FirstBigSquidcheck();
            cord attackPoint = playerBuilder.self.randomEdgeCord();
            for (int b = 0; b < 10; b++)
            {
                playerBuilder.self.spawnMob(Random.Range(10, 14), attackPoint);
            }
        }

        StartCoroutine(FlagStateclock());
    }

    /// <summary>
    /// Posts the objective for the current Flag; a Flag with no case, such as 0 or 210, posts no
    /// tip.
    /// </summary>
    public static void ShowGoal()
    {
        if (!doingCampaign)
        {
            return;
        }

        switch (Flag)
        {
            case 1:
                tipHandler.addCampaignTip("Objective", "Grow your station.");
                break;

            case 2:
                tipHandler.addCampaignTip("Objective", "Research Waste Processing, Botany and Combat Training.");
                break;
            case 3:
                tipHandler.addCampaignTip("Objective", "Research Fuel Processing and Shuttle Manufacturing to build your first ship.");
                break;
            case 4:
                tipHandler.addCampaignTip("Objective", "Scout nearby areas of interest on your map.");
                break;
            case 5:
                tipHandler.addCampaignTip("Objective", "Wait for you scout to finish exploring.");
                break;
            case 6:
                tipHandler.addCampaignTip("Objective", "Wait for you scout ship to return.");
                break;
            case 7:
                tipHandler.addCampaignTip("Objective", "Research the new Ancient Pod.");
                break;
            case 8:
                tipHandler.addCampaignTip("Objective", "Send a scout ship to the new location on the map.");
                break;
            case 9:
                tipHandler.addCampaignTip("Objective", "Wait for you scout to arrive.");
                break;
            case 10:
                tipHandler.addCampaignTip("Objective", "Wait for Mission Control to contact you.");
                break;
            case 11:
                tipHandler.addCampaignTip("Objective", "Wait for Mission Control to complete their study.");
                break;
            case 12:
                tipHandler.addCampaignTip("Objective", "Research and build a SI Drive.");
                break;
            case 13:
                tipHandler.addCampaignTip("Objective", "Hyper jump to the next system.");
                break;
            case 100:
                tipHandler.addCampaignTip("Objective", "Continue scouting the system for clues.");
                break;
            case 101:
                tipHandler.addCampaignTip("Objective", "Wait for your scout to finish exploring.");
                break;
            case 102:
                tipHandler.addCampaignTip("Objective", "Wait for your scout to return home.");
                break;
            case 103:
                tipHandler.addCampaignTip("Objective", "Fight off the attackers.");
                break;
            case 104:
                tipHandler.addCampaignTip("Objective", "Research Advanced Power.");
                break;
            case 105:
                tipHandler.addCampaignTip("Objective", "Fight off the attackers.");
                break;
            case 106:
                tipHandler.addCampaignTip("Objective", "Research Advanced Metallurgy.");
                break;
            case 107:
                tipHandler.addCampaignTip("Objective", "Fight off the attackers.");
                break;
            case 108:
                // The body name is read when the tip is posted, so a renamed body shows its
                // current name.
                tipHandler.addCampaignTip("Objective", "Scout the origin of attacks at " + planetHandler.self.GetBody(0, 5, 0).bodyName + ".");
                break;
            case 109:
                tipHandler.addCampaignTip("Objective", "Research and build a Shield Generator.");
                break;
            case 110:
                tipHandler.addCampaignTip("Objective", "Send a scout ship with a guard on crew back to investigate the flotila.");
                break;
            case 111:
                tipHandler.addCampaignTip("Objective", "Survive the bombing attack.");
                break;
            case 112:
                tipHandler.addCampaignTip("Objective", "Wait for your scout to finish exploring.");
                break;
            case 113:
                tipHandler.addCampaignTip("Objective", "Wait for your scout to return.");
                break;
            case 114:
                tipHandler.addCampaignTip("Objective", "Send a scout with a scientist crew to explore " + planetHandler.self.GetBody(0, 5, 0).bodyName + ".");
                break;
            case 115:
                tipHandler.addCampaignTip("Objective", "Hyper jump to the next system.");
                break;
            //Erimos
            case 200:
                tipHandler.addCampaignTip("Objective", "Explore the Erimos System");
                break;
            case 201:
                tipHandler.addCampaignTip("Objective", "Explore the Erimos System");
                break;
            case 202:
                tipHandler.addCampaignTip("Objective", "Explore the Erimos System");
                break;
            case 203:
                tipHandler.addCampaignTip("Objective", "Explore the Erimos System");
                break;
            case 204:
                tipHandler.addCampaignTip("Objective", "Wait for you Officer's report");
                break;
            case 205:
                tipHandler.addCampaignTip("Objective", "Raid the hostile station orbiting homeworld");
                break;
            case 206:
                tipHandler.addCampaignTip("Objective", "Raid the hostile station orbiting homeworld");
                break;
            case 207:
                tipHandler.addCampaignTip("Objective", "Raid the hostile station orbiting homeworld");
                break;
            case 208:
                tipHandler.addCampaignTip("Objective", "Raid the hostile station orbiting homeworld");
                break;
            case 209:
                tipHandler.addCampaignTip("Objective", "Scout the vacant hostile station with a science crew");
                break;
            case 211:
                tipHandler.addCampaignTip("Objective", "Research and construct a Thorium Reactor (Requires Super alloy)");
                break;

            case 212:
                tipHandler.addCampaignTip("Objective", "Hyper jump to the next system");
                break;

            //Synnefo
            case 300:
                tipHandler.addCampaignTip("Objective", "Explore the Synnefo System");
                break;
            case 301:
                // stored[30] supplies the site name; a null slot is concatenated as empty text.
                tipHandler.addCampaignTip("Objective", "Send a science team to " + stored[30]);
                break;
            case 302:
                tipHandler.addCampaignTip("Objective", "Collect 100 units of Element 115");
                break;
            case 303:
                tipHandler.addCampaignTip("Objective", "Send a ship with a scientist and 100 units of Element 115 to " + stored[30]);
                break;
            case 304:
                tipHandler.addCampaignTip("Objective", "Wait for your scout ship to return");
                break;
            case 305:
                tipHandler.addCampaignTip("Objective", "Have your scientists research " + stored[31]);
                break;
            case 306:
                tipHandler.addCampaignTip("Objective", "Have your scientists research " + stored[31]);
                break;
            case 307:
                tipHandler.addCampaignTip("Objective", "Have your scientists research " + stored[31]);
                break;
            case 308:
                tipHandler.addCampaignTip("Objective", "Hyper jump to the next system");
                break;
        }
    }
}
