/*
 * Sends faction trade ships to the station's docking clamps and plays out each visit. traderClock,
 * forceNewtrader and spawnTrader pick a random designated dock that is free in usedAirlocks and
 * passes isDockable, and they undesignate blocked docks along the way. SetupNewtrader then loads a
 * pooled or new ship with a faction's cargo, and ContinueTraderProgress flies it in, docks it and
 * flies it out. Laneways, waypoints and spawn cells are all derived from the dock item's rotation.
 * Shared state is the static ships pool plus usedAirlocks, which holds an airlock from setup until
 * its ship leaves. Saved ships are rebuilt by loadTradeShips and resume from their stored
 * progress.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Awake publishes the latest instance through self and empties the static ships pool. When builder
/// is false, Start launches traderClock, which keeps rescheduling itself after that.
/// </summary>
public class trader : MonoBehaviour
{
    public GameObject traderPrefab;
    public Sprite[] traderSprites;
    public Sprite[] pirateSprites;
    /// <summary>
    /// Airlock cells currently reserved by a ship. SetupNewtrader and loadingTradeShips add an
    /// entry, and ContinueTraderProgress removes it once the ship has gone. SetupNewtrader also
    /// removes it when no faction qualifies. The dock searches in this class skip any cell listed
    /// here, so they never pick an airlock a ship already holds.
    /// </summary>
    public List<cord> usedAirlocks = new List<cord>();
    /// <summary>
    /// Pool of trade ships shared by every instance. SetupNewtrader reuses the first entry whose
    /// GameObject is inactive and only instantiates a prefab when there is none. A ship deactivates
    /// itself at the end of ContinueTraderProgress, which returns it to the pool. Because the list
    /// is static, Awake and loadTradeShips clear it.
    /// </summary>
    public static List<playerShipObject> ships = new List<playerShipObject>();
    public static trader self;
    /// <summary>
    /// Extra percentage points added to the trading bonus in traderClock. A value of 50 divides the
    /// spawn interval by 1.5.
    /// </summary>
    public static int tradeBonus = 0;
    /// <summary>
    /// When true, Start does not launch traderClock, so no ships arrive on a timer. forceNewtrader
    /// and spawnTrader still work.
    /// </summary>
    public bool builder;
    /// <summary>
    /// Read together with builderUI.currentTrader when a docked ship loses its dock, to decide
    /// whether the open trade menu belongs to that ship and must be closed.
    /// </summary>
    public static bool trading = false;
    string defaultReason = "A meeple from $faction is petitioning to join your station.";
    /// <summary>
    /// Migrant flavour lines, one list per faction, indexed by the faction's UniqueID. The 12 lists
    /// must therefore stay in UniqueID order, and a UniqueID outside 0–11 throws.
    /// ContinueTraderProgress appends one random line to the petition text exactly as written here,
    /// $meep token included.
    /// </summary>
    public List<string>[] migrantReasons = new List<string>[12] {
    new List<string>() {
        //abandoned lab
        "$meep was tired of having authorship credits for their research stolen by a cat.",
        "$meep experimented on themselves and is now no longer smart enough to do scientific research.",
        "$meep spent too many late nights in the lab and has developed a crippling fear of mice.",
        "Little $meep wasn’t smart, Little $meep is no more- what he thought was H20 was really H2S04",
        "$meep learned five very important words. Do Not Lick The Science.",
        "$meep was let go for, ‘misuse of lab equipment.’",
        "$meep kept brewing coffee in the centrifuge.",
        "$meep believes their memories were implanted.",
        "$meep’s long nights of protein folding are over.",
        "$meep decided to set all the test subjects free."
    },
    new List<string>() {
        //pirates
        "$meep couldn’t afford the buy in.",
        "$meep was fired from an Accounting role, because they can’t count.",
        "$meep was fired from sales because they kept buying everything… when they were supposed to be selling. Management believe $meep is a shopaholic.",
        "$meep was told to go and sell some common-sense. When they arrived they realised management foolishly forgot to load the trade vessel.",
        "$meep insisted on presenting wares from the inside of an overcoat. Management was alright with it… until $meep forgot to wear anything underneath.",
        "$meep forgot the 112th Rule of Acquisition.",
        "Buy low, sell high. $meep never could remember the proper order.",
        "$meep is trying to explore other horizons. Which is a nice way of saying they have to move on before the insider trading indictment finds a home.",
        "$meep claimed ownership of the life support system and tried to charge royalties from all of the crew for breathing.",
        "$meep tried to copyright the word Saga."
    },
    new List<string>() {
        //newcomers to EST
        "$meep had a reason but just can’t remember what it was.",
        "$meep felt there were just too many expectations.",
        "$meep was looking for a place to lay down and sleep. Unfortunately the place he chose was a trade ship.",
        "$meep wanted to take a year off to like, ya’ know, find himself.",
        "$meep was asked to clean their room, but they really can’t deal with that kind of pressure in life right now.",
        "$meep had one too many White Russians on duty.",
        "$meep actually has no idea where they are right now, but is now keen to stay.",
        "$meep has wanted to join you for a while, but eventually just forgot to continue procrastinating doing so.",
        "The last thing $meep remembers is eating an exotic fruit of some kind.",
        "$meep claims to be an expert at everything, except the Dunning- Kruger Effect.",
        "$meep tried to start a Janitor’s Union... but never really got around to it."
    },
    new List<string>() {
        //lakovs
        "$meep is tired of mining all the time, they’re looking for a change of view.",
        "After realising Pickle & Pickaxe Co didn’t actually have any pickles, $meep stormed off in disgust.",
        "$meep was let go because they couldn’t meet the mineral quota while mining. Mainly because he insisted on using an actual pickaxe instead of a mining laser.",
        "$meep has a wicked bad case of black lung and heard you have  progressive healthcare policies.",
        "$meep took a pickaxe to the knee by some idiot who refused to use a mining laser like the rest of the crew. $meep is now afraid of mining.",
        "$meep took a pickle in the eye and demanded worker’s compensation, but got fired instead.",
        "$meep tried to start a Miner’s Union. They demanded three times the pay and a quarter of the workload… they also got fired.",
        "$meep’s nickname was Pickle. It was getting a little bit too confusing so they decided to find work elsewhere.",
        "$meep shivers every time they hear anything even vaguely like the sound of a fuse burning.",
        "$meep originally came the Lakov Initiative. When they arrived, $meep was expected to put on a suit and go outside and mine asteroids. Can you believe that?!"

    },
    new List<string>() {
        //saul
        "$meep didn’t meet the required cognitive testing.",
        "$meep is livid over not getting credit for his Ultra-lumbar supporting superalloy chair.",
        "$meep was kicked off the research team for fabricating results.",
        "$meep volunteered for live Meeple testing. Unfortunately they’re now unable to say nouns.",
        "$meep’s fellow co-workers are convinced they are the clone and not the original specimen.",
        "$meep was blamed for an unfortunate incident which involved cross breeding a meep, a bear and a pig. Very few survived.",
        "$meep just wants to mop floors. Apparently they’re tired of being surrounded by Meeple who think they’re better than everyone else.",
        "$meep learned that the actuality of Quark-Gluon Plasma is far more terrifying than the concept of Quark-Gluon Plasma.",
        "$meep was disgracefully discharged from the research team because they accidentally introduced side-fumbling on the wane shaft of the Retro Encabulator. The Quality Assurance team would not stand for it.",
        "$meep enjoyed randomly licking things in the R&D lab."
    },
    new List<string>() {
        //Smythe-Xelot
        "$meep was fired for forgetting to install the navigational computer on an Officer’s ship. There is also a vacancy for an Officer role at Frontier Voidworks.",
        "$meep dreams of being a pilot, but failed the pilot class several times. Now they’ll settle for being a janitor.",
        "$meep explains that apparently you cannot design a ship with a pool. There may or may not have been an incident where several Meeple drowned.",
        "$meep excitedly brought back samples from a scouting mission that seemed to prove new forms of alien life. It turned out to be a lunch meal that was left under the pilot’s seat for a few months. $meep was a laughing stock.",
        "$meep loves fish and insisted on eating it every time they went on scouting missions. You don’t want to be a co-pilot with $meep.",
        "$meep hands you a note of recommendation from their previous Captain, which simply says never to allow $meep to step foot onto a space vessel… ever.",
        "$meep insisted on a one-to-one bathroom to crew ratio on ships they designed.",
        "$meep only believed in combat landings, regardless of threat conditions.",
        "The final straw for $meep was accidently filling the O2 tanks with Helium.",
        "$meep was told multiple times that there was no autopilot installed in the Pelican Vessel. After five unsuccessful docking attempts, they finally let $meep go."
    },
    new List<string>() {
        //Hephaestus
        "$meep is tired of using their crew identifier number and not their real name.",
        "By $meep’s reckoning, one can only build the same bedroom so many times.",
        "$meep is seeking some stability after being relocated to their twenty third new station construction.",
        "$meep had too many original ideas.",
        "$meep was the interior decorator. Unfortunately, Hephaestus Industrial has a strict ‘only grey’ interior design policy. They eventually depreciated the job.",
        "$meep heard about different types of food and got excited. $meep has only ever eaten grey tasteless sludge, like everyone else at Hephaestus Industrial.",
        "$meep tried to start an Engineer’s Union. $meep barely escaped alive.",
        "$meep accidentally insinuated ‘The Overlord’ was a Meeple just like everyone else.",
        "$meep dislikes Hephaestus Industrial’s policy of one-to-eighty bathrooms to Meeple ratio.",
        "$meep’s boss found out they used to work for Ares Defense."
    },
    new List<string>() {
        //Ataxic
        "$meep hands you their ‘transfer papers,’ which is written exclusively in emojis.",
        "$meep got frustrated at never being able to find their quarters. Apparently the Captain insisted on moving everything around daily.",
        "Ataxic Systems have a daily roulette to see what jobs everyone will be doing for the day. $meep really hated it, especially when Boggin got the Captain job.",
        "$meep couldn’t deal with the stress of random fire drills. Several drills resulted in actual fires and since then $meep has only learned about the dangers of fire, not how to survive them.",
        "The Captain’s pet fish was promoted to Head of Security. $meep trained for that position for six years!",
        "$meep was inspired to take up a job as a hairdresser. But no one had the decency to grow any hair.",
        "$meep was caught secretly serving pet food to the entire crew for several months.",
        "$meep was told many times to stop filling their quarters with several feet of snow.",
        "$meep kept bolting all the common-area furniture to the ceiling.",
        "$meep speaks a language no one else seems to be able to identify."
    },
    new List<string>() {
        //Squidpeople
        "$meep stares blankly and mutters ‘all the bodies’, whatever that means.",
        "$meep was honourably discharged after waking everyone up at night due to their night terrors.",
        "$meep mistook the Chef for a squid… $meep hates squids.",
        "$meep claims to have fended off a fleet of pirate vessels with nothing but his wits and a roll of duct tape.",
        "$meep is baffled at why they were discharged. During the last pirate invasion $meep fought so incredibly well that they shot down all seven of the five invading ships.",
        "$meep was getting tired of breaking the Geneva Convention over and over.",
        "$meep didn’t want to have to explain the differences between ‘enhanced interrogation’ and torture in front of a jury.",
        "$meep thought their squad was going for another training session and gave everyone prop guns… it wasn’t a training session. $meep lost a great Captain that day.",
        "$meep would rather not say why they’re here, and insist on changing their name."
    },
    new List<string>() {
        //Gridlock
        "$meep is a pacifist and refused to bare arms as is the policy for all Gridlock Dynamics’ crew.",
        "$meep forgot the secret password, so he can’t get back in.",
        "$meep accidentally used their real name when speaking to an outsider.",
        "Gridlock Dynamics’ stations routinely do pirate invasion drills. These drills are so real and intense, $meep was the Health and Safety Officer at the time and decided to up the game by getting real pirates.",
        "$meep says they were sent to spy on your station, but says they also weren’t supposed to tell you that, and now realise they won't be allowed back to Gridlock Dynamics Faction and are looking for safe harbor.",
        "$meep served as a Guard for awhile but got tired of receiving all of their orders in the form of a riddle. One time $meep guarded the fish tank for a whole day and afterwards realised they were supposed to be guarding something else.",
        "Everyone at Gridlock Dynamics wear hats and sunglasses to conceal their identity. $meep unfortunately didn’t realise they were complaining about the Captain’s dumb face directly to the Captain’s face.",
        "$meep had a hard enough job without being made to do it from a handstand for one randomly chosen day out of each month.",
        "$meep’s immediate superior made all their decisions by rolling dice and randomly assigning courses of action to each number.",
        "$meep was not a fan at all of Pants-and-Shirts-Switch Thursdays."
    },
    new List<string>() {
        //antagonistic
        "$meep is quite certain that someone stole one of their kidneys while sleeping.",
        "Two percent of staff are randomly fired every month. $meep never was all that lucky.",
        "Apparently one of the Officers tried to sell $meep to a distant merchant. $meep wouldn’t of minded, but the asking price was far too low.",
        "$meep made a killing for Antagonistic Logistics by selling embarrassing footage of well known Meeple. That changed when said footage was of a certain Meeple it shouldn’t have been.",
        "$meep was caught selling personal information of their fellow crew members. $meep was in clear breach of their privacy policy, which clearly states ‘Do Not Get Caught’.",
        "$meep couldn’t stop talking in a cartoon pirate voice all the time. No one was amused.",
        "$meep thought the type of piracy they’d be doing was the kind one does with an internet connection. $meep was sadly mistaken.",
        "Turns out $meep is allergic to laser burns.",
        "$meep figured they’d try out some honest work for a change. See how that goes.",
        "$meep was curious what goes into actually making the stuff they’re used to stealing."
    },
    new List<string>() {
        //Red Terminus
        "$meep’s minimum pay contract is ending and needs a new place to work.",
        "$meep was kicked out for suggesting ethical business practices.",
        "$meep had the rights to his personality bought out and wants to find himself again.",
        "$meep had the audacity to pitch moving to a 3-day delivery policy to give warehouse employees a break.",
        "$meep tried to start a Worker’s Union. It worked, however, Red Terminus Aerospace bought the Union and doubled the amount of work hours in a day.",
        "$meep was tired of being told that, ‘a 10-hour work day builds character.’",
        "$meep was replaced by automation.",
        "$meep complained that they worked 60% of every day. As a result, they were given twice the hours and transferred to a planet with a 73-hour day.",
        "$meep left the keys in the ignition of their delivery shuttle when making a delivery to The Whitewater Group.",
        "$meep ordered a package from Red Terminus to your station and got inside of it."
    }
    };
    /// <summary>
    /// Decides whether a docking trader may offer a migrant. It never does while the migrant panel
    /// is showing. Otherwise it does only when the station's renown is strictly greater than the
    /// threshold GetCurrentRenownForGrowth gives for the current crew size, so equal renown is not
    /// enough.
    /// </summary>
    bool CanSpawnMigrant()
    {
        //has to not have a migrant menu open
        if (builderUI.self.migrantPanel.gameObject.activeSelf) return false;
        if (GetCurrentRenownForGrowth() < builderUI.GetRenown()) return true;
        return false;
    }
    /// <summary>
    /// Renown the station needs before another migrant is offered. The first five meeples cost
    /// nothing extra, the next six follow 10^(1 + 0.2n) truncated to an int, and from the twelfth
    /// meeple on the cost grows linearly by 100 per meeple.
    /// </summary>
    int GetCurrentRenownForGrowth()
    {
        int renown = 0;
        // n counts meeples beyond five and is clamped so a smaller crew still uses n = 0. Worked
        // values: 5 meeples give 10 renown, and 8 meeples give 10^1.6 ≈ 39.8, truncated to 39.
        int num = (meeple.meeps.Count - 5);
        if (num < 0) num = 0;
            // From n = 7 (12 meeples) the formula switches to 250 + 100 × (n − 6), so 12 meeples
            // need 350 and 13 need 450. The last exponential value, at 11 meeples, is 10^2.2 ≈
            // 158.
            if (num >= 7){
            num -= 6;
            renown = 250 + 100 * num;
        }else{
            float renownPow = (1f + 0.2f * num);
            renown = (int)Mathf.Pow(10, renownPow);
        }
        return renown;
    }
    private void Awake()
    {
        self = this;
        // ships is static, so without this it would still hold entries from an earlier trader
        // instance whose objects may no longer exist.
        ships.Clear();
    }
    private void Start()
    {
        if (!builder) 
        StartCoroutine(traderClock());
    }

    /// <summary>
    /// Returns the minimum corner of the rectangle a ship flies through for the dock at pos, chosen
    /// by the dock's rotation read as itemRotation[z, x, y]. With point two it spans five cells
    /// across (the dock's own lane plus four beside it) and the fixed range 16..47 along the flight
    /// axis. Example: rotation 0 with the dock at x = 30 spans x 26..30 and y 16..47. Any rotation
    /// outside 0–3 falls back to the rotation-0 layout.
    /// </summary>
    public static cord GetDockingLanewayPointOne(cord pos)
    {
        switch (playerBuilder.itemRotation[pos.z, pos.x, pos.y])
        {
            default:
            case 0: return new cord(pos.x - 4, 16, pos.z);
            case 1: return new cord(16, pos.y, pos.z);
            case 2: return new cord(pos.x, 16, pos.z);
            case 3: return new cord(16, pos.y - 4, pos.z);
        }
    }
    /// <summary>
    /// Maximum corner matching GetDockingLanewayPointOne. Example: rotation 1 with the dock at y =
    /// 10 gives y 10..14 and x 16..47. isDockable loops inclusively from point one up to point two,
    /// so each coordinate here must be at least the one from point one.
    /// </summary>
    public static cord GetDockingLanewayPointTwo(cord pos)
    {
        switch (playerBuilder.itemRotation[pos.z, pos.x, pos.y])
        {
            default:
            case 0: return new cord(pos.x, 47, pos.z);
            case 1: return new cord(47, pos.y + 4, pos.z);
            case 2: return new cord(pos.x + 4, 47, pos.z);
            case 3: return new cord(47, pos.y, pos.z);
        }
    }
    /// <summary>
    /// True when pos lies inside the laneway rectangle of any dock, as judged by cord.IsBetween on
    /// the two corners. Every dock counts, whatever its dockStatus.
    /// </summary>
    public static bool isCellInALaneway(cord pos)
    {
        for (int i = 0; i < playerBuilder.docks.Count; i++)
        {
            if (cord.IsBetween(pos, GetDockingLanewayPointOne(playerBuilder.docks[i]), GetDockingLanewayPointTwo(playerBuilder.docks[i]))) return true;
        }
        return false;
    }
    /// <summary>
    /// Scans every cell of the dock's laneway rectangle on the dock's own layer. It fails on the
    /// first cell inside the main build range that holds a tile (cellID &gt; 0) or an item not
    /// listed in builderUI.tradeDockExempt. Cells outside cellInMainRange are ignored. For rotation
    /// 0 the scan covers 5 × 32 = 160 cells.
    /// </summary>
    public static bool isDockable(cord pos){
        int rotation = playerBuilder.itemRotation[pos.z, pos.x, pos.y];
        cord p1 = GetDockingLanewayPointOne(pos);
        cord p2 = GetDockingLanewayPointTwo(pos);
        for (int xx = p1.x; xx <= p2.x; xx++)
        {
            for (int yy = p1.y; yy <= p2.y; yy++)
            {
                if (playerBuilder.cellInMainRange(new cord(xx, yy, pos.z)) && (playerBuilder.cellID[pos.z, xx, yy] > 0 || (playerBuilder.itemID[pos.z, xx, yy] > 0 && !builderUI.tradeDockExempt.Contains(playerBuilder.itemID[pos.z, xx, yy]))))
                {
                    // The dock is itself an item standing in its own lane, so its cell is skipped
                    // instead of counting as an obstruction.
                    if(cord.same(new cord(xx, yy, pos.z), pos)) continue;
                    return false;
                }
            }
        }
        return true;
    }
    
    /// <summary>
    /// Lists the 21 cells of a 3 × 7 strip in the middle of the dock's laneway, all on the dock's
    /// layer. deltaAdd moves the strip two cells out from the airlock (toward −x, +y, +x or −y for
    /// rotations 0 to 3). The seven middle cells run from −3 to +3 alongside the airlock. Example:
    /// rotation 0 at (20, 30) gives x 17..19 and y 27..33.
    /// </summary>
    public static List<cord> getDockingLayerCells(cord pos){
        List<cord> cells = new List<cord>();
        int rot = playerBuilder.itemRotation[pos.z, pos.x, pos.y];
        int offsetX = 0;
        int offsetY = 0;
        int deltaAdd = -2; // how many squares from base airlock cell to middle of laneway
        // A rotation outside 0–3 leaves both offsets at zero, so every generated cell collapses
        // onto pos itself.
        if(rot == 0 || rot == 2){
            offsetY = 1;
            if (rot == 2) deltaAdd = 2;
        }
        else if(rot == 1 || rot == 3){
            offsetX = 1;
            if (rot == 1) deltaAdd = 2;
        }
        cord[] middleCells = {
            new cord(pos.x + deltaAdd * offsetY, pos.y + deltaAdd * offsetX, pos.z),
            new cord(pos.x - offsetX + deltaAdd * offsetY, pos.y - offsetY + deltaAdd * offsetX, pos.z),
            new cord(pos.x - 2 * offsetX + deltaAdd * offsetY, pos.y - 2 * offsetY + deltaAdd * offsetX, pos.z),
            new cord(pos.x - 3 * offsetX + deltaAdd * offsetY, pos.y - 3 * offsetY + deltaAdd * offsetX, pos.z),
            new cord(pos.x + offsetX + deltaAdd * offsetY, pos.y + offsetY + deltaAdd * offsetX, pos.z),
            new cord(pos.x + 2 * offsetX + deltaAdd * offsetY, pos.y + 2 * offsetY + deltaAdd * offsetX, pos.z),
            new cord(pos.x + 3 * offsetX + deltaAdd * offsetY, pos.y + 3 * offsetY + deltaAdd * offsetX, pos.z),
        };
        // Here zOffset shifts cells sideways on the same layer, widening the seven middle cells
        // into three rows. getDockingAreaCells is the variant that also spans layers.
        for(int zOffset = -1; zOffset < 2; zOffset++){
            for(int i = 0; i < 7; i++){
                cells.Add(new cord(middleCells[i].x + zOffset * offsetY, middleCells[i].y + zOffset * offsetX, middleCells[i].z));
            }
        }
        return cells;
    }
    /// <summary>
    /// Same strip as getDockingLayerCells, also taken on the layers above and below: 3 layers × 3
    /// rows × 7 cells = 63 cells from z − 1 to z + 1. The airlock cell itself is never included,
    /// because the rows lie one to three cells away from it.
    /// </summary>
    public static List<cord> getDockingAreaCells(cord pos){
        List<cord> cells = new List<cord>();
        int rot = playerBuilder.itemRotation[pos.z, pos.x, pos.y];
        int offsetX = 0;
        int offsetY = 0;
        int deltaAdd = -2; // how many squares from base airlock cell to middle of laneway
        if(rot == 0 || rot == 2){
            offsetY = 1;
            if (rot == 2) deltaAdd = 2;
        }
        else if(rot == 1 || rot == 3){
            offsetX = 1;
            if (rot == 1) deltaAdd = 2;
        }
        cord[] middleCells = {
            new cord(pos.x + deltaAdd * offsetY, pos.y + deltaAdd * offsetX, pos.z),
            new cord(pos.x - offsetX + deltaAdd * offsetY, pos.y - offsetY + deltaAdd * offsetX, pos.z),
            new cord(pos.x - 2 * offsetX + deltaAdd * offsetY, pos.y - 2 * offsetY + deltaAdd * offsetX, pos.z),
            new cord(pos.x - 3 * offsetX + deltaAdd * offsetY, pos.y - 3 * offsetY + deltaAdd * offsetX, pos.z),
            new cord(pos.x + offsetX + deltaAdd * offsetY, pos.y + offsetY + deltaAdd * offsetX, pos.z),
            new cord(pos.x + 2 * offsetX + deltaAdd * offsetY, pos.y + 2 * offsetY + deltaAdd * offsetX, pos.z),
            new cord(pos.x + 3 * offsetX + deltaAdd * offsetY, pos.y + 3 * offsetY + deltaAdd * offsetX, pos.z),
        };
        for(int zOffset = -1; zOffset < 2; zOffset ++){
            for(int widthOffset = -1; widthOffset < 2; widthOffset++){
                for(int i = 0; i < 7; i++){
                    cells.Add(new cord(middleCells[i].x + widthOffset * offsetY, middleCells[i].y + widthOffset * offsetX, middleCells[i].z + zOffset));
                }
            }
        }
        return cells;
    }
    /// <summary>
    /// Returns the occupied cells within the same 63-cell area as getDockingAreaCells, counting a
    /// tile (cellID ≠ 0) or a non-exempt item. A cell holding both is added twice. There is no
    /// range check here, so the dock must be at least one layer from the array bounds and far
    /// enough from the edges for every index to be valid.
    /// </summary>
    public static List<cord> getCellsBlockingDock(cord pos){
        List<cord> cells = new List<cord>();
        int rot = playerBuilder.itemRotation[pos.z, pos.x, pos.y];
        int offsetX = 0;
        int offsetY = 0;
        int deltaAdd = -2; // how many squares from base airlock cell to middle of laneway
        if(rot == 0 || rot == 2){
            offsetY = 1;
            if (rot == 2) deltaAdd = 2;
        }
        else if(rot == 1 || rot == 3){
            offsetX = 1;
            if (rot == 1) deltaAdd = 2;
        }
        cord[] middleCells = {
            new cord(pos.x + deltaAdd * offsetY, pos.y + deltaAdd * offsetX, pos.z),
            new cord(pos.x - offsetX + deltaAdd * offsetY, pos.y - offsetY + deltaAdd * offsetX, pos.z),
            new cord(pos.x - 2 * offsetX + deltaAdd * offsetY, pos.y - 2 * offsetY + deltaAdd * offsetX, pos.z),
            new cord(pos.x - 3 * offsetX + deltaAdd * offsetY, pos.y - 3 * offsetY + deltaAdd * offsetX, pos.z),
            new cord(pos.x + offsetX + deltaAdd * offsetY, pos.y + offsetY + deltaAdd * offsetX, pos.z),
            new cord(pos.x + 2 * offsetX + deltaAdd * offsetY, pos.y + 2 * offsetY + deltaAdd * offsetX, pos.z),
            new cord(pos.x + 3 * offsetX + deltaAdd * offsetY, pos.y + 3 * offsetY + deltaAdd * offsetX, pos.z),
        };
        for(int zOffset = -1; zOffset < 2; zOffset ++){
            for(int widthOffset = -1; widthOffset < 2; widthOffset++){
                for(int i = 0; i < 7; i++){
                    if (playerBuilder.cellID[middleCells[i].z+zOffset, middleCells[i].x+widthOffset*offsetY, middleCells[i].y+widthOffset*offsetX] != 0) 
                        cells.Add(new cord(middleCells[i].x + widthOffset * offsetY, middleCells[i].y + widthOffset * offsetX, middleCells[i].z + zOffset));
                    if (playerBuilder.itemID[middleCells[i].z+zOffset, middleCells[i].x+widthOffset*offsetY, middleCells[i].y+widthOffset*offsetX] != 0 && !builderUI.tradeDockExempt.Contains(playerBuilder.itemID[middleCells[i].z+zOffset, middleCells[i].x+widthOffset*offsetY, middleCells[i].y+widthOffset*offsetX])) 
                        cells.Add(new cord(middleCells[i].x + widthOffset * offsetY, middleCells[i].y + widthOffset * offsetX, middleCells[i].z + zOffset));
                }
            }
        }
        return cells;
    }

    /// <summary>
    /// attempt to spawn a trader, bypassing the clock, doesn't require a populated station
    /// </summary>
    public void forceNewtrader(){
        // dockStatus is read as a list parallel to docks: entry i is the trade designation of
        // docks[i], and 1 means designated. A designated dock that fails isDockable is reset to 0,
        // logged and warned about, even while a ship holds it.
        if (playerBuilder.dockStatus.Contains(1))
        {
            List<cord> posList = new List<cord>();
            for (int i = 0; i < playerBuilder.docks.Count; i++)
            {
                if (playerBuilder.dockStatus[i] == 1 && !usedAirlocks.Contains(playerBuilder.docks[i]) && isDockable(playerBuilder.docks[i]))
                {
                    posList.Add(playerBuilder.docks[i]);
                }else if(playerBuilder.dockStatus[i] == 1 && !isDockable(playerBuilder.docks[i])){
                    playerBuilder.dockStatus[i] = 0;
                    runTimeLog.self.log("Trade dock blocked - undesignated it for trading", playerBuilder.docks[i]);
                    tipHandler.addWarning("Trade dock blocked", "There is a construction of some sort that seems to be obstructing one of your docking clamps' laneways. Ensure a docking clamp has five lanes of tiles in front of it unobstructed (including the lane it is on).");
                }
            }
            // Random.Range with int arguments excludes the upper bound, so every candidate index
            // from 0 to Count − 1 can be picked. SetupNewtrader may still send nothing if no
            // faction is allied enough.
            if (posList.Count != 0)
                SetupNewtrader(posList[Random.Range(0, posList.Count)]);
        }
    }

    /// <summary>
    /// check if there is a dock available to spawn a trader
    /// </summary>
    /// <returns>True if there is an available dock, false if not</returns>
    public bool availableDock(){
        // Applies the same three tests as the spawn paths but changes nothing: a blocked dock
        // simply doesn't count and keeps its designation.
        if (playerBuilder.dockStatus.Contains(1))
        {
            for (int i = 0; i < playerBuilder.docks.Count; i++)
            {
                if (playerBuilder.dockStatus[i] == 1 && !usedAirlocks.Contains(playerBuilder.docks[i]) && isDockable(playerBuilder.docks[i]))
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// attempt to spawn a trader, bypassing the clock, doesn't require a populated station
    /// </summary>
    public void spawnTrader(int faction = -1, int eventType = 0){
        // eventType 1 makes the ship a worker drop-off and 2 a raid; any other value gives a
        // normal trader. A faction of −1 lets SetupNewtrader pick among allied factions, while any
        // other value is used as given, without the alliance check.
        if (playerBuilder.dockStatus.Contains(1))
        {
            List<cord> posList = new List<cord>();
            for (int i = 0; i < playerBuilder.docks.Count; i++)
            {
                if (playerBuilder.dockStatus[i] == 1 && !usedAirlocks.Contains(playerBuilder.docks[i]) && isDockable(playerBuilder.docks[i]))
                {
                    posList.Add(playerBuilder.docks[i]);
                }else if(playerBuilder.dockStatus[i] == 1 && !isDockable(playerBuilder.docks[i])){
                    playerBuilder.dockStatus[i] = 0;
                    runTimeLog.self.log("Trade dock blocked - undesignated it for trading", playerBuilder.docks[i]);
                    tipHandler.addWarning("Trade dock blocked", "There is a construction of some sort that seems to be obstructing one of your docking clamps' laneways. Ensure a docking clamp has five lanes of tiles in front of it unobstructed (including the lane it is on).");
                }
            }
            if (posList.Count != 0)
                SetupNewtrader(posList[Random.Range(0, posList.Count)], eventType, faction);
        }
    }

    /// <summary>
    /// Waits five seconds plus a spawn interval, tries to place one trader, then starts a fresh
    /// copy of itself instead of looping. The interval is computed once per cycle, so changes to
    /// renown or bonuses apply from the next cycle.
    /// </summary>
    IEnumerator traderClock()
    {
        yield return new WaitForSeconds(5);
        //300 normally, 100 with economics
        float waitTime = 300;
        // The base interval is 100 seconds with research 41 and 350 without, each reduced by 0.06
        // seconds per renown point. Renown 1000 takes 60 seconds off.
        if (builderUI.isResearchComplete(41))
        {
            waitTime = 100 - builderUI.GetRenown() * 0.06f;
        }
        else
        {
            waitTime = 350 - builderUI.GetRenown() * 0.06f;
        }
        // Officers 6 and 8 add 100 and 50 percentage points on top of tradeBonus, and the interval
        // is divided by 1 + total/100. Example: no research, renown 1000 and both officers give
        // (350 − 60) / 2.5 = 116 seconds.
        int tradingBonus = tradeBonus;
        if (builderUI.meepleOfficerAcquired[6]) tradingBonus += 100;
        if(builderUI.meepleOfficerAcquired[8]) tradingBonus += 50;
        waitTime /=(1f + tradingBonus * 0.01f);
        // With research 41, any renown above 1500 already reaches this 10-second floor without
        // bonuses, and above about 1667 the computed value would be negative.
        if (waitTime < 10) waitTime = 10;
        yield return new WaitForSeconds(waitTime);
        tipHandler.addTip(19);
        if (playerBuilder.dockStatus.Contains(1))
        {
            // No ship is sent while playerBuilder.startingBlueprint is set. Blocked docks are
            // undesignated here without the player warning the manual spawn paths add.
            if (!playerBuilder.startingBlueprint)
            {
                List<cord> posList = new List<cord>();
                for (int i = 0; i < playerBuilder.docks.Count; i++)
                {
                    if (playerBuilder.dockStatus[i] == 1 && !usedAirlocks.Contains(playerBuilder.docks[i]) && isDockable(playerBuilder.docks[i]))
                    {
                        posList.Add(playerBuilder.docks[i]);
                    }
                    else if (playerBuilder.dockStatus[i] == 1 && !isDockable(playerBuilder.docks[i]))
                    {
                        playerBuilder.dockStatus[i] = 0;
                        runTimeLog.self.log("Trade dock blocked - undesignated it for trading", playerBuilder.docks[i]);
                    }
                }
                if (posList.Count != 0)
                    SetupNewtrader(posList[Random.Range(0, posList.Count)]);
            }
        }
        // Starting a new coroutine and letting this one end keeps the cycle alive. It stops, as
        // any Unity coroutine does, when the GameObject is deactivated or destroyed.
        StartCoroutine(traderClock());
    }

    /// <summary>
    /// Returns the opposite of a 0–3 rotation (0↔2, 1↔3) and passes any other value through
    /// unchanged.
    /// </summary>
    public static int flipRotation(int num)
    {
        switch (num)
        {
            case 0:
                return 2;
            case 1:
                return 3;
            case 2:
                return 0;
            case 3:
                return 1;
            default:
                return num;
        }
    }

    /// <summary>
    /// Rebuilds trade ships from save data. The save's version, major and minor fields are combined
    /// as version × 1000 + major × 100 + minor, and ships are only restored when the result exceeds
    /// 618: a combined 619 loads, 618 does not.
    /// </summary>
    public void loadTradeShips()
    {
        ships.Clear();
        if (dataController.maindata.version * 1000 + dataController.maindata.major * 100 + dataController.maindata.minor > 618)
            StartCoroutine(loadingTradeShips());
    }
    /// <summary>
    /// Restores one saved ship per frame from parallel lists indexed by ship i. Each ship is
    /// instantiated fresh from the prefab of its stored shipSprite and given its saved rotation and
    /// offside flag. It is then handed to ContinueTraderProgress, which runs without waiting up to
    /// the stored progress.
    /// </summary>
    IEnumerator loadingTradeShips()
    {
        for (int i = 0; i < dataController.data.shipPos.Count; i++)
        {
            cord pos = new cord(dataController.data.shipPos[i]);
            // The airlock is reserved at once, so the clock cannot send a second ship there while
            // this one is being restored.
            usedAirlocks.Add(pos);
            int id = -1;
            bool offside = dataController.data.shipOffside[i];
            int rotation = dataController.data.shipRotation[i];
            int addx = 0;
            int addy = 0;
            if (rotation == 0 || rotation == 2)
            {
                if (offside) addx = -1;
                else addx = 1;
            }
            else if (rotation == 1 || rotation == 3)
            {
                if (offside) addy = -1;
                else addy = 1;
            }
            if (id == -1)
            {
                GameObject t = Instantiate(Resources.Load("Prefabs/ships/ShipType_" + dataController.data.shipSprite[i]), transform.position, Quaternion.identity, playerBuilder.self.mainObjectParent) as GameObject;
                playerShipObject ship = t.GetComponent<playerShipObject>();
                ship.isTradeShip = true;
                ships.Add(ship);
                id = ships.Count - 1;
            }
            ships[id].faction = dataController.data.shipFaction[i];
            ships[id].tier = dataController.data.shipSprite[i];
            ships[id].zlevel = pos.z;
            ships[id].airlock = pos;
            ships[id].rotation = rotation;
            ships[id].offside = offside;
            ships[id].SetRotation();
            // Raiding, drop-off and waitingFor are optional: when a save's list has no entry for
            // ship i, the ship keeps its existing value.
            if(dataController.data.shipIsRaiding.Count > i ) ships[id].raiding = dataController.data.shipIsRaiding[i];
            if(dataController.data.shipIsDropoff.Count > i ) ships[id].dropoff = dataController.data.shipIsDropoff[i];
            if (dataController.data.shipIsWaitingFor.Count > i) ships[id].waitingFor = dataController.data.shipIsWaitingFor[i];
            // Cargo is stored flattened with a stride of res.Length per ship, so with 10 resource
            // slots ship 2 reads indices 20 to 29. The loop stops at res.Length, or earlier if
            // shipResources has fewer entries. The ship's demand and price arrays must be at least
            // as long as res.
            for (int j = 0; j < dataController.data.shipResources.Count; j++)
            {
                if(j >= ships[id].res.Length) break;
                ships[id].res[j] = dataController.data.shipResources[i * ships[id].res.Length + j];

                ships[id].demand[j] = dataController.data.shipDemand[i * ships[id].res.Length + j];
                ships[id].price[j] = dataController.data.shipPrice[i * ships[id].res.Length + j];

            }
            // Steps below this progress run in ContinueTraderProgress without waiting, putting the
            // ship back where it was saved.
            ships[id].progress = dataController.data.shipProgress[i];
            StartCoroutine(ContinueTraderProgress(ships[id]));
            yield return null;
        }
    }

    /// <summary>
    /// Reserves pos, picks a faction and tier, fills a pooled or new ship with that faction's
    /// cargo, prices and credits, and starts its flight. eventType 1 marks a drop-off and 2 a raid.
    /// If no faction is forced and none is allied enough, the reservation is released and no ship
    /// is sent.
    /// </summary>
    public void SetupNewtrader(cord pos, int eventType = 0, int faction = -1)
    {
        usedAirlocks.Add(pos);
        int id = -1;
        bool offside = Random.Range(0, 2) == 0;
        // Reuses the first inactive ship. Only when every pooled ship is in flight is a new prefab
        // loaded, chosen by the tier computed below.
        for (int i = 0; i < ships.Count; i++)
        {
            if (ships[i].gameObject.activeSelf == false)
            {
                id = i;
                break;
            }
        }
        int rotation = playerBuilder.itemRotation[pos.z, pos.x, pos.y];
        int addx = 0;
        int addy = 0;
        if (rotation == 0 || rotation == 2)
        {
            if (offside) addx = -1;
            else addx = 1;
        }
        else if (rotation == 1 || rotation == 3)
        {
            if (offside) addy = -1;
            else addy = 1;
        }
        // Candidates are factions with Alliance of at least 40, and faction index 3 needs at least
        // 50. Example: with faction 0 at 45 and faction 3 at 48, only faction 0 qualifies.
        List<int> factions = new List<int>();
        for (int i = 0; i < FactionHandler.Factions.Count; i++)
        {
            //Red Terminus has a higher alliance threshhold
            int tTime = 0;
            if (i == 3) tTime = 10;
            if (FactionHandler.Factions[i].Alliance >= 40 + tTime)
            {
                factions.Add(i);
            }
        }
        if (factions.Count == 0 && faction == -1)
        {
            usedAirlocks.Remove(pos);
            return;
        }
        // An explicit faction skips the alliance test entirely.
        int faci = faction == -1 ? factions[Random.Range(0, factions.Count)] : faction;
        // Tier follows the faction's Renown and also selects the prefab ShipType_<tier>. Renown
        // above 700 gives 3, above 300 gives 2, above 100 gives 0, and 100 or less keeps 1.
        // Example: Renown 250 gives tier 0, Renown 50 gives tier 1.
        int tier = 1;
        if (FactionHandler.Factions[faci].Renown > 700)
        {
            tier = 3;
        }else if (FactionHandler.Factions[faci].Renown > 300)
        {
            tier = 2;
        }else if (FactionHandler.Factions[faci].Renown > 100)
        {
            tier = 0;
        }
        if (id == -1)
        {
            GameObject t = Instantiate(Resources.Load("Prefabs/ships/ShipType_" + tier), transform.position, Quaternion.identity, playerBuilder.self.mainObjectParent) as GameObject;
            playerShipObject ship = t.GetComponent<playerShipObject>();
            ship.isTradeShip = true;
            ships.Add(ship);
            id = ships.Count - 1;
        }
        ships[id].faction = faci;
        ships[id].tier = tier;
        ships[id].zlevel = pos.z;
        ships[id].airlock = pos;
        ships[id].rotation = rotation;
        ships[id].offside = offside;
        ships[id].SetRotation();
        // Cargo, prices (with demand filled through the out argument) and credits are drawn fresh
        // from FactionHandler on every setup, so a reused ship's goods are replaced rather than
        // carried over.
        ships[id].res = FactionHandler.GetResources(ships[id].faction, 10);
        ships[id].price = FactionHandler.GetFactionPrices(ships[id].faction, out ships[id].demand);
        ships[id].credits = FactionHandler.GetCredits(ships[id].faction, 10);
        // progress 0 makes ContinueTraderProgress wait on every step, unlike a restored ship.
        ships[id].progress = 0;
        ships[id].dropoff = eventType==1;
        ships[id].raiding = eventType==2;
        StartCoroutine(ContinueTraderProgress(ships[id]));
    }
    /// <summary>
    /// World-space nudge added to every ship waypoint, based on the airlock item's current rotation
    /// rather than ship.rotation. It is a centring term of ±1.5 in x and ±0.38 in y, plus, for
    /// rotations 0 and 3 only, a term scaled by shipHandler.shipOffset for the ship's tier. Example
    /// with shipOffset 4: rotation 0 gives (−1.5, 0.38) + (4, −1) = (2.5, −0.62), and rotation 3
    /// negates the whole scaled term, giving (1.5, 0.38) + (−4, −1) = (−2.5, −0.62). Other
    /// rotations return zero, and z is always 0.
    /// </summary>
    public static Vector3 GetShipOffset(playerShipObject ship){
        Vector3 centeringOffset = Vector3.zero;
        Vector3 directionOffset = Vector3.zero;
        cord pos = ship.airlock;
        float zoffset = 1.5f;
        float widthOffset = 0.38f;
        int rotation = playerBuilder.itemRotation[ship.airlock.z, ship.airlock.x, ship.airlock.y];
        if(rotation == 0 || rotation == 2){ //+y
            if(rotation==2){ //-x
                centeringOffset = new Vector3(zoffset, widthOffset*-1);
            }else { //+x
                centeringOffset = new Vector3(zoffset*-1, widthOffset);
                directionOffset = new Vector3(shipHandler.shipOffset[ship.tier], (shipHandler.shipOffset[ship.tier]/2f-1f)*-1);
            }
        }
        else if(rotation == 1 || rotation == 3){ //+x
            if(rotation == 3){ //-y
                centeringOffset = new Vector3(zoffset, widthOffset);
                directionOffset = new Vector3(shipHandler.shipOffset[ship.tier], shipHandler.shipOffset[ship.tier]/2f-1f)*-1;
            }else { //+y
                centeringOffset = new Vector3(zoffset*-1, widthOffset*-1);
            }
        }
        return directionOffset+centeringOffset;
    }
    /// <summary>
    /// Returns the three waypoints of a visit, each plus GetShipOffset: [0] is 64 cells before the
    /// airlock along its row, [1] the docked spot two cells out into the laneway, and [2] 64 cells
    /// past it on the other side. offside flips the sign, so the ship enters from the opposite end.
    /// Example: rotation 0 at (20, 30) with offside false gives cells (20, −34), (18, 30) and (20,
    /// 94).
    /// </summary>
    public static Vector3[] GetShipMovementPositions(playerShipObject ship){
        Vector3[] positions = new Vector3[3];
        cord pos = ship.airlock;
        int rotation = playerBuilder.itemRotation[pos.z, pos.x, pos.y];
        int xx = 0, yy = 0, lx = 0, ly = 0;
        Vector3 offset = GetShipOffset(ship);
        if (rotation == 0 || rotation == 2)
        {
            if (ship.offside) yy = -1;
            else yy = 1;
            if (rotation == 2)
                lx += 2;
            else
                lx -= 2;
        }
        if (rotation == 1 || rotation == 3)
        {
            if (ship.offside) xx = -1;
            else xx = 1;
            if (rotation == 3)
                ly -= 2;
            else
                ly += 2;
        }
        positions[0] = playerBuilder.getCellPosition(pos.x - 64 * xx, pos.y - 64 * yy, pos.z) + offset;
        positions[1] = playerBuilder.getCellPosition(pos.x + lx, pos.y + ly, pos.z) + offset;
        positions[2] = playerBuilder.getCellPosition(pos.x + 64 * xx, pos.y + 64 * yy, pos.z) + offset;
        // The docked waypoint's z comes from a different cell, (x + 2·lx − 1, y + 2·ly − 1), minus
        // 0.006. For rotation 0 that is the cell at (x − 5, y − 1).
        positions[1].z = playerBuilder.getCellPosition(pos.x + lx * 2 - 1, pos.y + ly * 2 - 1, pos.z).z - 0.006f;
        return positions;
    }
    /// <summary>
    /// Drives one ship through a fixed timeline of 1700 steps. Steps 0–799 fly in from waypoint 0
    /// to waypoint 1, step 800 docks and resolves the visit type, steps 800–899 stay docked, step
    /// 899 decides whether to leave, and steps 900–1699 fly out to waypoint 2. ship.progress holds
    /// the furthest step reached, and steps below it skip their waits, which is how a loaded ship
    /// jumps back to its saved point. At the end the ship is deactivated for reuse and its airlock
    /// released.
    /// </summary>
    IEnumerator ContinueTraderProgress(playerShipObject ship)
    {
        
        int i = 0;
        cord pos = ship.airlock;
        int rotation = ship.rotation;
        Vector3[] pos0Pos1Pos2 = GetShipMovementPositions(ship);
        Vector3 p0 = pos0Pos1Pos2[0]; Vector3 p1 = pos0Pos1Pos2[1]; Vector3 p2 = pos0Pos1Pos2[2];
        ship.transform.position = p0;
        ship.gameObject.SetActive(true);
        // Each step moves a fraction of one 64th of the leg. On arrival the rates are 1/10, 1/20
        // and 1/50 of that for 570, 80 and 150 steps, which sum to 570/640 + 80/1280 + 150/3200 =
        // 1, so the ship lands exactly on waypoint 1 at step 799.
        float xMove = (p1.x - p0.x) / 64;
        float yMove = (p1.y - p0.y) / 64;
        for (i = 0; i < 1700; i++)
        {
            // progress only grows here; the rewinds at step 899 are the only places that lower it.
            if (i > ship.progress) ship.progress = i;
            if (i == 620)
            {
                p0.z = p1.z + 0.01f;
            }
            if (i == 720)
            {
                p0.z = p1.z;
                playerBuilder.self.checkTraderOmitting(ship);
            }
            if (i == 800)
            {
                furnitureAnimator.ExecuteToggleAnimation(ship.airlock, true);
                playerBuilder.self.checkTraderOmitting(ship);
                // A ship restored beyond step 800 has already had its docking effects, so only
                // canTrade is restored for a normal trader. Raids, drop-offs, rewards and migrant
                // offers are not repeated.
                if (i < ship.progress)
                {
                    //already docked before loading, only restore trade state
                    if (!ship.raiding && !ship.dropoff) ship.canTrade = true;
                }
                else if (ship.raiding)
                {
                    // A raid jumps straight to step 880, which shortens the docked phase to about
                    // 19 one-second steps. It lands 1 + pop/5 boarders (pop 12 gives 3), using mob
                    // ID 9, or 4 for faction 3, spawned one per second at getTraderSpawnPoint.
                    // waitingFor then keeps the ship at the departure gate until no hostiles
                    // remain.
                    i = 880;
                    int num = FactionHandler.Factions[ship.faction].getPop();
                    int num2 = 1 + num / 5;
                    ship.waitingFor = num2;
                    int mobID = 9;
                    if (ship.faction == 3)
                        mobID = 4;
                    for (int j = 0; j < num2; j++)
                    {
                        mob m = playerBuilder.self.spawnAndReturnMob(mobID, getTraderSpawnPoint(ship.airlock));
                        m.shipOrigin = ship;
                        m.doSomething();
                        yield return new WaitForSeconds(1);
                    }
                    tipHandler.addAlert("Being Raided!", "You've been boarded by another faction! Officers have sidearms to defend themselves, but if you dont have any guards you may want to assign one now.");
                }
                else if (ship.dropoff)
                {
                    // A drop-off uses the same 1 + pop/5 count. A null from getRandomMeeple skips
                    // that slot without retrying, so fewer workers may arrive. The timeline then
                    // jumps to 895, leaving only a few docked steps before departure.
                    int num = FactionHandler.Factions[ship.faction].getPop();
                    int num2 = 1 + num / 5;
                    for (int j = 0; j < num2; j++)
                    {
                        generatedStats gs = FactionHandler.Factions[ship.faction].getRandomMeeple();
                        if (gs != null) {
                            meeple.spawnMeeple(getTraderSpawnPoint(ship.airlock), gs);
                        }
                        yield return new WaitForSeconds(0.5f);
                    }
                    tipHandler.addNotification("Worker Arrival", "A Faction has dropped off Workers to help with your station. They must really like you... or fear you?");
                    i = 895;
                    ship.progress = 895;
                }
                else
                {
                    // Normal trade visit: research 43 pays 50 credits on each docking, canTrade
                    // opens trading, and renown rises by 1.
                    if (builderUI.isResearchComplete(43))
                    {
                        builderUI.self.showCreditIcon(ship.airlock);
                        builderUI.credits += 50;
                        builderUI.self.updateCredits();
                    }
                    if(Random.Range(0, 2) == 0)FactionHandler.Factions[ship.faction].Alliance++; //Chance to add alliance, less conspicuous
                    ship.canTrade = true;
                    tipHandler.addTip(20);
                    tipHandler.addTip(24);
                    builderUI.editRenown(1);
                    //migrant check, chance to let the meeple board the ship if meeple count > renowncurrent
                    if(tutorial.doingTutorial && tutorial.node < 540){

                    }else{
                    if ((CanSpawnMigrant() || tutorial.node == 540) && ship.faction != 3)
                    {
                            if ((Random.Range(0, 2) >= 0 || tutorial.doingTutorial))
                            {
                                Debug.Log(builderUI.GetRenown() * 0.05f + " > " + (meeple.meeps.Count - 5f));
                                bool keepLooking = true;
                                Vector3Int migrantID = new Vector3Int(0, 0, 0);
                                generatedStats g = new generatedStats();
                                // Stations are drawn at random without replacement until one has
                                // at least one named worker. A random worker there becomes the
                                // migrant, and migrantID records (faction, station, worker). If
                                // every station is empty, keepLooking stays true and no panel
                                // opens.
                                List<int> potentialStations = new List<int>();
                                for (int j = 0; j < FactionHandler.Factions[ship.faction].Stations.Count; j++)
                                    potentialStations.Add(j);
                                while (potentialStations.Count > 0)
                                {
                                    int station = 0;
                                    if (potentialStations.Count == 1) station = potentialStations[0];
                                    else station = potentialStations[Random.Range(0, potentialStations.Count)];
                                    //check worth
                                    if (FactionHandler.Factions[ship.faction].Stations[station].meepName.Count > 0)
                                    {
                                        int worker = FactionHandler.Factions[ship.faction].Stations[station].meepName.Count == 1 ? 0 : Random.Range(0, FactionHandler.Factions[ship.faction].Stations[station].meepName.Count);
                                        migrantID = new Vector3Int(ship.faction, station, worker);
                                        g.meepName = FactionHandler.Factions[ship.faction].Stations[station].meepName[worker];
                                        g.attributes[0] = FactionHandler.Factions[ship.faction].Stations[station].meepStrength[worker];
                                        g.attributes[1] = FactionHandler.Factions[ship.faction].Stations[station].meepConfidence[worker];
                                        g.attributes[2] = FactionHandler.Factions[ship.faction].Stations[station].meepWorkEthic[worker];
                                        g.attributes[3] = FactionHandler.Factions[ship.faction].Stations[station].meepSocial[worker];
                                        g.traits[0] = FactionHandler.Factions[ship.faction].Stations[station].meepTrait1[worker];
                                        g.traits[1] = FactionHandler.Factions[ship.faction].Stations[station].meepTrait2[worker];
                                        // Job levels are stored as one comma-separated string.
                                        // int.TryParse yields 0 for any entry that fails to parse,
                                        // so "3,x,1" becomes [3, 0, 1].
                                        string[] jobLevels = FactionHandler.Factions[ship.faction].Stations[station].meepJobLevels[worker].Split(','); int tmp = 0;
                                        g.skills = new int[jobLevels.Length];
                                        for (int j = 0; j < g.skills.Length; j++)
                                        {
                                            int.TryParse(jobLevels[j], out tmp);
                                            g.skills[j] = tmp;
                                        }
                                        keepLooking = false;
                                        break;
                                    }
                                    else
                                    {
                                        // Removing by value works because each entry equals its
                                        // own station index.
                                        potentialStations.Remove(station);
                                    }
                                    
                                }

                                // The petition text is the faction-name sentence followed by one
                                // random line from migrantReasons for the faction's UniqueID.
                                if (!keepLooking)
                                {
                                    //give meeple
                                    string reason = "A meeple from " + FactionHandler.Factions[ship.faction].FactionName + " is petitioning to join your station. ";
                                    reason += migrantReasons[FactionHandler.Factions[ship.faction].UniqueID][Random.Range(0, migrantReasons[FactionHandler.Factions[ship.faction].UniqueID].Count)];
                                    builderUI.self.openMigrantPanel(g, ship, reason, migrantID);
                                }
                            }
                            else
                            {
                                //check SquidDelivery event
                                if(Random.Range(0,1000) == 0)
                                {
                                    EventSystemHandler.pos = getTraderSpawnPoint(ship.airlock);
                                    EventSystemHandler.LoadEvent("SquidDelivery" + Random.Range(0, 4), 0);
                                }
                                int squids = 0;
                                for (int n = 0; n < mob.mobs.Count; n++)
                                {
                                    if (mob.mobs[n].type == 5) squids++;
                                }
                                if (squids < builderUI.GetRenown() / 80f)
                                {
                                    if(Random.Range(0, 10) == 0)
                                    {
                                        switch (Random.Range(0, 2))
                                        {
                                            case 0:
                                                playerBuilder.self.spawnMob(7, getTraderSpawnPoint(ship.airlock));
                                                break;
                                            case 1:
                                                playerBuilder.self.spawnMob(8, getTraderSpawnPoint(ship.airlock));
                                                break;
                                        }
                                    }
                                }
                            }
                    }
                    else if (playerBuilder.beds.Count <= meeple.meeps.Count)
                    {
                        // Queued only when no migrant could be offered and the bed count is no
                        // greater than the crew count.
                        tipHandler.addTip(32);
                    }
                }
                }
            }
            // Step 899 is the departure gate. An open trade pushes i and progress back 50 steps,
            // about 50 more seconds. An outstanding raid pushes them back 5 and clears waitingFor
            // once no hostiles remain on the scene. Otherwise the airlock closes and xMove/yMove
            // switch to the outbound leg toward waypoint 2.
            if(i == 899)
            {
                //wait 30 seconds to leave
                //if trading, reset wait counter
                if (ship.trading)
                {
                    i -= 50;
                    // progress is lowered along with i because steps below progress skip their
                    // waits; without this the extra 50 steps would pass instantly.
                    ship.progress -= 50;
                }
                else if(ship.waitingFor > 0)
                {
                    i -= 5;
                    ship.progress -= 5;
                    if (!mob.HostilesOnScene()) ship.waitingFor = 0;
                }
                else
                {
                    playerBuilder.self.checkTraderOmitting(ship);
                    ship.canTrade = false;
                    furnitureAnimator.ExecuteToggleAnimation(ship.airlock, false);
                    xMove = (p2.x - p1.x) / 64;
                    yMove = (p2.y - p1.y) / 64;
                }
            }
            // At step 1530, well into the departure, whatever is still in ship.res and
            // ship.credits is given back to the faction's stock.
            if (i == 1530)
            {
                FactionHandler.AddResources(ship.faction, ship.res);
                FactionHandler.AddCredits(ship.faction, ship.credits);
            }

            // Arrival leg: the ship slows in three stages, and continue skips the outbound code,
            // so p1 stays at the docked waypoint until departure.
            if (i < 800)
            {
                if (i < 570)
                {
                    p0.x += xMove / 10;
                    p0.y += yMove / 10;
                }
                else if (i < 650)
                {
                    p0.x += xMove / 20;
                    p0.y += yMove / 20;
                }
                else
                {
                    p0.x += xMove / 50;
                    p0.y += yMove / 50;
                }
                // The final z for steps 620 and 720 is set here: first 0.01 above the docked z,
                // then level with it, each replaced by 0.05 below it when the roof is shown.
                if (i == 620)
                {
                    p0.z = p1.z + 0.01f;
                    if (playerBuilder.showRoof)
                        p0.z = p1.z - 0.05f;
                }
                else if (i == 720)
                {
                    p0.z = p1.z;
                    if (playerBuilder.showRoof)
                        p0.z = p1.z - 0.05f;
                }

                ship.transform.position = p0;
                // Only steps at or beyond progress wait. For a fresh ship the 800 arrival steps
                // take about 20 seconds; for a restored one they pass without yielding.
                if (i >= ship.progress)
                    yield return new WaitForSeconds(0.025f);
                continue;
            }
            else if(i < 900)
            {
                // If the airlock stops being a designated dock while trading is possible (removed
                // from docks, or its dockStatus no longer 1), the ship jumps to step 898 so that
                // the next step runs the departure gate. An open trade menu for this ship is
                // closed.
                if (ship.canTrade && (!playerBuilder.docks.Contains(ship.airlock) || (playerBuilder.docks.Contains(ship.airlock) && playerBuilder.dockStatus[playerBuilder.docks.IndexOf(ship.airlock)] != 1)))
                {
                    i = 898;
                    ship.canTrade = false;
                    if (trading && builderUI.currentTrader == ship)
                    {
                        builderUI.self.closeTradeMenu();
                    }
                }
                // Docked steps wait one second each, so a visit without rewinds stays docked for
                // about 100 seconds.
                if(i >= ship.progress)
                    yield return new WaitForSeconds(1);
                continue;
            }else if(i < 1050)
            {
                p1.x += xMove / 40;
                p1.y += yMove / 40;
            } else if(i < 1130)
            {
                p1.x += xMove / 20;
                p1.y += yMove / 20;
            } else
            {
                p1.x += xMove / 10;
                p1.y += yMove / 10;
            }

            // The roof shift is applied to a copy, so p1 keeps the unshifted z for later steps.
            Vector3 pS = p1;
            if (playerBuilder.showRoof)
                pS.z -= 0.05f;

            ship.transform.position = pS;
            if (i >= ship.progress)
                yield return new WaitForSeconds(0.025f);
            continue;
        }
        if (i > ship.progress) ship.progress = i;
        // The ship is hidden rather than destroyed so SetupNewtrader can reuse it, and only
        // afterwards is its airlock freed for another ship.
        ship.gameObject.SetActive(false);
        usedAirlocks.Remove(pos);
    }

    /// <summary>
    /// Resets only the z of each pooled ship, keeping x and y. The base is the z of the cell at (x
    /// + 2·xOffset − 1, y + 2·yOffset − 1) minus 0.006; for rotation 0 at (20, 30) that is cell
    /// (19, 27). 0.01 is added while progress is between 620 and 720, and 0.05 subtracted when the
    /// roof is shown. Null or destroyed entries are skipped.
    /// </summary>
    public void updateTraderZ()
    {
        foreach (playerShipObject ship in ships)
        {
            if (ship != null)
            {
                float raise = 0;
                if (playerBuilder.showRoof) raise -= 0.05f;
                if (ship.progress > 620 && ship.progress < 720) raise += 0.01f;
                int xOffset = 0, yOffset = 0;
                int rotation = ship.rotation;
                if (rotation == 0 || rotation == 2)
                {
                    if (rotation == 2)
                    {
                        yOffset += 1;
                    }
                    else
                    {
                        yOffset -= 1;
                    }
                }
                if (rotation == 1 || rotation == 3)
                {
                    if (rotation == 3)
                    {
                        xOffset += 1;
                    }
                    else
                    {
                        xOffset -= 1;
                    }
                }
                Vector3 p0 = playerBuilder.getCellPosition(ship.airlock.x + xOffset, ship.airlock.y + yOffset, ship.airlock.z);
                p0.z = playerBuilder.getCellPosition(ship.airlock.x + xOffset * 2 - 1, ship.airlock.y + yOffset * 2 - 1, ship.airlock.z).z - 0.006f + raise;
                Vector3 originalPos = ship.transform.position;
                originalPos.z = p0.z;
                ship.transform.position = originalPos;
            }
        }
    }

#pragma warning disable 0219, 0414
    IEnumerator fadeIn(SpriteRenderer ren){
        Color c = ren.color;
        c.a = 0;
        for(int i = 0; i < 50; i++){
            c.a += 0.02f;
            ren.color = c;
            if(c.a >= 1) break;
            yield return 1;
        }
        ren.color = Color.white;
    }

    IEnumerator fadeOut(SpriteRenderer ren){
        Color c = ren.color;
        for(int i = 0; i < 50; i++){
            c.a -= 0.02f;
            ren.color = c;
            yield return new WaitForSeconds(0.02f);
        }
    }

    /// <summary>
    /// Gives the cell beside the airlock where raiders and dropped workers are placed. The offset
    /// points away from the laneway: rotation 0, whose lane spans x − 4..x, gets xx = +1; rotation
    /// 1 (lane y..y + 4) gets yy = −1; rotation 2 gets xx = −1 and rotation 3 gets yy = +1. Other
    /// rotations get no offset. The result comes from the cord constructor taking pos and these
    /// offsets.
    /// </summary>
    public static cord getTraderSpawnPoint(cord pos){
        int rotation = playerBuilder.itemRotation[pos.z, pos.x, pos.y];
        int xx = 0;
        int yy = 0;
        switch(rotation){
            case 0:
                xx++;
                break;
            case 1:
                yy--;
                break;
            case 2:
                xx--;
                break;
            case 3:
                yy++;
                break;
        }
        cord target = new cord(pos,xx,yy,0);
        return target;
    }

}
