/*
 * Runs branching story events in a modal panel. Nodes are read once from JSON text assets under
 * Resources/Events into a static dictionary keyed by event name and node ID. LoadEvent or
 * CustomEvent then fill the panel through SetNodeToDialogPanel, which binds one pooled button per
 * choice. A click goes to EventButtonFunction, which shows the choice's next node or, on -1, ends
 * the event, and then sends the choice's actions as console commands. ReplaceTags fills $ tags
 * from save data and args. InEvent stays set from the start of the fade-in to the end of the
 * fade-out, and new events are refused meanwhile.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using UnityEngine;
using System.Linq;

public class EventSystemHandler : MonoBehaviour {

    /// <summary>
    /// Holds every node of one event, keyed by the nodeID read from each node's JSON file.
    /// </summary>
    public class NodeGroup {
        public Dictionary<int, EventNode> nodes = new Dictionary<int, EventNode>();
    }

    
    /// <summary>
    /// Serializable so JsonUtility can fill it from a node's JSON, and the field names are the JSON
    /// keys. Choice i leads to nextNode[i] and runs actions[i], and a nextNode of -1 closes the
    /// event.
    /// </summary>
    [Serializable]
    public class EventNode {

        public int nodeID;
        /// <summary>
        /// Not read from JSON; it is set at load time from imageFilePath when a sprite by that name
        /// exists under Resources/Events/EventArt.
        /// </summary>
        public Sprite image; //add to Resources/Events/EventArt folder
        public string imageFilePath;
        public string title;
        public List<string> dialogues;
        public List<string> choices;
        /// <summary>
        /// Each entry is a comma-separated list of console commands, run when the matching choice
        /// is clicked.
        /// </summary>
        public List<string> actions;
        public List<int> nextNode;

        public EventNode(int node, string img, string name, List<string> dial, List<string> choice, List<string> action, List<int> next = null) {
            nodeID = node;
            imageFilePath = img;
            title = name;
            dialogues = dial;
            choices = choice;
            actions = action;
            nextNode = next;
        }

    }

    [SerializeField] private Image Blur;
    [SerializeField] private Image BG;
    public GameObject eventPanel;
    public RectTransform eventPanelRect;
    public Text titleText;
    public GameObject imageBox;
    public Image artImage;
    public Text dialogueText;
    /// <summary>
    /// Pool of small and large choice buttons, created on demand and reused while inactive; each
    /// click handler captures an index into this list.
    /// </summary>
    public List<EventSystemButton> btnList = new List<EventSystemButton>();
    public GameObject btn;
    /// <summary>
    /// Prefab used instead of btn for choice text longer than 50 characters.
    /// </summary>
    public GameObject largeBtn;
    /// <summary>
    /// Key into allEvents for the event being shown; IsValidNode rejects every node while this is
    /// null or names an event that did not load.
    /// </summary>
    public string currentEvent;
    /// <summary>
    /// Set in Awake; the static LoadEvent, CustomEvent and IsInEvent all work through this
    /// instance.
    /// </summary>
    public static EventSystemHandler self;
    /// <summary>
    /// Supplies the $pos tag in ReplaceTags.
    /// </summary>
    public static cord pos;
    /// <summary>
    /// Values for the $0, $1, … tags. Only the instance LoadEvent overloads set it, so the static
    /// overload leaves the previous values in place.
    /// </summary>
    public string[] args;
    public meeple targetMeeple;
    public playerShip targetShip;
    public bool InEvent;
  
    /// <summary>
    /// Static, so it outlives this component and is filled only by an Awake that finds it empty.
    /// </summary>
    private static Dictionary<string, NodeGroup> allEvents = new Dictionary<string, NodeGroup>();
    /// <summary>
    /// Contains the name of each event/json file so we can loop through and locate all individual nodes pertaining to each event.
    /// To add an event to be shipped with the game, just add its name to the list, create a folder in the Resources/Events folder with the same name
    /// then add the event nodes in JSON format (with all of the necessary fields).
    /// </summary>
    private static List<string> listOfEvents = new List<string>() {
        "TheEagleHasLanded0",
        "TheEagleHasLanded1",
        "TheEagleHasLanded2",
        "TheEagleHasLanded3",
        "AnUnexpectedFind0",
        "AnUnexpectedFind1",
        "AnUnexpectedFind2",
        "AnUnexpectedFind3",
        "ThisChangesEverything0",
        "ThisChangesEverything1",
        "ThisChangesEverything2",
        "ThisChangesEverything3",
        "ThisChangesEverything4",
        "AGiantLeap0",
        "ALeapInTheDark0",
        "ALeapInTheDark1",
        "TheEnigmaticTemple0",
        "TheEnigmaticTemple1",
        "TheEnigmaticTemple2",
        "TheSquientist0",
        "TheSquientist1",
        "TheSquientist2",
        "TheSquientist3",
        "TheRungoranThreat0",
        "TheRungoranThreat1",
        "TheRungoranThreat2",
        "TheRungoranThreat3",
        "TheRungoranThreat4",
        "TheRungoranThreat5",
        "TheRungoranThreat6",
        "TheRungoranThreat7",
        "TheRungoranThreat8",
        "PerforatedExpectations0",
        "PerforatedExpectations1",
        "PerforatedExpectations2",
        "HomeIsWhereTheHeartBreaks0",
        "HomeIsWhereTheHeartBreaks1",
        "HomeIsWhereTheHeartBreaks2",
        "AClashAmidstTheStars0",
        "AClashAmidstTheStars1",
        "AClashAmidstTheStars2",
        "AClashAmidstTheStars3",
        "AClashAmidstTheStars4",
        "Revelations0",
        "UnchartedTerritory0",
        "UnidentifiedFloatingObject0",
        "UnidentifiedFloatingObject1",
        "UnidentifiedFloatingObject2",
        "BreadcrumbsFromABygoneEra0",
        "BreadcrumbsFromABygoneEra1",
        "BreadcrumbsFromABygoneEra2",
        "FallingBehind0",
        "OfficerRequired",
        "NewOfficerRequired",
        "TheFinalFrontier0",
        "TentacleyGuests0",
        "TentacleyGuests1",
        "WeDemandTribute0",
        "WeDemandTribute1",
        "Pirates0",
        "SquidDelivery0",
        "SquidDelivery1",
        "SquidDelivery2",
        "SquidDelivery3",
        "StrayMeteors",
        "TheHazmeepHasLanded0",
        "TheGuardHasLanded0",
        "TheBotanistHasLanded0",
        "Stranded",
        "Mayday0",
        "Mayday1",
        "SentientBlob"
        };

    private void Awake() {
        
        self = this;

        // Loading is skipped once entries exist, since adding the same event names again with
        // Dictionary.Add would throw.
        if(allEvents.Count == 0) {

            LoadAllEventsIntoDictionary();            

        }

    }

    public static bool IsInEvent() {

        // Reads the flag that FadeInEvent sets and FadeOutEvent clears.
        return self.InEvent;

    }

    /// <summary>
    /// The panel and its buttons are hidden at once, but InEvent is cleared only when FadeOutEvent
    /// finishes, so a new event can open only after that.
    /// </summary>
    public void EndEvent() {
        
        currentEvent = null;        
        eventPanel.SetActive(false);
        HideButtons();

        StartCoroutine(DelayedOfficerCheck());

        RunFadeOut();
        
    }

    IEnumerator DelayedOfficerCheck() {

        // WaitForSecondsRealtime ignores Time.timeScale, so the wait still lasts 10 seconds if
        // time is scaled down.
        yield return new WaitForSecondsRealtime(10f);

        // Opens OfficerRequired only when an officer is needed and the meeple menu is closed; if
        // another event is showing by then, LoadEvent ignores the request.
        if (meeple.NeedOfficer() && builderUI.self.meepMenuList.activeSelf == false) {

            builderUI.self.setSpeed(0f);
            meeple.OfficerReq();
            LoadEvent("OfficerRequired", 0);

        }

    }

    public static void LoadAllEventsIntoDictionary() {

        // Each listed name is a folder, and every text asset inside it is one node of that event.
        for (int l = 0; l < listOfEvents.Count; l++) {

            TextAsset[] tas = Resources.LoadAll<TextAsset>("Events/" + listOfEvents[l]);

            NodeGroup nodeGroup = new NodeGroup();
            nodeGroup.nodes = new Dictionary<int, EventNode>();
            bool error = false;
            string errorMessage = string.Empty;

            for (int t = 0; t < tas.Length; t++) {

                EventNode n = JsonUtility.FromJson<EventNode>(tas[t].text); //tas[t].text      -       gets text data from the file

                // A count mismatch drops the whole event: the break stops reading its files and
                // the group is never added, so later LoadEvent calls for that name show nothing.
                if (n.nextNode.Count != n.choices.Count) {
                    error = true;
                    errorMessage = "Event = '" + listOfEvents[l] + "' Next Node and Choices do not have the same number of indexes (node " + n.nodeID + ")";
                    break;
                }

                // A mismatch in the number of actions is only logged, because SetNodeToDialogPanel
                // gives choices without an action an empty string.
                if (n.actions.Count != n.choices.Count) {

                    Debug.Log("Event = '" + listOfEvents[l] + "' Actions do not match the number of choices (node " + n.nodeID + ")");
                    
                }

                // If no sprite is found, image stays null, and the art box is hidden when the node
                // is shown.
                if (!string.IsNullOrEmpty(n.imageFilePath)) {
                    Sprite s = Resources.Load<Sprite>("Events/EventArt/" + n.imageFilePath);
                    if(s != null) {
                        n.image = s;
                    }                                        
                }

                // Dictionary.Add throws if two files in one folder share a nodeID.
                nodeGroup.nodes.Add(n.nodeID, n);

            }

            if (!error) {
                allEvents.Add(listOfEvents[l], nodeGroup);
            }
            else {
                Debug.LogError(errorMessage);
            }

        }

    }

    /// <summary>
    /// Shows a one-off message with a single button, not tied to any loaded event. The button's
    /// nextNode is -1, so a click ends the event, and its action is empty, so no commands run. An
    /// empty img hides the art box.
    /// </summary>
    public static void CustomEvent(string title, string msg, string btn, string img = "") {

        if (IsInEvent()) {
            return;
        }

        builderUI.self.setSpeed(0f);

        self.titleText.text = title;

        if (string.IsNullOrEmpty(img)) {
            self.imageBox.SetActive(false);
        }
        else {
            self.imageBox.SetActive(true);
            Sprite s = Resources.Load<Sprite>("Events/EventArt/" + img);
            self.artImage.sprite = s;
        }

        self.dialogueText.text = msg;

        self.HideButtons();
        string choice = btn;

        int id = 0;
        // Same 50-character rule as SetNodeToDialogPanel for choosing the wide button.
        if (choice.Length > 50) {
            id = self.GetLargeEventButton();
        }
        else {
            id = self.GetEventButton();
        }

        self.btnList[id].btn.interactable = true;

        self.btnList[id].title.text = choice;
        self.btnList[id].nextNode = -1;
        self.btnList[id].action = string.Empty;
        self.btnList[id].btn.onClick.RemoveAllListeners();

        // The handler reads nextNode and action from the button at click time, not from values
        // captured here.
        self.btnList[id].btn.onClick.AddListener(() => {

            self.EventButtonFunction(self.btnList[id].nextNode, self.btnList[id].action);

        });

        self.btnList[id].gameObject.SetActive(true);

        self.RunFadeIn();
        
    }

    public void RunFadeIn() {

        StartCoroutine(FadeInEvent());

    }

    public void RunFadeOut() {

        StartCoroutine(FadeOutEvent());

    }

    /// <summary>
    /// Load event into the event panel with desired node. 
    /// </summary>    
    /// <param name="node"> By default, this is refers to the the root node, which will show the event introduction in the event panel.</param>
    public static void LoadEvent(string eventName, int node = 0) {

        if (IsInEvent()) {
            return;
        }

        // currentEvent must be set before the check because IsValidNode looks the node up through
        // it; this overload keeps whatever args an earlier call left.
        self.currentEvent = eventName;

        if (!self.IsValidNode(node)) { return; }

        self.SetNodeToDialogPanel(node);

        self.RunFadeIn();
        

    }

    public void LoadEvent(string eventName, string[] args, int node = 0) {

        if (IsInEvent()) {
            return;
        }

        currentEvent = eventName;

        // Unlike the static overload, this one stores args after the check, so $0, $1, … in the
        // node's text are filled by ReplaceTags.
        if (!IsValidNode(node)) { return; }

        this.args = args;
        SetNodeToDialogPanel(node);     

        RunFadeIn();
    }

    public void LoadEvent(string eventName, string args, int node = 0) {

        if (IsInEvent()) {
            return;
        }

        currentEvent = eventName;

        if (!IsValidNode(node)) { return; }

        // Splits on commas and trims each part, so "Alpha, Beta" gives $0 = Alpha and $1 = Beta.
        this.args = args.Split(',');

        for (int i = 0; i < this.args.Length; i++)
        {
            this.args[i] = this.args[i].Trim();
        }

        SetNodeToDialogPanel(node);

        RunFadeIn();
    }

    /// <summary>
    /// Deactivating a button returns it to the pool that GetEventButton and GetLargeEventButton
    /// search.
    /// </summary>
    public void HideButtons() {

        for (int i = 0; i < btnList.Count; i++) {
            if (btnList[i].gameObject.activeSelf) {
                btnList[i].gameObject.SetActive(false);
            }
        }

    }

    /// <summary>
    /// Returns the index of the first inactive small button, or instantiates btn under the panel
    /// and returns the new last index. The caller must activate the button before asking again, or
    /// the same index comes back.
    /// </summary>
    public int GetEventButton() {

        int id = -1;

        for (int i = 0; i < btnList.Count; i++) {
            if (btnList[i].gameObject.activeSelf == false && btnList[i].large == false) {
                return i;
            }
        }

        //If it reaches this point then there was no unused button, so create one
        GameObject g = Instantiate(btn, eventPanel.transform) as GameObject;
        EventSystemButton button = g.GetComponent<EventSystemButton>();
        btnList.Add(button);

        id = btnList.Count - 1;

        return id;

    }

    /// <summary>
    /// Same as GetEventButton, but it looks only at buttons flagged large and creates new ones from
    /// largeBtn.
    /// </summary>
    public int GetLargeEventButton()
    {

        int id = -1;

        for (int i = 0; i < btnList.Count; i++)
        {
            if (btnList[i].gameObject.activeSelf == false && btnList[i].large == true)
            {
                return i;
            }
        }

        //If it reaches this point then there was no unused button, so create one
        GameObject g = Instantiate(largeBtn, eventPanel.transform) as GameObject;
        EventSystemButton button = g.GetComponent<EventSystemButton>();
        btnList.Add(button);

        id = btnList.Count - 1;

        return id;

    }

    /// <summary>
    /// This function is what links to each button in the event panel. When the button is clicked, this function is called.
    /// </summary>
    public void EventButtonFunction(int nodeTarget, string action) {

        // -1 closes the event. EndEvent clears currentEvent, so the SetNodeToDialogPanel call
        // below finds no valid node and fills no buttons, while the choice's action still runs.
        if(nodeTarget == -1) {

            EndEvent();

        }

        SetNodeToDialogPanel(nodeTarget);
        ExecuteAction(action);       

    }

    /// <summary>
    /// False when no event is current, when the current event failed to load, or when it has no
    /// node with this ID.
    /// </summary>
    public bool IsValidNode(int num) {

        if (string.IsNullOrEmpty(currentEvent) || allEvents.ContainsKey(currentEvent) == false) {

            return false;

        }

        if (allEvents[currentEvent].nodes.ContainsKey(num) == false) {

            return false;

        }

        return true;

    }

    /// <summary>
    /// This function takes the necessary event node information and loads it into the respective event canvas
    /// </summary>
    public void SetNodeToDialogPanel(int num) {

        // Game speed is set to zero on every call, before the node is validated.
        builderUI.self.setSpeed(0f);

        if (IsValidNode(num) == false) { return; }

        EventNode node = allEvents[currentEvent].nodes[num];

        HideButtons();

        // One button per choice. Each button is activated at the end of its pass, so the next
        // lookup picks a different pooled button.
        for (int i = 0; i < node.choices.Count; i++) {

            string choice = node.choices[i];

            int id = -1;
            if (choice.Length > 50) {
                id = self.GetLargeEventButton();
            }
            else {
                id = GetEventButton();
            }

            self.btnList[id].btn.interactable = true;

            if (choice.Contains("$")) {
                choice = ReplaceTags(choice);
            }

            btnList[id].title.text = choice;
            btnList[id].nextNode = node.nextNode[i];

            // A choice past the end of actions runs nothing.
            if(node.actions.Count > i) {
                btnList[id].action = node.actions[i];
            }
            else {
                btnList[id].action = string.Empty;
            }

            btnList[id].btn.onClick.RemoveAllListeners();
            // The lambda captures this iteration's id and reads the button's fields when clicked.
            btnList[id].btn.onClick.AddListener(() => {

                EventButtonFunction(btnList[id].nextNode, btnList[id].action);

            });

            btnList[id].gameObject.SetActive(true);

        }

        titleText.text = node.title;

        // Picks one dialogue variant at random; the int overload of Random.Range excludes the
        // upper bound, so three variants give index 0, 1 or 2. The node needs at least one
        // dialogue for the indexing below.
        int max = node.dialogues.Count > 1 ? UnityEngine.Random.Range(0, node.dialogues.Count) : 0;
        string dialog = node.dialogues[max];

        if (dialog.Contains("$")) {
            dialog = ReplaceTags(dialog);
        }

        dialogueText.text = dialog;

        if (node.image != null) {            
            artImage.sprite = node.image;
            imageBox.SetActive(true);
        }        
        else {
            imageBox.SetActive(false);
        }

        // Rebuilt twice so that sizes depending on child sizes from the first pass settle in the
        // second.
        LayoutRebuilder.ForceRebuildLayoutImmediate(eventPanelRect);
        LayoutRebuilder.ForceRebuildLayoutImmediate(eventPanelRect);
    }

    /// <summary>
    /// Runs each comma-separated action from the event json file as a command, after replacing its tags.
    /// </summary>
    public void ExecuteAction(string action) {

        // Null or empty means the choice has no commands.
        if (string.IsNullOrEmpty(action)) {
            return;
        }

        // Commas always split commands, so no single command can contain one. For example, with
        // args ["5"], "cmdA $0, cmdB" is sent as "cmdA 5" and then "cmdB".
        string[] actionArr = action.Split(',');

        for (int i = 0; i < actionArr.Length; i++) {

            actionArr[i] = ReplaceTags(actionArr[i]).Trim();

            runTimeLog.self.sendCommand(actionArr[i]);

        }
    }

    /// <summary>
    /// This method replaces the special tags in text with data from client save (i.e $player would return client captain's name)
    /// </summary>
    public string ReplaceTags(string text)
    {
        // Named tags are replaced before the numbered ones, so $fac1 is already gone when $1 is
        // replaced and cannot be broken by it.
        text = text.Replace("$player", dataController.maindata.captainName);
        text = text.Replace("$faction", dataController.maindata.factionName);
        text = text.Replace("$station", dataController.maindata.currentStationName);
        text = text.Replace("$credits", builderUI.credits.ToString());

        // Outside a campaign, $director is left in the text as it is.
        if (Campaign.doingCampaign)
        {
            text = text.Replace("$director", Campaign.stored[5]);
        }

        text = text.Replace("$pos", cord.msg(pos));
        // At least three factions must exist; a fourth is optional.
        text = text.Replace("$fac1", FactionHandler.Factions[0].FactionName);
        text = text.Replace("$fac2", FactionHandler.Factions[1].FactionName);
        text = text.Replace("$fac3", FactionHandler.Factions[2].FactionName);

        if (FactionHandler.Factions.Count > 3)
        {
            text = text.Replace("$fac4", FactionHandler.Factions[3].FactionName);
        }

        // The first meeple with role 7 supplies $xo; if there is none, the word Officer is used.
        string xo = "Officer";
        for (int i = 0; i < meeple.meeps.Count; i++) {

            if (meeple.meeps[i].role == 7) { // Officer

                xo = meeple.meeps[i].meepName;
                break;

            }

        }

        text = text.Replace("$xo", xo);
        
        // $0 maps to args[0], $1 to args[1], and so on.
        for(int i = 0; i < args.Length; i++) {

            text = text.Replace("$" + i, args[i]);

        }

        return text;

    }

    IEnumerator FadeInEvent() {

        // Set at the start of the fade, so events requested during the fade-in are already
        // refused.
        InEvent = true;
        AudioHandler.PlaySound("Misc/EventOpen", -10f);

        Color c = Color.white;
        Color d = Color.black;
        c.a = 0f;
        d.a = 0f;
        Blur.color = c;
        BG.color = d;
        BG.gameObject.SetActive(true);
        Blur.gameObject.SetActive(true);

        // 20 realtime steps of 0.025 s take about half a second. Blur alpha rises 0.05 per step to
        // 1, and the dark backing rises 0.045 per step to 0.9.
        int steps = 20;
        float any = 1f / steps;

        for (int i = 0; i < steps; i++) {
            c.a += any;
            d.a += (any * .9f);
            Blur.color = c;
            BG.color = d;

            yield return new WaitForSecondsRealtime(0.025f);

        }

        // The panel appears only after both overlays have fully faded in.
        eventPanel.SetActive(true);
        LayoutRebuilder.ForceRebuildLayoutImmediate(eventPanelRect);
        LayoutRebuilder.ForceRebuildLayoutImmediate(eventPanelRect);

    }

    IEnumerator FadeOutEvent() {

        AudioHandler.PlaySound("Misc/EventClose", -10f);

        // The panel hides at once, then the overlays fade from 1 and 0.9 down to 0 over the same
        // 20 steps used by FadeInEvent.
        eventPanel.SetActive(false);

        Color c = Color.white;
        Color d = new Color(0f, 0f, 0f, 0.9f);


        int steps = 20;
        float any = 1f / steps;

        for (int i = 0; i < steps; i++) {
            c.a -= any;
            d.a -= (any * .9f);
            Blur.color = c;
            BG.color = d;

            yield return new WaitForSecondsRealtime(0.025f);

        }

        BG.gameObject.SetActive(false);
        Blur.gameObject.SetActive(false);




        // Cleared only after the fade, so requests to LoadEvent and CustomEvent are ignored until
        // about half a second after EndEvent.
        InEvent = false;


    }

}
