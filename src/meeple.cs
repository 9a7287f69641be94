/*
 * Holds the game-wide lookup tables for meeple traits, roles, body parts and injuries, plus shared
 * registries of all meeples and per-role job maps, alongside three behaviours: a bathroom visit,
 * path requests and hostile-mob targeting. The tables are parallel arrays that share an index, so
 * one trait, role or injury number selects its name, value, description or flags across several
 * arrays at once. The bathroom coroutine claims a free adjacent fixture by checking every
 * registered meeple's currentBathroom, animates a short step in and back, then updates hygiene,
 * the fixture's channel amounts and mood. GetPath awaits an asynchronous route from pathfinding
 * and, only for a non-empty result, hands it to a pathToLocation coroutine stored in
 * pathingCoroutine. checkForMobTargets sorts living non-allied mobs by whether they share the
 * meeple's indoor state, paths toward the matching ones to choose a target, and otherwise sends a
 * role-9 meeple across the indoor/outdoor boundary.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public partial class meeple : MonoBehaviour
{
    /// <summary>
    /// Each of these four tables holds exactly six labels ordered from the low end of its scale to
    /// the high end, so only indices 0 to 5 are valid.
    /// </summary>
    public static string[] socialTraitName = new string[] { "Anti-social", "Awkward", "Reserved", "Forthcoming", "Sociable", "Gregarious" };
    public static string[] workEthicName = new string[] { "Slovenly", "Lazy", "Distracted", "Focused", "Steadfast", "Diligent" };
    public static string[] confidenceTraitName = new string[] { "Timid", "Bashful", "Cautious", "Steady", "Confident", "Dominant" };
    public static string[] strengthTraitName = new string[] { "Fragile", "Flimsy", "Weak", "Fit", "Strong", "Powerful" };
    /// <summary>
    /// Ordered like affinityNames (Physical, Willpower, Intelligence, Social); the Unity rich-text
    /// color tags show as literal text unless the receiving UI element has rich text enabled.
    /// </summary>
    public static string[] attributeDescriptions = new string[] {
        "Meeple with a high <color=#00FFEE>PHYSICAL</color> are able to withstand more physical damage and have higher resistance to how quickly their stamina is drained while doing jobs. They also get a higher experience multiplier from being assigned to jobs based on the <color=#00FFEE>PHYSICAL</color> Attribute.",
        "Meeple with a high <color=#00FFEE>WILLPOWER</color> are more resilient to stress from bad moods and conditions. Meeple with a higher <color=#00FFEE>WILLPOWER</color> also tend to get into more social fights and can act in a fairly headstrong manner. They also get a higher experience multiplier from being assigned to jobs based on the <color=#00FFEE>WILLPOWER</color> Attribute.",
        "Meeple with a high <color=#00FFEE>INTELLIGENCE</color> gain a small amount of experience during social interactions in the job that the Meeple they are conversing with is assigned to.  They also get a higher experience multiplier from being assigned to jobs based on the <color=#00FFEE>INTELLIGENCE</color> Attribute.",
        "The <color=#00FFEE>SOCIAL</color> Attribute is the strongest factor in how well Meeple get along with each other. Meeple with similar <color=#00FFEE>SOCIAL</color> Attributes get along much better.  Social Meeple seek out social interactions more often and get more happiness from those interactions. More anti-social Meeple will seek out isolation. Meeple will also get a higher experience multiplier from being assigned <color=#00FFEE>SOCIAL</color> jobs."
    };
    /// <summary>
    /// miscTraitName, miscTraitValue and miscTraitDescription are parallel arrays of 20 entries, so
    /// adding or removing a trait means editing all three together; useBathroom tests miscTraits
    /// for 6 (Messy) and 7 (Clean) directly, so reordering these arrays changes those checks.
    /// </summary>
    public static string[] miscTraitName = new string[] { "Insomniac", "Loud Snorer", "Lethargic", "Gluttonous", "Light Eater", "Influential", "Messy", "Clean", "Genius", "Chatterbox", "Depressive", "Pretentious", "Vulgar", "Cheerful", "Clumsy", "Forgetful", "Violent", "Virtuoso", "Astrophobic", "Coulrophobic" };
    /// <summary>
    /// Signed score per trait at the same index, e.g. Genius (8) scores 5 and Depressive (10)
    /// scores -5.
    /// </summary>
    public static int[] miscTraitValue = new int[] { 2, -2, -2, -2, 2, 4, -2, 2, 5, 1, -5, -5, -3, 5, -5, -1, -4, 5, -5, -5 };
    public static string[] miscTraitDescription = new string[] {
        "Insomniac Meeple sleep less often and for shorter periods of time.",
        "Loud Snorer Meeple bother everyone in the same room when sleeping.",
        "Lethargic Meeple sleep more often and for longer periods of time.",
        "Gluttonous Meeple require about 30% more food, but also gets more happiness from eating.",
        "Light eaters consume about 30% less food and gain less happiness from eating.",
        "Makes Meeple more suited to leadership roles and inspires those around them.",
        "Messy Meeple create more mess, are less bothered by mess, and actually like extreme mess.",
        "Clean Meeple create less mess and get more irritated by mess.",
        "Genius Meeple research faster than other Meeple.",
        "Chatterboxes always try to find other Meeple to talk to when idle. They get more happiness from social interaction, but get extremely unhappy when they can't find another Meeple to talk to. Be careful about giving Officer and Guard roles to Chatterboxes.",
        "Depressive Meeple get a -1 to every mood. Be careful about giving Officer and Guard roles to depressive Meeple.",
        "Pretentious Meeple are twice as likely to get into a social argument with other Meeple; even more so with Meeple with high Willpower attributes.",
        "Vulgar Meeple will swear at other Meeple when upset. This upsets other Meeple a bit more than a regular argument, but also makes the vulgar Meeple feel a bit better having let off some steam in this way.",
        "Cheerful Meeple get a +1 to every mood.",
        "Clumsy Meeple will occasionally build things in the wrong rotation as an engineer, and as a refiner or chef will occasionally waste resources.",
        "Forgetful Meeple occasionally forget what job they're doing and wander around. Less suited to production roles.",
        "Violent Meeple are more likely to start a physical fight when in a social argument. Be careful about giving Officer and Guard roles to violent Meeple as those roles are both armed with weapons.",
        "The Virtuoso trait makes Meeple learn faster and get better at any job a bit quicker.",
        "Astrophobic Meeple are terrified of being in open space and suffer panic attacks when put in that situation.",
        "Coulrophobic Meeple HATE clowns. GET THAT CLOWN AWAY FROM ME!"
    };
    /// <summary>
    /// Two pools of indices into the misc trait arrays, ten in the first and nine in the second;
    /// index 5 (Influential) is in neither, so anything drawn from these pools never yields it.
    /// </summary>
    public static List<int> miscPool1 = new List<int>() { 1, 3, 4, 6, 7, 11, 12, 14, 16, 19 };
    public static List<int> miscPool2 = new List<int>() { 0, 2, 9, 8, 10, 13, 15, 17, 18 };
    public static List<GameObject> laser = new List<GameObject>();
    /// <summary>
    /// Registry of meeple instances; useBathroom scans every entry to see whether a bathroom cell
    /// is already held, so a meeple missing from this list is not seen as holding one.
    /// </summary>
    public static List<meeple> meeps = new List<meeple>();
    private static Dictionary<string, AudioClip> audioClips = new Dictionary<string, AudioClip>();
    /// <summary>
    /// Thirteen dictionaries, the same count as entries in roles, each mapping a grid cord to the
    /// list of jobs at that cell.
    /// </summary>
    public static Dictionary<cord, List<job>>[] jobs = new Dictionary<cord, List<job>>[] { new Dictionary<cord, List<job>>(), new Dictionary<cord, List<job>>(), new Dictionary<cord, List<job>>(), new Dictionary<cord, List<job>>(), new Dictionary<cord, List<job>>(), new Dictionary<cord, List<job>>(), new Dictionary<cord, List<job>>(), new Dictionary<cord, List<job>>(), new Dictionary<cord, List<job>>(), new Dictionary<cord, List<job>>(), new Dictionary<cord, List<job>>(), new Dictionary<cord, List<job>>(), new Dictionary<cord, List<job>>() };

    /// <summary>
    /// Index into roles, roleAffinityNum and roleDescription; it is passed to every pathfinding
    /// call here, and checkForMobTargets treats 9 (Guard) specially.
    /// </summary>
    public int role;
    public static string[] roles = { "Citizen", "Miner", "Engineer", "Refiner", "Scientist", "Janitor", "Botanist", "Officer", "Hazmeep", "Guard", "Doctor", "Chef", "Pilot" };
    /// <summary>
    /// Maps each role to an index in affinityNames, e.g. Botanist (6) gives 1, Willpower; Citizen
    /// gives -1, which is not a valid index, so any name lookup has to handle it first.
    /// </summary>
    public static int[] roleAffinityNum = { -1, 0, 2, 3, 2, 3, 1, 1, 0, 0, 2, 3, 2 };
    public static string[] affinityNames = { "Physical", "Willpower", "Intelligence", "Social" };
    /// <summary>
    /// Same order as roles, and the attribute each text names agrees with roleAffinityNum for that
    /// role.
    /// </summary>
    public static string[] roleDescription = { "Civilians are Meeple who haven't been assigned a job yet. Time to assign this freeloader! Meeple can also be assigned to the civilian role when they have incredibly high stress to give them some time off to relax.",
        "Miners travel into the void to harvest asteroids for their resources. Miners spend much of their time in isolation, so the role is well suited to more anti-social Meeple that don't require as much social interaction to be happy. Meeple with the <color=red>Astrophobic</color> trait are poorly suited to the role. Mining skill is based on the <color=#00FFEE>PHYSICAL</color> Attribute.",
        "Engineers construct anything that needs building. Engineering skill is based on the <color=#00FFEE>INTELLIGENCE</color> Attribute.",
        "Refiners process raw resources into refined resources or manufactured goods. Refining skill is based on the <color=#00FFEE>SOCIAL</color> Attribute.",
        "Scientists research new technologies at laboratories. Scientific skill is based on the <color=#00FFEE>INTELLIGENCE</color> Attribute.",
        "Janitors clean up meeple mess and are integral to the mental and physical health of the crew. Janitorial skill is based on the <color=#00FFEE>SOCIAL</color> Attribute.",
        "Botanists grow food for the crew that can also be processed by Chefs into higher-grade meals. Botany skill is based on the <color=#00FFEE>WILLPOWER</color> Attribute.",
        "Officers unlock new station capabilities and crew. They spend their days interacting with the crew and can wreak havoc when unhappy. Officers are also <color=red>armed</color> with a laser sidearm. Leadership  skill is based on the <color=#00FFEE>WILLPOWER</color> Attribute.",
        "Hazmeeple are protected from environmental hazards and can clean up toxic hazards. They process both fuel and biological waste. Hazardous Materials handling skill is based on the <color=#00FFEE>PHYSICAL</color> Attribute.",
        "Guards defend your station from hostile incursions. Guards are <color=red>armed</color> with a laser rifle. They really enjoy firing their weapons. Guard skill is based on the <color=#00FFEE>PHYSICAL</color> Attribute.",
        "Doctors will find and treat injured Meeple if they have access to medical supplies. Medical skill is based on the <color=#00FFEE>INTELLIGENCE</color> Attribute.",
        "Chefs will cook meals at a kitchen when requested to do so. Culinary skill is based on the <color=#00FFEE>SOCIAL</color> Attribute.",
        "Pilots are assigned to ships and enable those ships to be operated for various trade, transportation, station construction, exploration, or special mission purposes. Pilots are also <color=red>armed</color> with a laser sidearm.  Piloting skill is based on the <color=#00FFEE>INTELLIGENCE</color> Attribute." };

    /// <summary>
    /// bodyPartNames[i] lists the parts within bodyTypeNames[i]; the lists have five entries for
    /// head and arms but six for torso and legs, so a part index must be bounded by the chosen
    /// list's own Count.
    /// </summary>
    public static string[] bodyTypeNames = { "Head", "Torso", "Left leg", "Right leg", "Left arm", "Right arm" };
    public static List<string>[] bodyPartNames = { new List<string>() { "cheeks", "chin", "brow", "neck", "scalp" },
                                                   new List<string>() { "chest", "abdomen", "upper back", "lower back", "left shoulder", "right shoulder" },
                                                   new List<string>() { "left calf", "left thigh", "left knee", "left ankle", "left foot", "left buttocks" },
                                                   new List<string>() { "right calf", "right thigh", "right knee", "right ankle", "right foot", "right buttocks" },
                                                   new List<string>() { "left lower arm", "left upper arm", "left elbow", "left wrist", "left hand" },
                                                   new List<string>() { "right lower arm", "right upper arm", "right elbow", "right wrist", "right hand" } };
    /// <summary>
    /// All injury arrays from here through injuryHealTime are parallel with 14 entries; index 8,
    /// for example, is fractured, treated with a splint, treatable, not an open wound, major and
    /// has a heal time of 10.
    /// </summary>
    public static string[] injuryNames = { "scratched", "bruised", "cut", "burned", "contused", "sprained", "scraped", "grazed", "fractured", "punctured", "severely burned", "ablated", "severely ablated", "lacerated" };
    public static string[] injuryColor = { "orange", "orange", "red", "red", "red", "red", "orange", "orange", "#d100de", "#d100de", "#d100de", "red", "#d100de", "red" };
    public static string[] injuryTreatment = { "none", "none", "cleaned", "ointment", "bandaged", "bandaged", "cleaned", "cleaned", "splint", "bandaged", "ointment", "gel", "gel", "bandaged" };
    /// <summary>
    /// Only 0 (scratched) and 1 (bruised) are untreatable, matching their treatment of none.
    /// </summary>
    public static bool[] injuryTreatable = { false, false, true, true, true, true, true, true, true, true, true, true, true, true };
    public static bool[] injuryIsOpenWound = { true, false, true, true, false, false, true, true, false, true, true, true, true, true };
    public static bool[] injuryIsMajor = { false, false, false, false, false, false, false, false, true, true, true, false, true, true };
    public static int[] injuryHealTime = { 5, 3, 5, 4, 6, 6, 6, 6, 10, 7, 8, 6, 8, 7 };
    /// <summary>
    /// Indices held by the minor and major pools; 0 and 11 to 13 are in neither, even though 12 and
    /// 13 are flagged major, so drawing from these pools never produces those injuries.
    /// </summary>
    private static List<int> minorInjuries = new List<int>() { 1, 2, 3, 4, 5, 6, 7 };
    private static List<int> majorInjuries = new List<int>() { 8, 9, 10 };
    public int stress;
    public int happiness;
    private bool conversing;
    public bool suited;
    /// <summary>
    /// Static, so a single flag is shared by all meeples rather than kept per meeple.
    /// </summary>
    public static bool hoveringOnMeeple = false;

    /// <summary>
    /// Coroutine for a bathroom visit: it claims a free adjacent fixture, takes six small steps
    /// toward it, waits three seconds, steps back, then applies hygiene, channel and mood effects
    /// before releasing the fixture and calling move(4).
    /// </summary>
    private IEnumerator useBathroom()
    {
        Track("USING BATHROOM");
        // inAction stays true for the whole visit; while it is set, GetPath does not count a
        // double-pathing attempt.
        inAction = true;
        cord[] immediateAdjacents = getImmediateAdjacents(p);
        cord bathroom = new cord(-1, -1, -1);
        for (int i = 0; i < immediateAdjacents.Length; i++)
        {
            // A cell qualifies only if it is in the main grid range and its itemID is one of
            // builderUI.bathrooms; the range test comes first, so itemID is not read for a cell
            // outside that range.
            if (playerBuilder.cellInMainRange(immediateAdjacents[i]) && builderUI.bathrooms.Contains(playerBuilder.itemID[immediateAdjacents[i].z, immediateAdjacents[i].x, immediateAdjacents[i].y]))
            {
                // Set to true when some registered meeple's currentBathroom already equals this
                // cell; the cell is claimed only while it stays false.
                bool bathroomNotTaken = false;
                for (int m = 0; m < meeple.meeps.Count; m++)
                {
                    if(cord.same(meeple.meeps[m].currentBathroom, immediateAdjacents[i]))
                    {
                        bathroomNotTaken = true;
                        break;
                    }
                }
                if(!bathroomNotTaken)
                {
                    // Stops at the first free fixture, so the order returned by
                    // getImmediateAdjacents decides which one is used when several are free.
                    bathroom = new cord(immediateAdjacents[i], 0, 0, 0);
                    break;
                }
                
            }
        }
        // Storing the claim here makes other meeples' scans skip this fixture; if none was free it
        // stays at (-1, -1, -1) and the visit continues with that value.
        currentBathroom = bathroom;
        int xdiff = 0;
        int ydiff = 0;
        // The direction toward the fixture, also saved in lastDirection, selects the walk
        // animation and the sign of each step.
        int direction = getDirectionOfNextCell(p, bathroom);
        lastDirection = direction;
        if (direction == 0)
        {
            xdiff++;
        }
        else if (direction == 1)
        {
            ydiff++;
        }
        else if (direction == 2)
        {
            ydiff--;
        }
        else if (direction == 3)
        {
            xdiff--;
        }
        Vector3 pos = transform.position;
        // Step sizes are the xdiff and ydiff fields divided by 12, negated for directions 0, 2 and
        // 3 as below; each frame moves half a step, so a ydiff of 1 gives 1/24 per frame and 0.25
        // over the six frames.
        float movementPerFrameY = ((float)this.ydiff) / ((float)12);
        float movementPerFrameX = ((float)this.xdiff) / ((float)12);
        if (direction == 0)
        {
            movementPerFrameX = (((float)this.xdiff) / ((float)12)) * -1;
        }
        else if (direction == 2)
        {
            movementPerFrameY = (((float)this.ydiff) / ((float)12)) * -1;
            movementPerFrameX = (((float)this.xdiff) / ((float)12)) * -1;
        }
        else if (direction == 3)
        {
            movementPerFrameY = (((float)this.ydiff) / ((float)12)) * -1;
        }
        playerBuilder.animateItem(bathroom.x, bathroom.y, bathroom.z);
        PlayAnim("walk", direction);
        // Six frames 0.02 seconds apart; the camera is refreshed each frame only while it follows
        // this meeple.
        for (int i = 0; i < 6; i++)
        {
            float waitTime = 0.02f;
            pos.y += movementPerFrameY / 2;
            pos.x += movementPerFrameX / 2;
            transform.localPosition = pos;
            if (playerBuilder.self.camFollowID == this)
            {
                playerBuilder.self.camUpdate();
            }
            yield return new WaitForSeconds(waitTime);
        }
        PlayAnim("null");
        yield return new WaitForSeconds(3);
        PlayAnim("walk", getOppositeDirection(direction));
        // Reverses the same half-steps; the wait after the sixth frame is skipped so the idle
        // animation starts at once.
        for (int i = 0; i < 6; i++)
        {
            float waitTime = 0.02f;
            pos.y -= movementPerFrameY / 2;
            pos.x -= movementPerFrameX / 2;
            transform.localPosition = pos;
            if (playerBuilder.self.camFollowID == this)
            {
                playerBuilder.self.camUpdate();
            }
            if (i < 5)
            {
                yield return new WaitForSeconds(waitTime);
            }
        }
        PlayAnim("idle", getOppositeDirection(direction));
        newLog("Used bathroom");
        // Hygiene falls by 50 per visit and is clamped at 0, e.g. 30 becomes 0 rather than -20.
        hygiene -= 50;
        if (hygiene < 0)
        {
            hygiene = 0;
        }
        // Every channel effect, including the water check below, runs only when the fixture cell
        // has a channel-5 id above 0.
        if (playerBuilder.channelID[bathroom.z, bathroom.x, bathroom.y, 5] > 0)
        {
            int ch = playerBuilder.channelID[bathroom.z, bathroom.x, bathroom.y, 5];
            // Each visit adds 10 to that channel's amount; only a visit that pushes it past
            // channelMax clamps it and triggers the reactions below, e.g. 95 with a max of 100
            // becomes 100 and does.
            playerBuilder.channelAmount[5][ch] = playerBuilder.channelAmount[5][ch] + 10;
            if (playerBuilder.channelAmount[5][ch] > playerBuilder.channelMax[5][ch])
            {
                playerBuilder.channelAmount[5][ch] = playerBuilder.channelMax[5][ch];
                // Messy (6) enjoys the overflow and Clean (7) takes the largest penalty; Messy is
                // tested first, so it decides the outcome if a meeple has both.
                if (miscTraits.Contains(6))
                {
                    mood(1, "Amused by dirty Bathroom");
                }
                else if (miscTraits.Contains(7))
                {
                    mood(-15, "Horrified by Bathroom");
                }
                else
                {
                    mood(-5, "Disgusted by Bathroom");
                }
                spawnPoop();
                // Range with int arguments excludes the upper bound, so this is a 1-in-2 chance;
                // stench spawns only if no gas is already at p, and the nested 1-in-20 event makes
                // a 1-in-40 chance per overflow.
                if (UnityEngine.Random.Range(0, 2) == 0)
                {
                    if (!gas.gasHere(p))
                    {
                        gas.spawn(p, "stench");
                        tipHandler.addTip(37);
                    }
                    if (UnityEngine.Random.Range(0, 20) == 0)
                    {
                        EventSystemHandler.self.args = new string[] { meepName };
                        EventSystemHandler.pos = p;
                        EventSystemHandler.LoadEvent("SentientBlob", 0);
                    }
                }
            }
            // Channel 4 is charged 2 per visit, and only when it holds more than 1; otherwise the
            // shortage is reported as lack of water, Messy meeples get no mood change, and a poop
            // and a chance of stench follow.
            int water = playerBuilder.channelID[bathroom.z, bathroom.x, bathroom.y, 4];
            if (water > 0 && playerBuilder.channelAmount[4][water] > 1)
            {
                playerBuilder.channelAmount[4][water] = playerBuilder.channelAmount[4][water] - 2;
            }
            else
            {
                if (miscTraits.Contains(7))
                {
                    mood(-20, "Vexed by lack of water");
                }
                else if (!miscTraits.Contains(6))
                {
                    mood(-5, "Irritated by lack of water");
                }
                spawnPoop();
                if (UnityEngine.Random.Range(0, 2) == 0)
                {
                    if (!gas.gasHere(p))
                    {
                        gas.spawn(p, "stench");
                        tipHandler.addTip(37);
                    }
                }
            }
        }
        // Releasing the claim lets other meeples choose this fixture again; it is reset even when
        // no channel effects ran.
        currentBathroom = new cord(-1, -1, -1);
        inAction = false;
        move(4);
        Track("IDLE");
    }

    /// <summary>
    /// Cancels any current path with StopPathing, then awaits a route; being async void, it returns
    /// to the caller at the first await, so callers cannot wait for the path to start or catch its
    /// exceptions.
    /// </summary>
    public async void GetPath(cord pos, bool isTask, bool standOn, bool run = false)
    {
        StopPathing();
        if (pathingCoroutine == null)
        {
            cord[] ps = new cord[0];
            // Indoors uses getPath with isTask; outdoors uses getDualLightPath, which receives
            // neither isTask nor run.
            if (indoors)
            {
                ps = await pathfinding.getPath(p, pos, indoors, isTask, role);
            }
            else if (!indoors)
            {
                ps = await pathfinding.getDualLightPath(p, pos, indoors, role);
            }
            // An empty route is the failure signal and goes to pathFail instead of starting a
            // coroutine.
            if (ps.Length == 0)
            {
                pathFail();
            }
            else
            {
                // The stored enumerator is what the null check above uses to tell whether a path
                // coroutine is already recorded.
                pathingCoroutine = pathToLocation(ps, pos, isTask, standOn, run);
                StartCoroutine(pathingCoroutine);
            }
        }
        else
        {
            // Reached only when a coroutine is still recorded after StopPathing; the counter and
            // log are updated only if the meeple is neither pathing nor in an action.
            if (!pathing && !inAction)
            {
                doublePathingCount++;
                Debug.Log("just stopped double pathing!!!");
            }
        }
    }

    /// <summary>
    /// Multi-destination variant: pathfinding chooses among the given cells, and the last entry of
    /// pos is passed to pathToLocation as the destination; unlike the single-target overload it
    /// does not call StopPathing first and always passes run as false.
    /// </summary>
    public async void GetPath(cord[] pos, bool isTask, bool standOn)
    {
        if (pathingCoroutine == null)
        {
            cord[] ps = new cord[0];
            if (indoors)
            {
                ps = await pathfinding.getPath(p, pos, indoors, isTask, role);
            }
            else if (!indoors)
            {
                ps = await pathfinding.getLightPath(p, pos, indoors, role);
            }
            if (ps.Length == 0)
            {
                pathFail();
            }
            else
            {
                pathingCoroutine = pathToLocation(ps, pos[pos.Length - 1], isTask, standOn, false);
                StartCoroutine(pathingCoroutine);
            }
        }
        else
        {
            if (!pathing && !inAction)
            {
                doublePathingCount++;
                Debug.Log("just stopped double pathing!!!");
            }
        }
    }

    /// <summary>
    /// Static async void: meep.target is set only after the path await, so it has not been updated
    /// yet when control first returns to the caller.
    /// </summary>
    public static async void checkForMobTargets(meeple meep)
    {
        List<int> targets1 = new List<int>();
        List<int> targets2 = new List<int>();
        for (int i = 0; i < mob.mobs.Count; i++)
        {
            // A mob is considered only when mob.alliances[0, its alliance] is false and it is not
            // dead.
            if (!mob.alliances[0, mob.mobs[i].alliance] && !mob.mobs[i].dead)
            {
                // targets1 holds mobs sharing the meeple's indoor state; from a pillbox they must
                // also be in firing range, and one on a different z level counts only if it stands
                // at the meeple's own x and y.
                if (mob.mobs[i].indoors == meep.indoors)
                {
                    if (meep.inPillbox)
                    {
                        bool canSee = inFiringRange(meep.p, mob.mobs[i].p, meep.range);
                        if (canSee)
                        {
                            if (mob.mobs[i].p.z != meep.p.z)
                            {
                                if (!cord.same(meep.p, new cord(mob.mobs[i].p.x, mob.mobs[i].p.y, meep.p.z)))
                                {
                                    canSee = false;
                                }
                            }
                        }
                        if (canSee)
                        {
                            targets1.Add(i);
                        }
                    }
                    else
                    {
                        targets1.Add(i);
                    }
                }
                else if (!meep.indoors || cord.distance(meep.p, mob.mobs[i].p) < 48)
                {
                    targets2.Add(i);
                }
            }
        }
        if (targets1.Count > 0)
        {
            // Positions are gathered in targets1 order so the route's end cell can be matched back
            // to a mob index.
            cord[] mobPoints = new cord[targets1.Count];
            for (int i = 0; i < mobPoints.Length; i++)
            {
                mobPoints[i] = new cord(mob.mobs[targets1[i]].p, 0, 0, 0);
            }
            cord[] ps = new cord[0];
            if (meep.indoors)
            {
                // A single multi-target request; pathfinding decides which candidate the route
                // reaches.
                ps = await pathfinding.getPath(meep.p, mobPoints, meep.indoors, false, meep.role);
            }
            else
            {
                ps = await pathfinding.getLightPath(meep.p, mobPoints, meep.indoors, meep.role);
            }
            if (ps.Length > 0)
            {
                for (int i = 0; i < targets1.Count; i++)
                {
                    // The first candidate whose position equals the route's final cell becomes the
                    // target; if none matches, target keeps its previous value.
                    if (cord.same(mob.mobs[targets1[i]].p, ps[ps.Length - 1]))
                    {
                        meep.target = mob.mobs[targets1[i]];
                        break;
                    }
                }
            }
        }
        // Runs only if no target is held afterwards: an outdoor meeple always qualifies, an indoor
        // one only with targets2, and then only role 9 (Guard) outside a pillbox tries to cross to
        // the other side.
        if (meep.target == null)
        {
            if (targets2.Count > 0 || !meep.indoors)
            {
                if (meep.role == 9 && !meep.inPillbox)
                {
                    if (meep.indoors)
                    {
                        meep.tryToMoveOutdoors();
                    }
                    else
                    {
                        meep.tryToMoveIndoors();
                    }
                }
            }
        }
    }
}
