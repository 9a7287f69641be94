/*
 * Builds the achievements list from the shared stats counters: four one-off feats read from
 * stats.unique and four production goals read from stats.channelProcure. Slot objects are made on
 * first use. Each time the menu opens they are refilled in a fixed order.
 */
using System.Collections.Generic;
using UnityEngine;

//The achievements menu, filled from what the game has counted in stats.
public class achievements : MonoBehaviour{
    public static achievements self;
    public static statsData stats = new statsData();

    public GameObject menu;
    public Transform slotList;
    public GameObject slotPrefab;
    List<achievementSlot> slots = new List<achievementSlot>();

    //unique[0-3] as the game sets them
    static string[] uniqueTitles = { "Committee Meeting", "Clean Break", "Airlock Exit", "Misery" };
    static string[] uniqueDescriptions = { "Have an officer give orders of their own while the committee looks on.", "Have a Janitor jump out of an airlock.",
        "Have one of your crew jump out of an airlock.", "Have every one of your crew fall into despair at once." };
    //amounts of a utility channel produced: channel, amount
    static int[] channelGoals = { 1, 10000, 2, 10000, 4, 5000, 6, 5000 };
    /// <summary>
    /// Indexed by channel number, so entry 0 is unused; the goal pair 4, 5000 reads as Water 5000.
    /// </summary>
    static string[] channelNames = { "", "Power", "Advanced Power", "Fuel", "Water", "Wastage", "Oxygen" };

    void Awake(){
        self = this;
    }

    public void toggleMenuInGame(){
        menu.SetActive(!menu.activeSelf);
        if (menu.activeSelf) {
            updateSlots();
        }
    }

    public void updateSlots(){
        int n = 0;
        for (int i = 0; i < uniqueTitles.Length; i++) {
            // The four feats take slots 0 to 3, with titles, descriptions and stats.unique sharing
            // one index.
            fillSlot(n++, uniqueTitles[i], uniqueDescriptions[i], stats.unique[i] ? "ACHIEVED" : "LOCKED");
        }
        for (int i = 0; i < channelGoals.Length; i += 2) {
            int done = stats.channelProcure[channelGoals[i]];
            // 2500 Water against its 5000 goal shows "2500 / 5000" until it reaches 5000, then
            // ACHIEVED.
            fillSlot(n++, channelNames[channelGoals[i]] + " Supplier", "Produce " + channelGoals[i + 1].ToString() + " " + channelNames[channelGoals[i]] + ".",
                done >= channelGoals[i + 1] ? "ACHIEVED" : done.ToString() + " / " + channelGoals[i + 1].ToString());
        }
    }

    void fillSlot(int index, string title, string description, string status){
        // updateSlots passes indexes in order, so at most one new slot is instantiated under
        // slotList per call.
        if (index >= slots.Count) {
            slots.Add(Instantiate(slotPrefab, slotList).GetComponent<achievementSlot>());
        }
        slots[index].title.text = title;
        slots[index].description.text = description;
        slots[index].status.text = status;
        // The icon is lit only when the status is exactly ACHIEVED.
        slots[index].icon.color = status == "ACHIEVED" ? Color.white : Color.gray;
        slots[index].gameObject.SetActive(true);
    }
}
