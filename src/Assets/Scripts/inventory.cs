/*
 * Holds the station's stock as static arrays indexed by resource id, beside parallel tables of
 * names, groups, values and recipes. initialiseResources must run before the other static calls,
 * since it sizes inv, the order arrays and recipes from resNames. Changes to stock made through
 * editItem also keep the storage total, feed the tutorial and stats, and redraw the open menu. The
 * menu lists every resource with its order, and setOrder writes a mode and amount for the selected
 * one.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

//The station's resources: amounts, storage, what each resource is made of and worth, and the production orders.
public class inventory : MonoBehaviour{
    public static inventory self;

    public static int[] inv;
    /// <summary>
    /// Moved by every amount passed to editItem, so it follows the total of inv rather than being
    /// recounted.
    /// </summary>
    public static int storage;
    public static int maxStorage;

    //group: 0 raw mineral, 1 ore/element, 2 smelted, 3 manufactured, 4 organic/food, 5 medical
    public static string[] resNames = { "Ice", "Carbon", "Silicate Rock", "Metallic Rock", "Regolith", "Crystal Rock", "Crude Oil", "Graphene",
        "Aluminium Ore", "Iron Ore", "Copper", "Titanium Ore", "Gold Ore", "Silicon", "Copper Wire", "Aluminium",
        "Steel", "Titanium", "Gold", "Plastic", "Hydrogen", "Diamond", "Electronics", "Processor",
        "Battery", "Fuel Cell", "Simple Meal", "Quality Meal", "Gourmet Meal", "Vegetables", "Fish", "Meat",
        "Algae", "Computer Core", "Herbs", "Medicine", "Element 115" };
    /// <summary>
    /// Indexed like resNames; a group picks the origin text in groupOrigin, so id 21 Diamond, group
    /// 2, shows the Smelter line.
    /// </summary>
    public static int[] resGroups = { 0, 1, 0, 0, 0, 0, 0, 2, 1, 1, 1, 1, 1, 1, 2, 2, 2, 2, 2, 2, 1, 2, 3, 3, 3, 3, 4, 4, 4, 4, 4, 4, 4, 3, 4, 5, 0 };
    public static int[] resValues = { 3, 4, 2, 3, 2, 4, 5, 10, 4, 4, 5, 7, 9, 6, 12, 10, 10, 16, 20, 12, 5, 45, 25, 70, 60, 30, 12, 25, 45, 5, 8, 10, 4, 150, 6, 40, 50 };
    public static int[] resVariance;
    static string[] groupOrigin = { "Mined from asteroids.", "Crushed out of raw minerals by a Rock Crusher.", "Smelted at a Smelter by Refiners.",
        "Manufactured at a Refinery by Refiners.", "Grown by Botanists, caught in fish tanks or cooked at a Kitchen by Chefs.", "Made by Doctors." };

    //for a raw mineral: what crushing it gives; for anything made: what it is made of
    public static List<Vector2Int>[] recipes;
    public static List<int> crushableMinerals = new List<int> { 2, 3, 4, 5 };
    public static List<int> edibleResources = new List<int> { 29, 30, 31, 32, 26, 27, 28 };
    public static List<int> edibleValue = new List<int> { -1, 0, 0, -2, 1, 3, 5 };
    public static List<int> doctorMadeResources = new List<int> { 35 };

    //mode: 0 none, 1 amount (request counts down), 2 minimum (keep at least), 3 infinite
    public static int[] manufacturingRequest;
    public static int[] manufacturingMinimum;
    public static int[] manufacturingMode;

    static int[] starterRes = { 0, 150, 15, 40, 16, 40, 14, 20, 22, 10, 26, 30, 29, 30, 35, 5 };
    static int[] newGameCredits = { 25000, 20000, 15000, 10000, 6000 };

    public GameObject inventoryMenu;
    public Text storageText;
    public Transform lineList;
    public GameObject linePrefab;
    public Text selectedName;
    public Text selectedInfo;
    public InputField orderInput;
    List<blueprintTallyLine> lines = new List<blueprintTallyLine>();
    int selected = -1;

    void Awake(){
        self = this;
    }

    public static void initialiseResources(){
        // Resets stock and storage to zero and rebuilds every table, so calling it again also
        // wipes all orders.
        inv = new int[resNames.Length];
        storage = 0;
        manufacturingRequest = new int[inv.Length];
        manufacturingMinimum = new int[inv.Length];
        manufacturingMode = new int[inv.Length];
        resVariance = new int[inv.Length];
        recipes = new List<Vector2Int>[inv.Length];
        for (int i = 0; i < inv.Length; i++) {
            // Variance is a fifth of the value plus one: Ice (3) gets 1, Diamond (45) gets 10.
            resVariance[i] = resValues[i] / 5 + 1;
            recipes[i] = new List<Vector2Int>();
        }
        // Each row is a resource id followed by ingredient and count pairs; {2, 13, 3, 8, 3} gives
        // Silicate Rock 3 Silicon and 3 Aluminium Ore, which showSelected presents as what
        // crushing yields.
        int[][] r = {
            new int[] { 2, 13, 3, 8, 3 }, new int[] { 3, 9, 3, 10, 2, 11, 1 }, new int[] { 4, 9, 2, 8, 2, 1, 2 }, new int[] { 5, 13, 2, 12, 1, 1, 1 },
            new int[] { 7, 1, 2 }, new int[] { 14, 10, 2 }, new int[] { 15, 8, 2 }, new int[] { 16, 9, 1, 1, 1 }, new int[] { 17, 11, 2 }, new int[] { 18, 12, 2 },
            new int[] { 19, 6, 2 }, new int[] { 21, 1, 10 }, new int[] { 22, 10, 2 }, new int[] { 23, 22, 2, 21, 1 }, new int[] { 24, 22, 1, 7, 5 },
            new int[] { 25, 20, 2, 15, 1 }, new int[] { 26, 29, 2 }, new int[] { 27, 29, 2, 30, 1 }, new int[] { 28, 29, 2, 30, 1, 31, 1 },
            new int[] { 33, 23, 2, 18, 2, 17, 1 }, new int[] { 35, 34, 5 } };
        for (int i = 0; i < r.Length; i++) {
            // Starts at 1 and steps by 2, so each Vector2Int holds x = ingredient id and y =
            // count; every row needs an odd length.
            for (int j = 1; j < r[i].Length; j += 2) {
                recipes[r[i][0]].Add(new Vector2Int(r[i][j], r[i][j + 1]));
            }
        }
    }

    //credits value of a recipe
    public static int getCost(List<Vector2Int> recipe){
        int cost = 0;
        for (int i = 0; i < recipe.Count; i++) {
            // Sums value times count: Diamond's recipe of 10 Carbon at value 4 costs 40.
            cost += resValues[recipe[i].x] * recipe[i].y;
        }
        return cost;
    }

    //storage a recipe takes up
    public static int getStorageAmount(List<Vector2Int> recipe){
        int amount = 0;
        for (int i = 0; i < recipe.Count; i++) {
            amount += recipe[i].y;
        }
        return amount;
    }

    //with credits: whether the credits cover its value, else whether the resources are in stock
    public static bool canAfford(List<Vector2Int> recipe, bool credits = false){
        // Credit mode compares the recipe's whole value with builderUI.credits; stock mode needs
        // each line in inv, and an empty recipe passes.
        if (credits) {
            return getCost(recipe) <= builderUI.credits;
        }
        for (int i = 0; i < recipe.Count; i++) {
            if (inv[recipe[i].x] < recipe[i].y) {
                return false;
            }
        }
        return true;
    }

    public static void addResources(List<Vector2Int> recipe){
        for (int i = 0; i < recipe.Count; i++) {
            editItem(recipe[i].x, recipe[i].y);
        }
    }

    public static void minusResources(List<Vector2Int> recipe){
        for (int i = 0; i < recipe.Count; i++) {
            editItem(recipe[i].x, -recipe[i].y);
        }
    }

    //counted: the amount is recorded as procured or consumed in the stats
    public static void editItem(int id, int amount, bool counted = false){
        inv[id] += amount;
        // storage moves with every edit, negative ones included, so it stays the sum of inv.
        storage += amount;
        // A gain of id 23 (Processor in resNames) reports the amount to the tutorial.
        if (id == 23 && amount > 0) {
            tutorial.editStuff(amount, 613, 614, 10);
        }
        if (counted) {
            if (amount > 0) {
                achievements.stats.procured[id] += amount;
            } else {
                // amount is negative here, so subtracting it adds a positive count to consumed.
                achievements.stats.consumed[id] -= amount;
            }
        }
        // self is null until Awake runs, so only a live, open menu is redrawn.
        if (self != null && self.inventoryMenu.activeSelf) {
            self.refreshLines();
        }
    }

    //a new game: nothing in stock, no orders, credits to lay out the station by difficulty (0 easiest - 4)
    public void setNewGameInv(int diff){
        initialiseResources();
        // diff indexes newGameCredits, so it must be 0 to 4: 0 gives 25000 credits, 4 gives 6000.
        builderUI.credits = newGameCredits[diff];
        builderUI.self.updateCredits();
        updateStorage();
    }

    //the stock a new station starts with, less the harder the game
    public static void AddStarterResources(){
        int diff = playerBuilder.difficulty; //saveGameData does not carry data.difficulty
        for (int i = 0; i < starterRes.Length; i += 2) {
            // (amount * (5 - diff) + 4) / 5 rounds a fraction up: 150 Ice at difficulty 4 gives
            // 154 / 5 = 30, and at 0 the full 150.
            editItem(starterRes[i], (starterRes[i + 1] * (5 - diff) + 4) / 5);
        }
        self.updateStorage();
    }

    //storage space from the containers on the station
    public void updateStorage(){
        // Recounted from scratch on each call; a small container adds 250 and a large one 500, so
        // two small and one large give 1000.
        maxStorage = 0;
        for (int i = 0; i < playerBuilder.crates.Count; i++) {
            int id = playerBuilder.itemID[playerBuilder.crates[i].z, playerBuilder.crates[i].x, playerBuilder.crates[i].y];
            if (builderUI.smallStorage.Contains(id)) {
                maxStorage += 250;
            } else if (builderUI.largeStorage.Contains(id)) {
                maxStorage += 500;
            }
        }
        storageText.text = storage.ToString() + " / " + maxStorage.ToString();
        if (inventoryMenu.activeSelf) {
            refreshLines();
        }
    }

    public void toggleInventoryMenu(){
        inventoryMenu.SetActive(!inventoryMenu.activeSelf);
        if (inventoryMenu.activeSelf) {
            // Runs after the menu is set active, so updateStorage also redraws the lines.
            updateStorage();
            tutorial.triggerNode(53, 54);
            tutorial.triggerNode(402, 403);
            tutorial.triggerNode(417, 418);
            tutorial.triggerNode(429, 430);
        }
    }

    void refreshLines(){
        for (int i = 0; i < inv.Length; i++) {
            // Lines are made on the first refresh and reused afterwards; each listener captures
            // its own copy of i in id, since a lambda over the for variable itself would see its
            // final value.
            if (i >= lines.Count) {
                GameObject line = Instantiate(linePrefab, lineList);
                lines.Add(line.GetComponent<blueprintTallyLine>());
                Button b = line.GetComponent<Button>();
                if (b != null) {
                    int id = i;
                    b.onClick.AddListener(() => selectResource(id));
                }
            }
            lines[i].title.text = resNames[i];
            lines[i].amount.text = inv[i].ToString() + orderText(i);
        }
        storageText.text = storage.ToString() + " / " + maxStorage.ToString();
        if (selected != -1) {
            showSelected();
        }
    }

    string orderText(int id){
        switch (manufacturingMode[id]) {
            case 1: return " (+" + manufacturingRequest[id].ToString() + ")";
            case 2: return " (min " + manufacturingMinimum[id].ToString() + ")";
            case 3: return " (inf)";
        }
        return string.Empty;
    }

    public void selectResource(int id){
        selected = id;
        showSelected();
        if (id == 15) {
            tutorial.triggerNode(54, 55);
        } else if (id == 26) {
            tutorial.triggerNode(430, 431);
        }
    }

    void showSelected(){
        selectedName.text = resNames[selected];
        // Crushable minerals list what crushing yields, anything with a recipe lists its
        // ingredients, and a resource with neither gets no line.
        string info = crushableMinerals.Contains(selected) ? "Crushed by a Rock Crusher into:" : (recipes[selected].Count > 0 ? "Made from:" : string.Empty);
        for (int i = 0; i < recipes[selected].Count; i++) {
            // Each ingredient reads as count and name, with commas between and a full stop after
            // the last: " 3 Silicon, 3 Aluminium Ore."
            info += " " + recipes[selected][i].y.ToString() + " " + resNames[recipes[selected][i].x] + (i < recipes[selected].Count - 1 ? "," : ".");
        }
        selectedInfo.text = groupOrigin[resGroups[selected]] + " " + info + "\nValue: " + resValues[selected].ToString() + "\nOrder:" + (manufacturingMode[selected] == 0 ? " none" : orderText(selected));
    }

    //AMOUNT: make this many more
    public void orderAmount(){ setOrder(1); }
    //MINIMUM: keep making until this many are in stock
    public void orderMinimum(){ setOrder(2); }
    //INFINITE: keep making
    public void orderInfinite(){
        setOrder(3);
        tutorial.triggerNode(55, 57);
        tutorial.triggerNode(431, 432);
    }
    public void cancelOrder(){ setOrder(0); }

    void setOrder(int mode){
        if (selected == -1) {
            return;
        }
        int amount = 0;
        // Unparsable text leaves amount at 0, since TryParse sets it to 0 on failure.
        int.TryParse(orderInput.text, out amount);
        manufacturingMode[selected] = mode;
        // Only the field of the chosen mode keeps the amount and the other is zeroed; mode 0
        // clears both.
        manufacturingRequest[selected] = mode == 1 ? amount : 0;
        manufacturingMinimum[selected] = mode == 2 ? amount : 0;
        refreshLines();
    }
}
