/*
 * Keeps one map marker per body, location and system triple in a static dictionary. Each marker's
 * sprite comes from the body's debris or occupant. Check creates a marker only when the triple has
 * none. UpdateIcon reads the body again from planetHandler and destroys the marker when the
 * lookup's out flag comes back true. ClearMarkers destroys every marker and empties the
 * dictionary. Clicking a marker asks planetHandler to show that body's info.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MapMarker : MonoBehaviour {
    public SpriteRenderer ren;
    public oscillator osc;

    /// <summary>
    /// Keyed by (body, location, system). NewMarker uses Add, which throws on a duplicate key, so
    /// Check tests the key before creating a marker.
    /// </summary>
    public static Dictionary<Vector3Int, MapMarker> markers = new Dictionary<Vector3Int, MapMarker>();

    public int body;
    public int location;
    public int system;

    /// <summary>
    /// -1 means no debris, and UpdateIcon shows a debris sprite only for values of 0 or above.
    /// </summary>
    public int debris = -1;

    public static void Check(int body, int location, int system) {

        if (!markers.ContainsKey(new Vector3Int(body, location, system))) {
            bool temp = false;
            // A true out flag marks the body as invalid, and no marker is created for it.
            systemBody sysbod = planetHandler.self.GetBody(body, location, system, out temp);
            if (temp) {
                return;
            }
            NewMarker(body, location, system, sysbod.debris, sysbod.worldObject.transform);
        }

    }

    public static void NewMarker(int body, int location, int system, int deb, Transform parent) {
        // The prefab is loaded from Resources on every call and parented to the given transform;
        // Check passes the body's world object, so the marker moves with it.
        GameObject temp = GameObject.Instantiate((GameObject)Resources.Load("Prefabs/planets/MapMarker"), parent);
        MapMarker temp2 = temp.GetComponent<MapMarker>();
        temp2.body = body;
        temp2.location = location;
        temp2.system = system;
        temp2.debris = deb;
        markers.Add(new Vector3Int(body, location, system), temp2);
        // UpdateIcon can remove the entry just added and destroy the marker if the body lookup
        // reports it invalid.
        temp2.UpdateIcon();
    }

    public static void ClearMarkers() {
        var enumerator = markers.GetEnumerator();
        while (enumerator.MoveNext()) {
            MapMarker temp = enumerator.Current.Value;
            // Unity objects that are already destroyed compare equal to null, so their entries are
            // skipped instead of being destroyed twice.
            if (temp!=null) {
                Destroy(temp.gameObject);
            }
        }
        // The dictionary is emptied only after the loop, because changing it during enumeration
        // would throw.
        markers.Clear();
    }

    public static void UpdateAllMarkers() {
        // The loop iterates over a copy of the values because UpdateIcon may call InvalidMarker,
        // which removes entries from markers.
        var enumerator = new List<MapMarker>(markers.Values).GetEnumerator();
        while (enumerator.MoveNext()) {
            MapMarker temp = enumerator.Current;
            temp.UpdateIcon();
        }
    }

    public void InvalidMarker() {
        // Removing the key lets a later Check create a fresh marker for the same triple.
        markers.Remove(new Vector3Int(body, location, system));
        Debug.Log("Invalid marker found: destroying it.");
        GameObject.Destroy(gameObject);
    }

    public void UpdateIcon() {
        bool temp = false;
        systemBody sysbod = planetHandler.self.GetBody(body, location, system, out temp);
        if (temp) {
            InvalidMarker();
            return;
        }
        debris = sysbod.debris;
        // Scale grows by 0.02 per size unit from a base of 1: size 50 gives 50*0.02+1 = 2, and
        // size 0 gives 1.
        float size = (sysbod.size*0.02f) + 1f;
        osc.width = size;
        osc.height = size;
        // The sprite is reset first, so a body with no occupant and no debris shows nothing.
        ren.sprite = null;
        if (sysbod.occupant == 0) { //not occupant
            if (debris >= 0) {
                ren.sprite = sprites.debrisIcons[debris];
            }
            return;
        }
        //station logic.
        int stationSize = 0;
        if (sysbod.occupant == 1) { //station
            gameData station = dataController.getStationByFileName(sysbod.occupantName);
            if (station != null) {
                // A station that cannot be found counts as size 0 and gets the smallest icon.
                stationSize = station.meepName.Count;
            }
            // Thresholds: under 15 uses icon 0, 15 to 29 uses icon 1, and 30 or more uses icon 2.
            // For example, 20 names picks icon 1.
            if (stationSize < 15) {
                ren.sprite = sprites.stationIcons[0];
            } else if (stationSize < 30) {
                ren.sprite = sprites.stationIcons[1];
            } else {
                ren.sprite = sprites.stationIcons[2];
            }
        }
        //enemy logic
        else if (sysbod.occupant == 6) {
            // Occupant 6 uses faction 3, the same index the general branch would compute (6 - 3),
            // but it shows pirate icons instead.
            int faction = 3;
            neighbourData station = FactionHandler.GetStation(faction, body, location, system);
            if (station != null) {
                stationSize = station.meepName.Count;
            }
            // Pirate and faction stations switch icons at 12 and 30, while player stations switch
            // at 15 and 30.
            if (stationSize < 12) {
                ren.sprite = sprites.pirateStationIcons[0];
            } else if (stationSize < 30) {
                ren.sprite = sprites.pirateStationIcons[1];
            } else {
                ren.sprite = sprites.pirateStationIcons[2];
            }
            // While the campaign flag is from 200 up to 299, body 0 at location 4 shows debris
            // icon 6 in place of the pirate icon.
            if (Campaign.doingCampaign && Campaign.Flag>=200 && Campaign.Flag < 300 && body == 0 && location==4) {
                //Corsairs are out of it for the campaign.
                ren.sprite = sprites.debrisIcons[6];
            }
        } else if (sysbod.occupant >= 3) { //faction
            // Occupants 3, 4, 5 and 7 or higher land here; occupant 4, for example, maps to
            // faction 1. Occupant 2 matches no branch, so its sprite stays null.
            int faction = sysbod.occupant - 3;
            neighbourData station = FactionHandler.GetStation(faction, body, location, system);
            if(station != null) {
                stationSize = station.meepName.Count;
            }
            if (stationSize < 12) {
                ren.sprite = sprites.factionStationIcons[0];
            } else if (stationSize < 30) {
                ren.sprite = sprites.factionStationIcons[1];
            } else {
                ren.sprite = sprites.factionStationIcons[2];
            }
        }
    }

    private void OnMouseDown() {
        // The arguments go location first, then body.
        planetHandler.self.showBodyInfo(location, body);
    }

}
