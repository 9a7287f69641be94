/*
 * Runs a scripted tutorial as a chain of numbered nodes. Each node number picks one branch of a
 * large switch. That branch shows either a speech panel with a continue button or a smaller tip
 * banner, and it may also move the camera, flash cells, open or close menus, or start game events.
 * A speech panel stores the node to go to next, and close() moves there when the player dismisses
 * it. A tip stores nothing, so the tutorial leaves a tip node only when editStuff or a static
 * triggerNode overload is called with that node as current. All progress lives in static fields
 * reached through the static self instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Start writes each instance into the static self. If several instances exist, the static methods
/// act on whichever one ran Start last, and every node branch runs on that object's panels and
/// arrows.
/// </summary>
public class tutorial : MonoBehaviour {
    /// <summary>
    /// Turned on together with the speech panel and turned off only in close(), so it stays up
    /// until the player dismisses the panel. The tip methods never touch it, so tips leave the rest
    /// of the screen clickable.
    /// </summary>
    [SerializeField]
    private GameObject clickBlocker;
    /// <summary>
    /// Read only in Start. When false, the first-run popup is never offered, whatever the saved
    /// preference says.
    /// </summary>
    public bool titleScreen = true;
    public GameObject popup;
    /// <summary>
    /// Set for the whole wait inside delayTrigger. While it is true, both showMsg overloads return
    /// at once, so a panel requested during the wait is dropped, not queued. showTip does not check
    /// it, so tips still appear during the wait.
    /// </summary>
    bool delaying;
    /// <summary>
    /// Checked by editStuff, by the static triggerNode overloads and by tutorialCheck, which
    /// destroys this object when it is false. In this file it is only ever set to false, by nodes
    /// 108 and 657. Being static, it keeps its value after this component is destroyed and across
    /// scene loads.
    /// </summary>
    public static bool doingTutorial = false;

    /// <summary>
    /// The generic dialog driven by showDialog and closeDialog. It is separate from the node chain,
    /// and nextNode and close() never touch it.
    /// </summary>
    public GameObject dialogBox;
    [SerializeField]
    RectTransform dialogRect;
    [SerializeField]
    RectTransform messageRect;
    [SerializeField]
    RectTransform tipRect;
    public Text dialogBtn;
    public Text dialogMsg;
    /// <summary>
    /// The speech panel. showMsg turns it on and close() turns it off.
    /// </summary>
    public GameObject menu;
    public Text menutext;
    public Text menubtn;
    /// <summary>
    /// The tip banner. The three-argument showMsg hides it, so a panel replaces any visible tip.
    /// showTip shows it without hiding the speech panel.
    /// </summary>
    public GameObject tipMenu;
    public Text tipMenutext;
    /// <summary>
    /// The container for the optional tip picture. It is shown only by the showTip overload that
    /// takes a Sprite.
    /// </summary>
    public GameObject tipMenuimgBox;
    /// <summary>
    /// Its color works as a visibility switch. It is set to clear for text-only tips and to white
    /// when a sprite is supplied, so the sprite is drawn untinted.
    /// </summary>
    public Image tipMenuimg;

    /// <summary>
    /// The current step. It is written at the top of triggerNode(int), before the switch, so a
    /// branch that calls a static triggerNode overload for its own number passes the node check
    /// (see 609 and 645). Static, so it outlives the component.
    /// </summary>
    public static int node;
    /// <summary>
    /// The node close() goes to. Only the three-argument showMsg sets it. It keeps its old value
    /// during a delayed panel's wait and through any tip node.
    /// </summary>
    public static int nextNode;
    /// <summary>
    /// The progress counter for editStuff and the three-argument static triggerNode. It goes back
    /// to 0 only when a threshold is reached. A plain node change does not reset it, so a partial
    /// count carries over to later checks.
    /// </summary>
    public static int stuff;

    /// <summary>
    /// triggerNode(int) hides every non-null entry first. Individual branches then index entries
    /// directly, up to index 23, so the array needs at least 24 elements and each index a branch
    /// uses must be assigned. Otherwise that branch throws before its panel or tip appears.
    /// </summary>
    public GameObject[] arrows;
    /// <summary>
    /// The static methods all dereference this. Before any instance has run Start it is null, and
    /// every static method except tutorialCheck would throw.
    /// </summary>
    public static tutorial self;
    // Start is called before the first frame update
    void Start() {
        // Set before the popup check so the static entry points work from the first frame after
        // Start.
        self = this;
        // PlayerPrefs.GetInt returns 0 for a key that was never saved, so on a first run on the
        // title screen the tutorial popup is offered. Any nonzero saved value suppresses it.
        if (titleScreen && PlayerPrefs.GetInt("tutorial") == 0) {
            popup.SetActive(true);
        }
    }

    /// <summary>
    /// Static wrapper around the generic dialog. It needs self to be set, and the text is shown as
    /// given, without the translation step that tips use.
    /// </summary>
    public static void showDialog(string msg, string btnmsg) {
        self.dialogMsg.text = msg;
        self.dialogBtn.text = btnmsg;
        self.dialogBox.SetActive(true);
        // Sets the shared UI-focus flag. closeDialog does not clear it.
        builderUI.onUI = true;
        // Forces the layout to recalculate immediately, so the dialog's size matches the new text
        // before it is drawn instead of a frame later.
        LayoutRebuilder.ForceRebuildLayoutImmediate(self.dialogRect);
    }
    /// <summary>
    /// Only hides the dialog box. The node chain, nextNode and the click blocker are untouched.
    /// </summary>
    public void closeDialog() {
        dialogBox.SetActive(false);
    }



    /// <summary>
    /// Shows the speech panel for the current node and records where close() should go. For
    /// example, node 0 calls this with next 1, so dismissing that panel runs node 1. The text is
    /// not passed through locHandler, unlike tips.
    /// </summary>
    public void showMsg(string msg, string btnmsg, int next) {
        // While a delayed panel is pending, a new panel is dropped here before any state changes.
        // That includes nextNode, so close() keeps its previous target.
        if (delaying == true) {
            return;
        }
        // Sets the shared UI-focus flag each time a panel opens, the same as showDialog.
        builderUI.onUI = true;
        // Stored before anything is shown, so close() advances correctly even if a later step in
        // this method fails to find its resources.
        nextNode = next;
        menutext.text = msg;
        menubtn.text = btnmsg;
        menu.SetActive(true);
        // Hides any tip from the previous node, so a panel replaces a tip instead of sitting on
        // top of it.
        tipMenu.SetActive(false);
        clickBlocker.SetActive(true);
        // Random.Range with two ints excludes the upper bound, so this loads one of four clips,
        // grunt1 to grunt4. The "as" cast yields null if the loaded asset is missing or is not an
        // AudioClip.
        AudioHandler.PlaySound(Resources.Load("Audio/Meeple/grunts/grunt" + Random.Range(1, 5).ToString()) as AudioClip, -10);
        StartCoroutine(flashText());
        // Recalculates the panel layout right away, so its size fits the new message and button
        // text in the same frame.
        LayoutRebuilder.ForceRebuildLayoutImmediate(self.messageRect);
    }
    /// <summary>
    /// The tip variant without a picture. Unlike showMsg, it does not set nextNode, does not show
    /// the click blocker and does not check delaying.
    /// </summary>
    public void showTip(string msg) {
        // The English literal from the switch is used as input to the translation lookup, and
        // whatever that returns is shown. Changing a literal here therefore also changes what the
        // lookup receives.
        msg = locHandler.getTIPtranslation(msg);
        // Made fully transparent as well as having its box hidden, so a sprite left over from an
        // earlier image tip cannot show through.
        tipMenuimg.color = Color.clear;
        tipMenutext.text = msg;
        tipMenu.SetActive(true);
        tipMenuimgBox.SetActive(false);
        // Starts the red-to-white color ramp on the tip text to draw the eye. Each call starts a
        // separate coroutine.
        StartCoroutine(flashText());
        LayoutRebuilder.ForceRebuildLayoutImmediate(tipRect);
    }
    /// <summary>
    /// The image variant. It sets the sprite before making the image opaque, and it also plays the
    /// tab button sound, which the text-only tip does not.
    /// </summary>
    public void showTip(string msg, Sprite img) {
        msg = locHandler.getTIPtranslation(msg);
        // A null img would leave the box shown with no sprite. The callers pass entries from the
        // sprites icon tables.
        tipMenuimg.sprite = img;
        tipMenuimg.color = Color.white;
        tipMenutext.text = msg;
        tipMenu.SetActive(true);
        tipMenuimgBox.SetActive(true);
        SoundLibrary.self.UIbuttonSound(SoundLibrary.self.buttonTab);
        StartCoroutine(flashText());
        LayoutRebuilder.ForceRebuildLayoutImmediate(tipRect);
    }

    /// <summary>
    /// Dismisses the speech panel and runs the stored node through the instance triggerNode. That
    /// path does not check doingTutorial, so a panel that is still open keeps the chain moving even
    /// after the tutorial flag has been turned off.
    /// </summary>
    public void close() {
        menu.SetActive(false);
        clickBlocker.SetActive(false);
        // Runs after the panel and blocker are hidden, so if the next node opens another panel,
        // its activations are not undone by this method.
        triggerNode(nextNode);
    }

    /// <summary>
    /// Counts player actions toward a threshold for one node. For example, with current 515, next
    /// 516 and stuffRequired 10, ten calls with inc 1 while node is 515 bring stuff to 10; it is
    /// then reset to 0 and node 516 runs. Calls for any other node are ignored and do not touch the
    /// counter.
    /// </summary>
    public static void editStuff(int inc, int current, int next, int stuffRequired) {
        // Both conditions must hold. A call for a stale node, or after the tutorial has ended,
        // leaves stuff unchanged.
        if (node == current && doingTutorial == true) {
            stuff += inc;
            // Uses >= so an inc larger than the remainder still advances. stuff is reset before
            // the next node runs, so that node starts from a zero count.
            if (stuff >= stuffRequired) {
                // Cleared before triggering, because the next node's branch may itself call a
                // static triggerNode, which would otherwise see the old count.
                stuff = 0;
                self.triggerNode(next);
            }
        }
    }

    /// <summary>
    /// Checks the shared counter without adding to it, so it advances only if editStuff calls have
    /// already raised stuff to stuffRequired. With stuffRequired 0 and stuff at 0, it advances at
    /// once, the same as the two-argument overload.
    /// </summary>
    public static void triggerNode(int current, int next, int stuffRequired) {
        // Guards are checked in order: tutorial active, then matching node, then count. Each one
        // returns silently.
        if (!doingTutorial) {
            return;
        }
        if (node != current) {
            return;
        }
        if (stuff >= stuffRequired) {
            stuff = 0;
            self.triggerNode(next);
        }
    }

    /// <summary>
    /// Sync point for the tutorial object. If no instance has run Start it does nothing. Otherwise
    /// it either removes the tutorial object or replays the current node.
    /// </summary>
    public static void tutorialCheck() {
        if (self == null) {
            return;
        }
        if (!doingTutorial) {
            // Destroys the whole GameObject holding this component, panels included if they are
            // its children. The static self reference is not cleared here, so later static calls
            // still reach the destroyed object.
            Destroy(self.gameObject);
        } else {
            // Re-running the current node hides all arrows and shows that node's panel or tip
            // again. For a panel node this also resets nextNode, replays a grunt and repeats any
            // side effects in the branch, such as camera moves or spawns.
            self.triggerNode(node);
        }
    }
    /// <summary>
    /// The usual way to leave a tip node: when the player does what the tip asks, the caller names
    /// the node it expects and the node to go to. Calls naming a stale node are ignored, so
    /// repeated or late events cannot skip steps.
    /// </summary>
    public static void triggerNode(int current, int next) {
        if (!doingTutorial) {
            return;
        }
        if (node != current) {
            return;
        }
        self.triggerNode(next);
    }

    /// <summary>
    /// Enters a node unconditionally. It checks neither doingTutorial nor the previous node, so any
    /// number can be jumped to, and numbers with no case only clear the arrows.
    /// </summary>
    public void triggerNode(int num) {
        // Written first so that branches which call a static triggerNode for their own number pass
        // its node check.
        node = num; 
        // Every arrow is hidden on each node change. Null entries are skipped here but not in the
        // branches below.
        for (int i = 0; i < arrows.Length; i++) {
            if (arrows[i] != null) {
                arrows[i].SetActive(false);
            }
        }
        // A placeholder value. Each branch that uses goTo assigns it first, and branches that do
        // not need a target never read it.
        cord goTo = new cord(-1, -1, -1);

        // Label order is not the order of play. Flow follows the next argument of each panel and
        // the external triggers for tips. For example, 511 leads to 520, 521, then 580, which
        // leads back to 512. A number with no label falls to default.
        switch (num) {
            // Node 0 opens the first tutorial, which uses nodes 0 to 110. The other tutorials
            // start at 200, 300, 400, 500 and 600.
            case 0://Slog
                showMsg("Hey you! What is this mess? you call this is a space station? Pathetic! Your Meeple will probably end up dead.", "Huh? What?", 1);
                break;
            case 1://Slog
                // This panel leads straight to 6, and no panel in the switch names 2 to 5 as its
                // next node, so those nodes run only when triggerNode is called with them
                // directly.
                showMsg("Before we can hope to fix anything, we need to assign roles to our crew.", "OK?", 6);
                break;
            case 2://Slog                
                // The pattern for pointing steps: the arrow for the control being taught is turned
                // on after the loop above has hidden them all, then the tip is shown.
                arrows[0].SetActive(true);
                showTip("Select the hierarchy menu");
                break;
            case 3://Slog
                arrows[1].SetActive(true);
                showTip("Select the Captain role");
                break;
            case 4://Slog
                showTip("Assign Slog as the Captain");
                break;
            case 5://Slog
                showMsg("Captains need to be confident and social, without them we can't delegate jobs to our other Meeple. They're clearly too important to do any real work, so their skills aren't important.", "Alright", 6);
                break;
            case 6://Slog
                showMsg("We're going to need an Engineer. We use them to construct and salvage structures, like hull segments or dining tables.", "Sounds good", 7);
                break;
            case 7://Slog
                // Opens the Meeple menus so the named crew member can be picked. Node 9 toggles
                // them again to close them, which assumes they are still open at that point.
                builderUI.self.toggleMeepleMenus();
                showTip("Select Giro, He'll make a good Engineer");
                break;
            case 8://Slog
                showTip("Select the Engineer role");
                break;
            case 9:
                // A toggle, not a close, so if the player already closed the menus before reaching
                // this node, this call opens them again.
                builderUI.self.toggleMeepleMenus();
                showMsg("Skilled Meeple work much quicker, it's important to have the right Meeple for the job. Now we can start fixing up this pile of junk. Let's start with the essentials.", "OK", 10);
                break;
            case 10://Slog
                showMsg("One of your life support modules is disconnected, some idiot must of forgotten to install cables. It wont do you any good if it doesn't have power. We need to reconnect it.", "Sounds important", 11);
                break;
            case 11://Slog
                arrows[3].SetActive(true);
                showTip("Open your utilities menu");
                break;
            case 12://Slog
                arrows[4].SetActive(true);
                // Switches the build menu to category 3 alongside arrow 4, so the item named in
                // the tip is on screen when the tip appears.
                builderUI.self.toggleCategory(3);
                showTip("Select the main power cables");
                break;
            case 13://Slog
                // Coordinates are cell positions given as three values. The camera is moved there
                // first and the same cell is then flashed, so the highlight is in view.
                goTo = new cord(40, 35, 16);
                playerBuilder.self.goToCord(goTo);
                builderUI.self.cellFlash(goTo, Color.red, 24);
                showTip("Build a cable to connect the life support");
                break;
            case 14://Slog
                arrows[5].SetActive(true);
                showTip("Unpause the game and wait for it to get built (You can right click to remove the selection on your cursor)");
                break;
            case 15://Slog
                // The four-argument showMsg waits one real second before showing the panel. Node
                // is already 15 during that wait, and nextNode still holds the previous target
                // until the panel appears.
                showMsg("Great, now we wont suffocate and die. I'm surprised you've made it this far, you looked pretty useless.", "Thanks?", 16, 1);
                break;
            case 16://Slog
                showMsg("Now we need to do some work outside the station, which means we'll need a suit rack so your Meeple can go outside.", "OK", 17);
                break;
            case 17://Slog
                // Reuses the construction-menu arrow at index 16. Nodes 216 and 223 in the basics
                // tutorial use the same index.
                arrows[16].SetActive(true);
                showTip("Open your construction menu");
                break;
            case 18://Slog
                arrows[6].SetActive(true);
                builderUI.self.toggleCategory(1);
                showTip("Select the suit rack");
                break;
            case 19://Slog
                // The suit rack needs its own target cell. As at node 13, the camera moves before
                // the flash so the highlighted cell is visible.
                goTo = new cord(37, 31, 16);        
                playerBuilder.self.goToCord(goTo);
                builderUI.self.cellFlash(goTo, Color.red, 18);
                // Presets the placement rotation, so the rack is already oriented correctly when
                // the player places it.
                playerBuilder.self.rotation = 1;
                // Guarded because toggleBuildMenu toggles: calling it while the menu is hidden
                // would open it instead.
                if (builderUI.self.buildMenu.activeSelf) {
                    builderUI.self.toggleBuildMenu();
                }
                showTip("Build it near the airlock");
                break;
            case 20://Slog
                showMsg("Now our Meeple will be able to go outside. Make sure you have a bulkhead near each airlock, the last thing we need is to vent the entire station of atmosphere.", "Great!", 21, 1);
                break;
            case 21://Slog
                showMsg("Notice that some of our solar panels aren't connected? Of course you didn't! That's why I'm here. Let's connect them up.", "How?", 22);
                break;
            case 22://Slog
                showMsg("We can create rigging and connect circuits through them, outside of the station, i'll show you.", "OK", 23);
                break;
            case 23://Slog
                arrows[3].SetActive(true);
                showTip("Open your utilities menu");
                break;
            case 24://Slog
                arrows[4].SetActive(true);
                builderUI.self.toggleCategory(3);
                showTip("Select the power cables again");
                break;
            case 25://Slog
                // Unlike nodes 13 and 19, this branch flashes the target without moving the
                // camera.
                goTo = new cord(34, 38, 16);           
                builderUI.self.cellFlash(goTo, Color.red, 40);
                showTip("Build it between these two pieces, to connect them.");
                break;
            case 26://Slog
                showMsg("While we wait for that to get built we should get your other lazy Meeple to work as well.", "Good idea!", 27, 1);
                break;
            case 27://Slog
                showMsg("Let's delegate someone to be a miner so we can start collecting resources.", "OK", 28);
                break;
            case 28://Slog
                arrows[8].SetActive(true);
                showTip("Open the Meeple Menu");
                break;
            case 29://Slog
                showTip("Select Murrey, he'll make a good miner, he's strong and keeps to himself");
                break;
            case 30://Slog
                showTip("Select the miner role");
                break;
            case 31://Slog
                // The same guard pattern as above: only toggle when the list is showing, so this
                // step closes the Meeple menus rather than reopening them.
                if (builderUI.self.meepMenuList.activeSelf) {
                    builderUI.self.toggleMeepleMenus();
                }
                showMsg("Miners work faster if they're strong, it's also lonely in space so they need to be happy on their own. Now we need to find minerals that we can mine.", "OK", 32, 1);
                break;
            case 32://Slog
                showMsg("I should probably mention, you can use WASD (or the arrow keys) to move your camera, give it a try now.", "Sure", 33);
                break;
            case 33://Slog
                showTip("Move the camera around with WASD or the arrow keys");
                break;
            case 34://Slog
                showMsg("You can also use Q and E (or < and >) to navigate up and down layers. Try it now so you can get the hang of it.", "OK...", 35);
                break;
            case 35://Slog
                showTip("Move up and down through the layers with Q and E (or < and >)");
                break;
            case 36://Slog
                showMsg("Yeah yeah, well done, it's not that difficult genius. Knowing you, you'll probably get lost, remember you can use the H key to re-center your camera. Now Let's find some minerals.", "How do I mine?", 37);
                break;
            case 37://Slog
                showMsg("It's simple stupid! Find an Ice asteroid and click it. Selecting an asteroid will automatically designate the whole thing for mining.", "Easy!", 38);
                break;
            case 38://Slog
                showTip("Find an Ice asteroid and designate it for mining");
                break;
            case 39://Slog
                showMsg("Meh, that'll do. See how easy that is? Now our miner will go out there and mine. Remember, ice is essential for our station's survival.", "Excellent!", 40);
                break;
            case 40://Slog
                showMsg("You probably haven't noticed yet, because you're clearly not very bright, but we don't have enough food or beds!!!", "Oh no!", 41);
                break;
            case 41://Slog
                showMsg("Quick! Let's build a fishtank and begin producing food before everyone starves to death!", "Yes sir!", 42);
                break;
            case 42://Slog
                showTip("Open your construction menu");
                break;
            case 43://Slog
                builderUI.self.toggleCategory(0);
                showTip("Find and select the fish tank");
                break;
            case 44://Slog
                builderUI.self.cellFlash(new cord(36, 35, 16), Color.red, 20);
                builderUI.self.cellFlash(new cord(35, 35, 16), Color.red, 20);
                showTip("Use R to rotate, and place it in your dining area");
                break;
            case 45://Slog
                showTip("Wait for the fish tank to get built");
                break;
            case 46://Slog
                showMsg("Now that we're producing food we need to make some beds. But we need more resources for that.", "Oh...", 47);
                break;
            case 47://Slog
                showMsg("Fortunately we already have the ore we need, we just need to smelt it.", "OK", 48);
                break;
            case 48://Slog
                showMsg("Let's assign our last Meeple as a refiner.", "OK", 49);
                break;
            case 49://Slog
                arrows[8].SetActive(true);
                showTip("Open the Meeple Menu");
                break;
            case 50://Slog
                showTip("Select Dillip, he's the only one without a job");
                break;
            case 51://Slog
                showTip("Assign Dillip to the refiner role");
                break;
            case 52://Slog
                if (builderUI.self.meepMenuList.activeSelf) {
                    builderUI.self.toggleMeepleMenus();
                }
                // The integer 1 is converted to the float delay parameter, so this panel appears
                // after one real second.
                showMsg("Refiners work best if they're social, they're chatty little things. They'll automatically create the resources we request. Let's give our refiner an order to make Aluminium.", "Sure!", 53, 1);
                break;
            case 53://Slog
                arrows[9].SetActive(true);
                showTip("Open your inventory");
                break;
            case 54://Slog
                showTip("Select 'Aluminium' from the resource list (Not Aluminium Ore)");
                break;
            case 55://Slog
                arrows[11].SetActive(true);
                showTip("Select the infinite button");
                break;
            // Empty branch: entering node 56 records the number and hides all arrows, but shows
            // nothing. The step ends when another trigger names 56 as current.
            case 56://Slog
                
                break;
            case 57://Slog
                showMsg("Took you long enough. We can manage all kinds of refining and manufacturing orders from this menu, don't forget that, dummy.", "OK", 59, 1);
                break;
            // Like 56, this only records the node and clears arrows. No panel in the switch names
            // 58 as its next node.
            case 58:

                break;
            case 59://Slog
                showMsg("We should have enough resources to construct a proper bed, not a cheap basic rubbish one. Let's make another bed, I wont help you this time, you need to do it on your own.", "Try me!", 60);
                break;
            case 60://Slog
                showTip("Order the construction of a new bed (Not a basic bed!)");
                break;
            case 61://Slog
                showMsg("Did you fall asleep? what took you so long?! The Captain is getting cranky because he doesn't have his own private room. You don't need to assign a private room to all of your Meeple, but officers come first you twit.", "Uh...", 62, 1);
                break;
            case 62://Slog
                showMsg("Fortunately we have an adequate room already vacant, let's assign it to your Captain immediately. Remember, officers like to have their own private dining table and chair as well, not just a bed.", "Fine...", 63);
                break;
            case 63://Slog
                goTo = new cord(30, 30, 15);
                playerBuilder.self.goToCord(goTo);
                builderUI.self.cellFlash(goTo, Color.red, 20);
                builderUI.self.itemFlash(goTo, Color.red, 20);
                showTip("Select the bed and assign it to your Captain");
                break;
            case 64://Slog
                showTip("Assign it to the Captain (Slog)");
                break;
            case 65://Slog
                showMsg("That should keep him happy for now. Let's get on with business, it's time we let the rest of the quadrant know we're open for trade.", "Thank goodness", 66, 1);
                break;

            case 66://Slog
                showMsg("We have a docking gantry but it isnt enabled for trade yet, let's do that now.", "Yay! Trade!", 67);
                break;
            case 67://Slog
                showTip("Select the docking bay");
                goTo = new cord(27, 37, 16);
                playerBuilder.self.goToCord(goTo);
                builderUI.self.cellFlash(goTo, Color.red, 12);
                break;
            case 68://Slog
                showTip("Enable the docking bay for trade");
                break;
            case 69://Slog
            // The trader call comes first and the tip follows, so the wait it describes has
            // already started when it is shown.
            trader.self.spawnTrader(-1, 0);
                arrows[13].SetActive(true);
                showTip("Wait for a trade ship (Remember you can change the game speed using the buttons in the bottom right corner)");
                break;
            case 70://Slog
                // A float delay of 1.5 real seconds. Time is measured with WaitForSecondsRealtime,
                // so it elapses even while the game is paused.
                showMsg("A new Meeple has arrived. When we have enough beds and a good enough reputation, we attract new migrants.", "Yay!", 71, 1.5f);
                break;
            case 71://Slog
                showMsg("You may notice the station looking a bit messy, Meeple are slobs, incase you haven't noticed. We can solve this by assigning our new migrant as a janitor. Let's do that now.", "OK", 72);
                break;
            case 72://Slog
                showTip("Assign your new migrant as a Janitor");
                break;
            case 73://Slog
                showMsg("You want to have dilligent janitors, there's nothing worse than a messy station. Your janitor will automatically clean up mess when it's created.", "That's good", 74);
                break;
            case 74://Slog
                showMsg("Now that you're starting to get the hang of the basics, let's see if you can handle this next task on your own.", "Try me", 75);
                break;
            case 75://Slog
                showMsg("Before we can research new technologies, we'll need to build a laboratory, but we don't have enough resources.", "And?", 76);
                break;
            case 76://Slog
                showMsg("We'll need a Computer Core to be able to construct a laboratory. You can try and trade for it, or refine it yourself. It's up to you, we just need one Computer Core.", "I'm on it!", 77);
                break;
            case 77://slog
                showTip("Obtain one Computer Core (Suspend other orders to get it done quicker)");
                break;
            case 78://Slog
                showMsg("Perfect, we now have the resources we need to build a laboratory, let's get started.", "Great!", 79);
                break;
            case 79://Slog
                goTo = new cord(38, 36, 16);
                playerBuilder.self.goToCord(goTo);
                builderUI.self.cellFlash(goTo, Color.red, 22);
                builderUI.self.cellFlash(new cord(38, 37, 16), Color.red, 22);
                showTip("Build a Laboratory",sprites.researchIcons[12]);
                break;
            case 80://Slog
                showMsg("Not bad at all! Now that we have a laboratory all we need are scientists. Unfortunately we can't assign that role yet.", "Why?", 81);
                break;
            case 81://Slog
                showMsg("We need a Head of Management to be able to assign scientists. But we don't have enough Meeple to spare.", "Oh...", 82);
                break;
            case 82://Slog
                showMsg("We'll need to expand our station for more migrants to join. Create a few more beds and build some things to increase your renown. Let's attract another migrant Meeple.", "OK", 83);
                break;
            case 83://Slog
                // Both node 83 and node 84 add 20 renown, so passing through both adds 40. Only
                // node 84 follows with updateRenown.
                builderUI.editRenown(20);
                showTip("Attract a new migrant Meeple");
                break;
            case 84://Slog
                builderUI.editRenown(20);
                builderUI.self.updateRenown();
                showMsg("Not only have you acquired a new migrant, but you've also acquired a new rank. As your renown grows you may notice a new rank every so often (Top left).", "OK", 85);
                break;
            case 85://Slog
                showMsg("With your new rank you can assign a Head of Management, which will allow you to begin researching new technologies. Let's do that now.", "Excellent!", 86);
                break;
            case 86://Slog
                arrows[0].SetActive(true);
                showTip("Open the hierarchy menu");
                break;
            case 87://Slog
                arrows[14].SetActive(true);
                showTip("Select the Head of Management position");
                break;
            case 88://Slog
                showTip("Assign one of your Meeple as Head of Management");
                break;
            case 89://Slog
                showMsg("Now we can assign our new Meeple as a Scientist for research! Scientists will work at laboratories and research desks to unlock new technologies.", "OK", 90, 1f);
                break;
            case 90://Slog
                showTip("Assign a Scientist role");
                break;
            case 91://Slog
                showMsg("Now that we have a Scientist we can research new technolgies. An important technology we need is shield generators. We should research it immediately before we get hit by meteors or pirates.", "I'm on it!", 92, 0.8f);
                break;
            case 92://Slog
                arrows[15].SetActive(true);
                showTip("Open the research menu");
                break;
            case 93://Slog
                showTip("Find and select the Shield Generators tech");
                break;
            case 94://Slog
                showTip("Now select the START RESEARCH button to focus your research efforts towards it");
                break;
            case 95://Slog
                showMsg("Your scientists will slowly work their way to researching your chosen technology, but it will take some time.", "Aww", 96, 1f);
                break;
            case 96://Slog
                showMsg("While we wait, let's begin getting the resources we need to construct a shield generator. It's a costly construction and you obviously need my help.", "Good idea", 97);
                break;
            case 97://Slog
                showMsg("The most important resource is a Computer Core. You've made one before, let's see if you can do it again, except this time we'll need two.", "OK", 98);
                break;
            case 98://Slog
                if (builderUI.self.researchMenu.activeSelf) {
                    builderUI.self.toggleResearchMenu();
                }
                showTip("Gather an additional two Computer Cores");
                break;
            case 99://Slog
                showMsg("Now that we have enough resources, let's go ahead and build that shield generator.", "OK", 100, 2f);
                break;
            case 100://Slog
                playerBuilder.self.goToCord(new cord(38, 38, 15));
                builderUI.self.cellFlash(new cord(38, 38, 15), Color.red, 26);
                builderUI.self.cellFlash(new cord(39, 38, 15), Color.red, 26);
                builderUI.self.cellFlash(new cord(38, 39, 15), Color.red, 26);
                builderUI.self.cellFlash(new cord(39, 39, 15), Color.red, 26);
                showTip("Build a Shield Generator near your transformer",sprites.researchIcons[3]);
                break;
            case 101://Slog
                showMsg("Our shield generator requires advanced power to generate it's shield. That's what the transformer is for. The only problem is that our transformer requires regular power.", "OK", 102);
                break;
            case 102://Slog
                showMsg("We need to connect the transformer to our power network and there are two ways to do it. Either with indoor cables, or with outdoor rigging.", "OK", 103);
                break;
            case 103://Slog
                showMsg("So long as a cable or rigging tile is adjacent to the transformer, it will supply it with power. I know you're not the brightest tool in the shed, but all you need to do is connect it to your main power grid.", "OK...", 104);
                break;
            case 104://Slog
                showTip("Connect your transformer to a power source (Remember, utilities can connect vertically, and rigging can hold multiple utility lines.)",sprites.researchIcons[1]);
                break;
            case 105://Slog
                showMsg("Excellent! Now we're generating shields, and just in the nick of time! A batch of meteors are headed this way!", "Eeek!", 106, 1f);
                break;
            case 106://Slog
                // The shield is set before the shower starts, so the shower begins with the shield
                // at this value.
                playerBuilder.shieldPower = 100;
                playerBuilder.self.startMeteorShower(20);
                showTip("Wait for the meteors to pass");
                break;
            case 107://Slog
                // The closing panel waits three real seconds, then leads to 108, which ends the
                // tutorial.
                showMsg("Congratulations! By some freak accident you survived the tutorial! This covers most of the basics, but there is plenty more to discover. You can always challenge yourself with classic mode, keep in mind this is still an ALPHA game. Try not to die!", "Thanks!", 108,3f);
                break;
            case 108://Slog
                // Entering 108 turns off the tutorial flag and shows nothing. From then on,
                // editStuff and the static triggerNode overloads do nothing, and tutorialCheck
                // destroys the object.
                doingTutorial = false;
                break;
            case 109://Slog
                // Nodes 109 and 110 have identical bodies. No panel names either as its next node,
                // so they are entered only by a direct trigger.
                showTip("Select the 'Assign Job' button");
                arrows[7].SetActive(true);
                break;
            case 110://Slog
                showTip("Select the 'Assign Job' button");
                arrows[7].SetActive(true);
                break;

            //--- Essentials Tutorial ---//
            case 200://Frees
                // Start of the basics tutorial. Its nodes run from 200 to 235, and the last tip
                // has no successor.
                showMsg("Well well, come to learn the basics of running a station? Well good thing you've come to me, there's no one better!", "Sure, whatever", 201);
                break;
            case 201://Frees
                showMsg("First lets show you how to navigate this mess we have here. Use the WASD or Arrow keys to move the camera around. Go ahead, give it a try.", "OK", 202);
                break;
            case 202://Frees
                showTip("Use WASD or the arrows keys to move the camera");
                break;
            case 203://Frees
                showMsg("See? Easy as Meeple pie!", "Yep", 204);
                break;
            case 204://Frees
                showMsg("You can also navigate through layers by using the Q and E keys, or < and >. Try it now, move up and down all the layers of the station.", "OK", 205);
                break;
            case 205://Frees
                showTip("Use Q and E or < and > to look at all of the layers of the station.");
                break;
            case 206://Frees
                showMsg("Now that you know how to see whats going on lets take a closer look at the inner workings of the station.", "Like What?", 207);
                break;
            case 207://Frees
                showMsg("Oxygen for starters. If you hover your mouse over a tile it will highlight the entire room and show you the percentage of oxygen. Try it now, look at all the rooms in the station.", "Fine", 208);
                break;
            case 208://Frees
                showTip("Hover your mouse over the rooms in the station to view the oxygen levels.");
                break;
            case 209://Frees
                // The integer 3 becomes a three-second real-time delay before this panel appears.
                showMsg("Ok now that you've 'finally' grasped the basics lets begin constructing some furniture.", "How?", 210, 3);
                break;
            case 210://Frees
                showMsg("Only Meeple who are assigned as Engineers can construct objects. We'll need to do that first.", "OK", 211);
                break;
            case 211://Frees
                showTip("Open the Meeple Menu (M)");
                arrows[8].SetActive(true);
                break;
            case 212://Frees
                showTip("Select a Meeple from the crew list");
                break;
            case 213://Frees
                showTip("Select Assign Role");
                arrows[7].SetActive(true);
                break;
            case 214://Frees
                showTip("Select the Engineer role");
                break;
            case 215://Frees
                showMsg("Now that we have an Engineer we can begin constructions. You can always assign more Engineers if you need them. But first let's make a Suitrack so our Meeple can travel outside.", "OK", 216);
                // The menus are closed in the same step that shows the panel, so the Meeple menus
                // from the previous steps are gone when the player reads it.
                builderUI.self.closeAllMenus();
                break;
            case 216://Frees
                showTip("Open the Build Menu (B)");
                arrows[16].SetActive(true);
                break;
            case 217://Frees
                showTip("Select the Suitrack");
                builderUI.self.toggleCategory(1);
                // Switches to category 1, the same category node 18 uses for the suit rack, before
                // showing the arrow at index 6.
                arrows[6].SetActive(true);
                break;
            case 218://Frees
                showTip("Left Click to place it");
                builderUI.self.closeAllMenus();
                goTo = new cord(34, 31, 15);
                playerBuilder.self.goToCord(goTo);
                builderUI.self.cellFlash(goTo, Color.red, 20);
                // Rotation is preset here too, and the menus are closed before the camera moves to
                // the target cell.
                playerBuilder.self.rotation = 1;
                break;
            case 219://Frees
                showTip("Wait for your Engineer to build the suitrack. Use SPACE to unpause or use - and = to slow down and speedup the game.");
                arrows[5].SetActive(true);
                break;
            case 220://Frees
                showMsg("Now that we have a suitrack our Meeple will be able to go outside to work.", "That's handy", 221);
                break;
            case 221://Frees
                // This panel leads to 223, and there is no label 222, so 222 would fall to default
                // if triggered.
                showMsg("Yes it is. Now let's construct some solar panels just in case we need more power later.", "Sounds good", 223);
                break;
            case 223://Frees
                showTip("Open the Build Menu (B)");
                arrows[16].SetActive(true);
                break;
            case 224://Frees
                showTip("Select the POWER category");
                arrows[17].SetActive(true);
                break;
            case 225://Frees
                showTip("Select the Solar Panels");
                break;
            case 226://Frees
                showTip("Place one beside your other solar panels");
                break;
            case 227://Frees
                showTip("Wait for it to get built");
                break;
            case 228://Frees
                showMsg("You're starting to get the hang of things. Why don't you try and do this next one without my help. We need a few more chairs in the dining hall.", "Sure sounds easy!", 229);
                break;
            case 229://Frees
                showMsg("Place two chairs by the table in the dining hall and make sure they're facing the right way.", "Pfft! Easy!", 230);
                break;
            case 230://Frees
                showTip("Build two more dining chairs. Use (R) to rotate them to face the table.");
                // The camera moves to the first chair spot, and three cells are flashed together
                // so both chair positions and their surroundings are marked.
                goTo = new cord(34, 36, 15);
                playerBuilder.self.goToCord(goTo);
                builderUI.self.cellFlash(goTo, Color.red, 20);
                builderUI.self.cellFlash(new cord(36, 36, 15), Color.red, 20);
                builderUI.self.cellFlash(new cord(35, 35, 15), Color.red, 20);
                break;
            case 231://Frees
                showMsg("By golly! You actually did it! I guess you're not completely useless after all.", "Yeah I don't need you!", 232);
                break;
            case 232://Frees
                showMsg("Don't get carried away now, there's still plenty more to learn.", "Like what?!", 233);
                break;
            case 233://Frees
                showMsg("Like what you should do to survive a meteor shower.", "Uhm...", 234);
                break;
            case 234://Frees
                showMsg("Bahaha! That's the end of this tutorial! This is just the basics dummy. If you don't want to die then you should keep doing more.", "Oh C'mon...", 235);
                // The meteor shower starts in the same call that shows this panel, not when the
                // player dismisses it.
                playerBuilder.self.startMeteorShower(100);
                break;
            case 235://Frees
                // The last node of this tutorial: a tip with no trigger in the switch that leads
                // further.
                showTip("That's the end of the Basics Tutorial. You can use ESC to go back to the title screen and start another tutorial.");
                break;

            //--- Utilities Tutorial ---//
            case 300://Frees
                // Start of the utilities tutorial, nodes 300 to 331.
                showMsg("So you've come to learn about Utilities, hey? Well I think I can teach you a few things.", "Yes please.", 301);
                break;
            case 301://Frees
                showMsg("Utilities are all of the unseen cables and pipes that connect furniture and modules together. Such as water, power or ventilation.", "Go on.", 302);
                break;
            case 302://Frees
                showMsg("I'm going to show you how utilities work and how to properly supply your station with all of its needs. But first let's take a look at the Utility View.", "OK", 303);
                break;
            case 303://Frees
                showTip("Open the Utility Menu (U)");
                arrows[3].SetActive(true);
                break;
            case 304://Frees
                showMsg("Now with your utility view open you can see all of the previously hidden lines connecting your station. Each colour represents a different type of utility.", "OK", 305);
                break;
            case 305://Frees
                showMsg("It looks a bit messy at the moment. We can choose to view only one channel by selecting one of the buttons up the top. Click on the ventilation line.", "OK", 306);
                break;
            case 306://Frees
                showTip("Select the Oxygen Utility");
                arrows[10].SetActive(true);
                break;
            case 307://Frees
                showMsg("Now you will only see the ventilation lines that supply oxygen. This is one of the most important channels.", "How does it work?", 308);
                break;
            case 308://Frees
                showMsg("Your life support systems will consume ice and create oxygen. The oxygen is stored in tanks. But you also need to create vents to output the oxygen into rooms.", "Oh I see", 309);
                break;
            case 309://Frees
                showMsg("A utility line is simply a circuit. It's like a container and only the objects connected to it have access to itbs contents. In this case it's a container for oxygen and your vents need to be connected in order to do their job.", "That makes sense", 310);
                break;
            case 310://Frees
                showMsg("One of the rooms have been disconnected. You'll need to reconnect it before the oxygen supply runs out. Lets do that now.", "OK", 311);
                break;
            case 311://Frees
                showTip("Left Click to place a construction job");
                // Moves to and flashes the cell where the missing ventilation piece belongs, right
                // after the tip appears.
                goTo = new cord(31, 34, 15);
                playerBuilder.self.goToCord(goTo);
                builderUI.self.cellFlash(goTo, Color.red, 20);
                break;
            case 312://Frees
                showTip("Wait for an Engineer to complete the job");
                break;
            case 313://Frees
                showMsg("Problem solved! Oxygen will now replenish in the newly connected room.", "Phew!", 314);
                break;
            case 314://Frees
                showMsg("But that's not all, we have lots of other channels. One in particular is the waste line.", "Yuck!", 315);
                break;
            case 315://Frees
                showMsg("Yes yes, it's disgusting but it's fairly important. Take the bathrooms for example, if those aren't connected to the waste ejectors we could have a very stinky accident! ...Oh wait, speaking of which, they're not connected. Better fix that quick!", "Uh oh!", 316);
                break;
            case 316://Frees
                showTip("Select the Waste Utility");
                // All menus are closed first and the utilities view is then toggled, so the toggle
                // starts from a known state regardless of what was open.
                builderUI.self.closeAllMenus();
                builderUI.self.toggleUtilities();
                arrows[12].SetActive(true);
                break;
            case 317://Frees
                showTip("Left Click to place a new line");
                goTo = new cord(35, 35, 15);
                playerBuilder.self.goToCord(goTo);
                builderUI.self.cellFlash(goTo, Color.red, 20);
                break;
            case 318://Frees
                showTip("Wait for an Engineer to complete the job");
                break;
            case 319://Frees
                showMsg("Thank my bold nugget that didn't end in disaster. Nothing worse than an outbreak of uh... nevermind. Now lets take a look at power, one of the core utilities.", "Sounds good!", 320);
                break;
            case 320://Frees
                showMsg("Power is essential for most modules. You can identify it as the blue channel. We will need Solar panels to create power and Power Cells to store it. Speaking of which, we could use another one.", "What should I do?", 321);
                break;
            case 321://Frees
                showMsg("Build another Power Cell. If you build it adjacent or on top of an existing power line it will connect automatically.", "OK", 322);
                break;
            case 322://Frees
                // An image tip: the icon comes from the sprites furniture table, so the tip box
                // with its picture is shown and the tab sound plays.
                showTip("Build a Power Cell",sprites.furnIcons[20]);
                break;
            case 323://Frees
                showMsg("That should do for now. We have a more urgent problem to attend to.", "Oh no!", 324);
                break;
            case 324://Frees
                showMsg("Some fool forgot to connect the other half of our solar panels to the main power line. We need to fix that so we don't run out of power.", "OK", 325);
                break;
            case 325://Frees
                showMsg("You'll need to connect a power line outside, though. Fortunately rigging can also hold utility lines, you'll need to connect power through one of them to attach the solar panels.", "I'm on it!", 326);
                break;
            case 326://Frees
                showTip("Connect the Solar Panels");
                // Two cells are flashed, and the camera goes only to the first.
                goTo = new cord(39, 34, 16);
                playerBuilder.self.goToCord(goTo);
                builderUI.self.cellFlash(goTo, Color.red, 20);
                builderUI.self.cellFlash(new cord(38, 35, 16), Color.red, 20);
                break;
            // Node 326 is a tip and there is no label 327, so the tutorial reaches 328 only
            // through a trigger that names 326 and 328.
            case 328://Frees
                showMsg("Excellent! That will help us get power to our refineries and smelters.", "Yay!", 329);
                break;
            case 329://Frees
                showMsg("Unfortunately this is the end of the Utility Tutorial. You can learn more about production in the next tutorial.", "Does this mean...", 330);
                break;
            case 330://Frees
                showMsg("Yep! Bahahaha! Enjoy the meteor shower!.", "Oh F...", 331);
                playerBuilder.self.startMeteorShower(100);
                break;
            case 331://Frees
                showTip("Use ESC to exit to the title screen and select another tutorial");
                break;

            //--- Production Tutorial ---//           
            case 400://Frees
                // Start of the production tutorial, nodes 400 to 436 plus the 450 to 452 detour.
                showMsg("So you've come to learn about production? Well I can teach you but I can't guarantee you'll remember it, you don't look much brighter than a spanner.", "Thanks...", 401);
                break;
            case 401://Frees
                showMsg("Well I suppose we should get started. The first thing you need to know is how to view your resources, let's do that now.", "OK", 402);
                break;
            case 402://Frees
                showTip("Open the Inventory Menu (I)");
                arrows[9].SetActive(true);
                break;
            case 403://Frees
                // This panel appears one real second after the inventory-opening step ends.
                showMsg("Here you can view all of your current resources and also make production orders. Keep in mind we only have a limited amount of storage for our resources, if we run out we need to build more containers.", "OK", 404, 1);
                break;
            case 404://Frees
                showMsg("Let's build another large container just to be safe.", "Sure", 405);
                break;
            case 405://Frees
                showTip("Build a Large Container",sprites.furnIcons[12]);
                builderUI.self.closeAllMenus();
                break;
            case 406://Frees
                showMsg("That should do for now. Now let's focus on producing some new materials. Firstly we have some modules that operate passively, such as the Rock Crusher.", "How?", 407);
                break;
            case 407://Frees
                showMsg("A Rock Crusher will passively crush raw minerals in your storage and output various ores and minerals, such as iron ore and silicon.", "Cool!", 408);
                break;
            case 408://Frees
                showMsg("We will need some raw minerals to get started. To do that we'll need a miner.", "OK", 409);
                break;
            case 409://Frees
                showTip("Open the Meeple Menu (M)");
                arrows[8].SetActive(true);
                break;
            case 410://Frees
                showTip("Assign a Miner (Choose a Meeple with a high Mining skill level)");
                break;
            case 411://Frees
                showMsg("Now let's send our miner out there to gather some minerals. Move the camera around and find an asteroid, then all you need to do is Left Click it.", "OK", 412, 1);
                break;
            case 412://Frees
                showTip("Hover on an asteroid and Left Click it to designate it for mining");
                break;
            case 413://Frees
                showMsg("Now our miner will go out there and start collecting minerals. Let's move on to more complicated production.", "Yes please!", 414,1);
                break;
            case 414://Frees
                showMsg("To produce refined materials we need a smelter. To produce even greater refined products we will need a refinery. Both of these are operated by refiners.", "Refiners?", 415);
                break;
            case 415://Frees
                showMsg("Yes, Refiners will use smelters and refineries to produce requested materials.", "How do we order them?", 416);
                break;
            case 416://Frees
                showMsg("We'll need to open our Inventory Menu again, go ahead and do that now.", "OK", 417);
                break;
            case 417://Frees
                showTip("Open the Inventory Menu (I)");
                arrows[9].SetActive(true);
                break;
            case 418://Frees
                showMsg("To manufacture something you will need to select a resource from the list and then select 'AMOUNT', 'MINIMUM' or 'INFINITE'.", "What?", 419, 1);
                break;
            case 419://Frees
                showMsg("AMOUNT will make sure that only the quantity you request for is made. MINIMUM will always keep producing until it reaches the quantity you specify. INFINITE will just continue producing indefinitely.", "I see", 420);
                break;
            case 420://Frees
                showMsg("Let's see if you can get your refiners to make something useful, such as Electronics or Steel.", "OK", 421);
                break;
            case 421://Frees
                showTip("Use the AMOUNT or MINIMUM option to order 10 of some resource. Then wait for your refiners to complete it.");
                break;
            case 422://Frees
                // Leads to 450 rather than 423. Nodes 450 to 452 handle enabling trade before the
                // flow returns to 423 through an external trigger.
                showMsg("You're starting to get the hang of things. Now let's move on to trade.", "OK", 450);
                break;
            case 450://Frees
                showMsg("If we want to trade we will need to designate one of our docking clamps for trade. This will allow ships to stop at our station and trade.", "How do I do that?", 451);
                break;
            case 451://Frees
                showMsg("Select one of the docking clamps and then select 'ENABLE TRADE'. A trade ship should arrive shortly.", "OK", 452);
                break;
            case 452://Frees
                showTip("Select one of the docking clamps and then select 'ENABLE TRADE'");
                goTo = new cord(33, 36, 14);
                // The camera goes to a different cell from the flashed ones. itemFlash is used,
                // not cellFlash, on two clamp positions.
                playerBuilder.self.goToCord(new cord(31, 31, 14));
                builderUI.self.itemFlash(goTo, Color.red, 20);
                builderUI.self.itemFlash(new cord(26, 33, 14), Color.red, 20);
                break;
            case 423://Frees
                showMsg("There is a trade ship in bound at the moment, when it arrives you should select it and trade some of your goods.", "OK", 424);
                // The trader is requested when this panel opens, so it is already on its way while
                // the player reads the message.
                trader.self.spawnTrader(1, 0);
                break;
            case 424://Frees
                showTip("Wait for a Trade ship to dock and then select it.");
                break;
            case 425://Frees
                showTip("Trade some goods and close the Trade Menu.");
                break;
            case 426://Frees
                showMsg("Well done! Traders will only bring resources from their faction, over time they'll increase what they bring. They'll pay more for resources they lack and less as they acquire more.", "OK", 427);
                break;
            case 427://Frees
                showMsg("There are other ways of manufacturing goods as well, if you're unsure you can select it in your inventory and read the description, it will tell you where it's made.", "Oh", 428);
                break;
            case 428://Frees
                showMsg("Take a look at Simple meals for example. A Chef will create Simple meals at a Kitchen if you request it. Open your Inventory Menu and set an infinite order for Simple meals.", "OK", 429);
                break;
            case 429://Frees
                showTip("Open the Inventory Menu (I).");
                arrows[9].SetActive(true);
                break;
            case 430://Frees
                showTip("Select Simple meals.");
                break;
            case 431://Frees
                showTip("Select the INFINITE order.");
                arrows[11].SetActive(true);
                break;
            case 432://Frees
                showMsg("Excellent, that's just about all there is to know about production. I'm sure you'll be able to learn everything else from here on.", "Yay!", 433);
                break;
            case 433://Frees
                // This panel leads to 435. There is no label 434.
                showMsg("Thats the end of this tutorial, that means there is only one thing left to do.", "...meteors?", 435);
                break;
            case 435://Frees
                showMsg("Correct! So long sucker!", "Not again...", 436);
                // As with the other tutorials, the shower starts together with the final panel.
                playerBuilder.self.startMeteorShower(100);
                break;
            case 436://Frees
                showTip("Use ESC to exit to the title screen and select another tutorial");
                break;

            //--- Management Tutorial ---//
            case 500://Frees
                // Start of the management tutorial, nodes 500 to 580, played in the order set by
                // each next argument.
                showMsg("Finally, it's about time you learned how to better take care of your station. You should know the basics by now.", "Yep", 501);
                break;
            case 501://Frees
                showMsg("There's more to a station than just building a few cables and refining materials, you're going to need to look out for your crews' needs.", "OK", 502);
                break;
            case 502://Frees
                showMsg("Let's take a look at the Meeple Menu, there you can see all of the individual needs of your crew.", "OK", 503);
                break;
            case 503://Frees
                showTip("Open the Meeple Menu (M).");
                break;
            case 504://Frees
                showMsg("On the top right you will see all of your Meeple needs, from Stress and Mood down to their Hygiene and Stamina. All of these are very important.", "Uh Stress?", 505, 1);
                break;
            case 505://Frees
                showMsg("Stress is the most important of all. If one of your crew is in a bad mood they will slowly accumulate stress. If they're in a good mood it will slowly dissipate.", "Mood?", 506);
                break;
            case 506://Frees
                showMsg("Yes, Mood is their immediate status, it can change quite quickly from their environment. Such as a good conversation or a nasty fight. Keep in mind that crew with high Willpower won't get stressed as easily.", "What about Oxygen?", 507);
                break;
            case 507://Frees
                showMsg("The Oxygen bar shows you how well their blood oxygen levels are. If it drops down and stays there too long they'll asphyxiate. They'll also get cranky if they remain in a low oxygen environment.", "What about Hunger?", 508);
                break;
            case 508://Frees
                showMsg("Hunger will slowly go down over time, Meeple will automatically look for food sources. If they remain hungry for too long they will starve.", "What about Hygiene?", 509);
                break;
            case 509://Frees
                showMsg("Hygiene will slowly deplete over time. If bathrooms are readily available they'll be able to stay clean, however you'll have a very filthy station if you dont. I'm sure you can figure that out.", "What about Stamina?", 510);
                break;
            case 510://Frees
                showMsg("When Stamina gets low Meeple will look for a bed to rest. If it reaches zero they will simply collapse from exhaustion. Exhausted Meeple are cranky Meeple.", "What else?", 511);
                break;
            case 511://Frees
                // Leads to 520. Node 512 is reached only later, from 580, after the food dispenser
                // steps.
                showMsg("Now that you know about their needs you can properly accomodate them. Let's start with food before everyone dies.", "OK", 520);
                break;
            case 512://Frees
                showMsg("Life Support is fairly complex to setup. We need power and water to operate it. To get water we need ice and an Ice Processor.", "I see", 513);
                break;
            case 513://Frees
                // The icon comes from the furniture sprite table. The menus close and the camera
                // then jumps to the target cell.
                showTip("Build an Ice Processor",sprites.furnIcons[68]);
                builderUI.self.closeAllMenus();
                goTo = new cord(36, 33, 14);
                playerBuilder.self.goToCord(goTo);
                builderUI.self.cellFlash(goTo, Color.red, 20);
                break;
            case 514://Frees
                showMsg("Excellent, now with an Ice Processor all we need is the ice. Find an asteroid with ice and designate it for mining.", "OK", 515);
                break;
            case 515://Frees
                showTip("Mine 10 Ice from a nearby asteroid");
                break;
            case 516://Frees
                showMsg("Now that we have water our Life Support will produce Oxygen. But that's not quite enough, we'll need to build some more vents to make sure our station is oxygenated.", "OK", 517, 1);
                break;
            case 517://Frees
                showMsg("Bulkheads are airtight and wont allow air to flow past unlike regular doors. Make sure all sections of the Station are being supplied oxygen.", "OK", 518);
                break;
            case 518://Frees
                showTip("Build 3 vents", sprites.furnIcons[99]);
                break;
            case 519://Frees
                // Leads to 522, continuing with sleeping arrangements after the life support nodes
                // 512 to 519.
                showMsg("That should keep oxygen under wraps for the time being. Now we can move on to their sleeping arrangements.", "OK", 522,1);
                break;
            case 520://Frees
                showMsg("Meeple will look for a Food Dispenser when they get hungry, it's always good to place one near the dining area so they can sit down.", "OK", 521);
                break;
            case 521://Frees
                showTip("Build a Food Dispenser (Make sure it's connected to power)", sprites.furnIcons[51]);
                builderUI.self.closeAllMenus();
                goTo = new cord(28, 34, 15);
                playerBuilder.self.goToCord(goTo);
                builderUI.self.cellFlash(goTo, Color.red, 20);
                break;
            case 580://Frees
                // Leads back to 512. This label sits out of numeric order because it is the step
                // after node 521.
                showMsg("Great! Without a Food Dispenser they wont be able to access any of the food in your stock. Now let's move on to the Life Support.", "OK", 512);
                break;
            case 522://Frees
                showMsg("Meeple like to have their own quarters but if they don't have any they'll find an unassigned bed to sleep in.", "OK", 523);
                break;
            case 523://Frees
                showMsg("Once you build a bed you can assign the encompassing room to a meeple by selecting the bed.", "OK", 524);
                break;
            case 524://Frees
                showMsg("You can view a room and it's quality by holding SHIFT and hovering your mouse over it. Go ahead, try it now.", "OK", 525);
                break;
            case 525://Frees
                showTip("Hold SHIFT and hover over a tile to view a room");
                break;
            case 526://Frees
                // The three-second real-time delay gives the player time to look at rooms before
                // this panel appears.
                showMsg("Now let's assign all of your Meeple their own room. Select a bed and click 'ASSIGN'. Then choose the Meeple to assign it to.", "OK", 527, 3);
                break;
            case 527://Frees
                showTip("Select unassigned beds and assign your Meeple to them (Homeless Meeple have a house icon next to their name)");
                break;
            case 528://Frees
                showMsg("That should keep them a bit happier for the time being. Now let's talk about toilets!","Toilets?",529,1);
                break;
            case 529://Frees
                showMsg("Yes! Bathrooms are an essential part of the station, without them it would quickly turn into a stinky hell.","Oh",530);
                break;
            case 530://Frees
                showMsg("If Meeple don't have bathrooms to use they'll just start stinking up the whole place and make more work for your Janitors. Speaking of Janitors, you should assign one now.","OK",531);
                break;
            case 531://Frees
                showTip("Assign a Janitor");
                break;
            case 532://Frees
                showMsg("Now you must be wondering, where does all that waste go when someone uses the bathroom? Well this is a space station so you better be sure it goes somewhere!","Gross...",533); 
                break;
            case 533://Frees
                showMsg("We collect it all in pipes. Hopefully you already understand how utilities work, so let's move on to the part where I show you how to empty your waste line.", "Ew...", 534);
                break;
            case 534://Frees
                showMsg("We need Ejectors. We currently have one but that will soon get overworked so we should build an additional one before the you know what begins to overflow.", "On it!", 535);
                break;
            case 535:
                showTip("Build an Ejector");
                builderUI.self.closeAllMenus();
                goTo = new cord(40, 27, 15);
                playerBuilder.self.goToCord(goTo);
                // Uses pointAtCell instead of cellFlash for this step.
                builderUI.self.pointAtCell(goTo, 30);
                break;
            case 536://Frees
                showMsg("Excellent, you're starting to get the hang of this.", "Thank you!", 537);
                break;
            case 537://Frees
                showMsg("It's time I taught you how to increase your work force. As time goes on you'll be wanting to recruit more Meeple.", "How do I do that?", 538);
                break;
            case 538://Frees
                showMsg("As your station grows more appealing you'll attract workers from other factions. They'll often arrive on trade ships.", "I see", 539);
                break;
            case 539://Frees
                showMsg("Your station is coming together quite nicely. You'll probably have a migrant petition to stay soon. Let's wait for a ship to arrive.", "OK", 540);
                break;
            case 540://Frees
                showTip("Wait for a migrant to arrive and petition to stay.");
                trader.self.spawnTrader(-1, 0);
                break;
            case 541://Frees
                showMsg("Now you see as your reputation grows you'll attract more workers. The more you expand your station and the more credits you earn the more likely you are to attract migrants.", "Great!", 542); 
                break;
            case 542://Frees
                // Leads to 547. No labels exist from 543 to 546.
                showMsg("But enough about that, there is one last thing I need to teach you.", "OK", 547);
                break;
            case 547://Frees
                showMsg("Before we finish this tutorial you're going to need to know how to research.", "Sounds important", 548);
                break;
            case 548://Frees
                showMsg("Research is crucial! But you can't do it without a research desk. Build a Research Desk now before we move on.", "OK", 549);
                break;
            case 549://Frees
                showTip("Build a Research Desk",sprites.furnIcons[97]);
                break;
            case 550://Frees
                showMsg("Almost there, now you just need to assign someone to research.", "OK", 551, 1);
                break;
            case 551://Frees
                showTip("Assign a Scientist");
                break;
            case 552://Frees
                showMsg("Now you're all set to begin research. Open up your Research Menu and let's take a look.", "OK", 553);
                break;
            case 553://Frees
                showTip("Open the Research Menu (F)");
                break;
            case 554://Frees
                // Leads to 556. There is no label 555.
                showMsg("Here you can see all of the currently available technologies. Each technology has a footnote telling you if it unlocks more technologies. Go ahead and choose one.", "OK", 556, 1.5f);
                break;
            case 556://Frees
                showTip("Select a Technology to begin researching");
                break;
            case 557://Frees
                showMsg("Now that you've selected something to research your scientists will automatically work at their stations until it's unlocked.", "Cool!", 558, 1);
                break;
            case 558://Frees
                showMsg("Too bad you don't have time to research Shield Generators...", "Wait what?", 559);
                break;
            case 559:
                showMsg("That's the end of the Essentials Tutorial. You should now know enough to get a basic scrap heap together, but if you'd like to learn more you should do the rest of the tutorials.","So what now?",560);
                break;
            case 560:
                showMsg("Hahaha! Now you die!",":(",561);
                // The shower starts the moment this panel is shown. The final tip follows when the
                // panel is dismissed.
                playerBuilder.self.startMeteorShower(100);
            break;
            case 561:
                showTip("Use ESC to exit to the title screen and select another tutorial");
            break;

            //--- Defense Tutorial ---//
            case 600:
                // Start of the defense tutorial, nodes 600 to 657.
                showMsg("Think you're ready for the more dangerous tutorial? Well, you're gutsy I'll give ya that.", "Thanks!", 601);
                // Runs as the first panel opens, so its faction change is in place for the later
                // raid steps.
                FactionHandler.AddNewStationToFaction(3, 5);
                break;
            case 601:
                showMsg("I said gutsy I didn't say smart. Anyway, lets get moving before everyone dies.","Ok...",602);
                break;
            case 602:
                showMsg("There's a Pirate raid on it's way, we need to gear up some guards quickly.","Oh no!",603);
                break;
            case 603:
                showMsg("We'll need to assign at least two guards to fight them off.","On it!",604);
                break;
            case 604:
                showTip("Assign Two Guards");
                break;
            case 605:
            // The panel waits two real seconds, but the spawn on the next line runs immediately,
            // so the raid is already under way when the message appears.
            showMsg("Now let's see what these pirates are made of!","OK",606,2);
            trader.self.spawnTrader(3, 2);
                break;
            case 606:
                showTip("Defeat the pirates (Use the Rally order to clear civilians and move guards)");
                arrows[18].SetActive(true);
                builderUI.self.closeAllMenus();
                // Forces game speed 1 at the start of the fight, after closing the menus.
                builderUI.self.setSpeed(1);
                break;
            case 607:
                showMsg("That wasn't very pleasant. Things are only going to be getting worse if we don't prepare ourselves we'll be overrun eventually.", "OK", 608, 1);
                break;
            case 608:
                showMsg("Let's better equip our Meeple before our next fight. They could use some better armour for starters. Get your science team to research Body Armour ASAP.", "OK", 609);
                break;
            case 609:
                showTip("Research Body Armour",sprites.researchIcons[4]);
                // If the research is already done, the step is skipped at once. The static
                // triggerNode sees node already set to 609 at the top of this method, so it runs
                // node 610 in a nested call. That call hides the arrows, and the panel then hides
                // this tip.
                if (builderUI.isResearchComplete(4)) {
                    // This resolves to the static two-argument overload, so it also needs
                    // doingTutorial to be true. Otherwise the tip stays and the node waits for a
                    // later trigger.
                    triggerNode(609, 610);
                }
                break;
            case 610:
                showMsg("Now that your Meeple can take a few more blows let's gear up for an assault of our own. We're going to need to be quick before they come back.", "OK", 611);
                break;
            case 611:
                showMsg("If we want to raid enemy stations we'll need a ship of our own. We just need a few more resources and then we can build one.", "What do we need?", 612);
                break;
            case 612:
                showMsg("We're going to need at least 10 Advanced Electronics. Think you can manage that?", "I'll try", 613);
                break;
            case 613:
                showTip("Acquire an additional 10 Advanced Electronics",sprites.researchIcons[11]);
                break;
            case 614:
                showMsg("That took awhile. Now let me show you how to construct a shuttle. First you need to choose a docking clamp where you want to begin construction.", "OK", 615, 1);
                break;
            case 615:
                showTip("Left Click on a Docking Clamp");
                break;
            case 616:
                showTip("Select Construct Ship");
                break;
            case 617:
            // Leads to 619. There is no label 618.
            showMsg("This is the ship construction panel. Here you can choose a name, primary and accent color for your ship, don't worry you can change it later.","Cool!",619);
                break;
            case 619:
            showTip("when you're ready, construct your ship");
                break;
            case 620:
            showTip("Wait for your shuttle to be constructed");
                break;
            case 621:
                showMsg("Now that we have a shuttle we're going to need a pilot to navigate it. Assign one of your Meeple as a Pilot.","OK",622);
                break;
            case 622:
                showTip("Assign a Pilot");
                break;
            case 623:
                showMsg("Now let's tell our pilot to board our new ship. We can't send a pilot anywhere without one.","OK",624);
                break;
            case 624:
                showTip("Open the Fleet List (Or select your new ship)");
                builderUI.self.closeAllMenus();
                arrows[19].SetActive(true);
                break;
            case 625:
                showTip("Select your ship from the list");
                arrows[20].SetActive(true);
                break;
            case 626:
                showTip("Select the 'Add Crew' button");
            arrows[23].SetActive(true);
                break;
            case 627:
                showTip("Select your pilot");
                break;
            case 628:
                showTip("Wait for your pilot to board the ship");
                break;
            case 629:
                showMsg("Now with a pilot we can send our ship away to do various tasks, such as scouting, mining or raiding. But first we're going to need fuel hooked up to our ship.","I see",630);
                break;
            case 630:
                showMsg("Fortunately we already have a supply of fuel from our Fuel Processors. All you need to do is connect a line from the docking clamp to your fuel supply.","Got it!",631);
                break;
            case 631:
                // The color tag is Unity rich text. It survives only if the translation lookup
                // returns it unchanged.
                showTip("Connect your Ship's Docking Clamp to your fuel supply (The <color=magenta>Purple</color> utility line).");
                builderUI.self.closeAllMenus();
                builderUI.self.toggleUtilities();
                break;
            case 632:
                showMsg("Now all we need is to assign guards to our ships crew. Then we can finally get out there and show those pirates who's boss.","Yeah!",633);
                break;
            case 633:
                showTip("Assign at least 2 guards to your ship crew");
                break;
            case 634:
                showMsg("It looks like you're all set. Time to face our foe in battle.","Can't wait!",635,3);
                builderUI.self.closeAllMenus();
                break;
            case 635:
                showTip("Open the Fleet Menu (Or select your new ship)");
                arrows[19].SetActive(true);
                break;
            case 636:
                showTip("Select your ship from the list");
                arrows[20].SetActive(true);
                break;
            case 637:
                showTip("Select 'LAUNCH'");
                arrows[21].SetActive(true);
                break;
            case 638:
                showTip("Select a pirate station on the Map");
                break;
            case 639:
                showTip("Select 'Raid'");
                arrows[22].SetActive(true);
                break;
            case 640:
                showMsg("It will take some time for our ship to arrive, but once it does we will get notified of the battle's outcome.","OK",641);
                break;
            case 641:
                showMsg("If a raid is successful we will loot some of their more valuable cargo and possibly eliminate some of their opposing forces. Raid another station enough times and you will vanquish it entirely.","Awesome!",642);
                break;
            case 642:
                showMsg("The only downside to raiding another faction is how it will damage our relations. They'll stop wanting to trade with us and most of all start retaliating.","Oh...",643);
                break;
            case 643:
                showMsg("We should expect that they will retaliate. One of the best ways that we can prepare is to build a Shield Generator.","Sounds useful!",644);
                break;
            case 644: 
                showMsg("It's very useful! Not only will it protect us from enemy bombers but meteors as well. We should build one right away!","On it!",645);
                break;
            case 645:
                showTip("Finish researching Shield Generators",sprites.researchIcons[3]);
                // The same immediate skip as at 609: if the research is done, node 646 runs inside
                // this call and replaces the tip.
                if (builderUI.isResearchComplete(3)) {
                    triggerNode(645, 646);
                }
                break;
            case 646:
                showTip("Build a Shield Generator");
                break;
            case 647:
                // Leads to 649, passing over 648, whose branch is empty.
                showMsg("Excellent! Now all we need to do is power our Shield Generator with Advanced Power. We're going to need to build a Transformer in order to produce Advanced Power.","Transformer?",649);
                break;
            case 648:
                break;
            case 649:
                showMsg("A Transformer will consume power to create Advanced Power. Build one now so we can charge our Shield Generator.","OK",650);
                break;
            case 650:
                showTip("Build a Transformer",sprites.furnIcons[28]);
                break;
            case 651:
                showTip("Connect your Shield Generator to an Advanced Power supply");
                break;
            case 652:
                showMsg("Just in time! A Pirate Bomber is inbound. Brace yourself!","Uh oh",653,1);
                // The shield is filled to its maximum before the bombers spawn, so the first
                // strike meets a full shield.
                playerBuilder.shieldPower = playerBuilder.shieldPowerMax;
                bomberHandler.self.spawnBombers(1);
                break;
            case 653:
                showTip("Survive the bomber assault");
                break;
            case 654:
                // A three-second real-time pause after the bomber step before the closing panels.
                showMsg("We did it! Those pirates don't stand a chance!","Yay!",655,3);
                break;
            case 655:
                showMsg("And that concludes our final tutorial. Now that you've practiced the basics you should be able to start your own station from scratch.","Thanks!",656);
                break;
            case 656:
                showMsg("Good luck and try not to die!","Will do!",657);
                break;
            case 657:
                // Ends the defense tutorial the same way node 108 ends the first one: the flag is
                // cleared and nothing else is shown.
                doingTutorial = false;
                break;

            // Any number without a label, such as 222 or 327, still sets node and hides every
            // arrow, but shows nothing.
            default:
                break;
        }
    }

    /// <summary>
    /// The delayed variant. It does nothing now and schedules the three-argument overload for
    /// later. Node has already changed, but nextNode and the panel update only when the wait ends.
    /// </summary>
    public void showMsg(string msg, string btnmsg, int next, float wait) {
        // While one delayed panel is pending, a second one is dropped and not queued.
        if (delaying == true) {
            return;
        }
        StartCoroutine(delayTrigger(msg, btnmsg, next, wait));
    }

    /// <summary>
    /// Fades the tip text from red to white. Each of 20 steps adds 0.05 to green and blue, so the
    /// first frame shows (1, 0.05, 0.05) and the last reaches about (1, 1, 1). The steps are 0.02 s
    /// apart, about 0.4 real seconds in all.
    /// </summary>
    IEnumerator flashText() {
        Color col = new Color(1, 0, 0, 1);
        for (int i = 0; i < 20; i++) {
            col.g += 0.05f;
            col.b += 0.05f;
            tipMenutext.color = col;
            // Realtime waits keep the fade running even when time scale is 0 during a pause.
            yield return new WaitForSecondsRealtime(0.02f);
        }
    }

    /// <summary>
    /// Carries a delayed panel. It raises delaying, waits the given real seconds, then shows the
    /// panel through the three-argument showMsg.
    /// </summary>
    IEnumerator delayTrigger(string msg, string btnmsg, int next, float wait) {
        delaying = true;
        // Realtime, so a paused game still counts down. With a wait of 0 the panel still appears
        // no earlier than the next frame.
        yield return new WaitForSecondsRealtime(wait);
        // Must be cleared before the call below. That showMsg returns at once while delaying is
        // true, so the delayed panel would never appear.
        delaying = false;
        showMsg(msg, btnmsg, next);
    }
}
