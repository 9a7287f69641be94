/*
 * Shows one crew seat of the current ship and lets the player remove that crew member. The id
 * indexes the crew array of shipHandler.ships[currentShip], and both methods read that same entry.
 */
using UnityEngine;
using UnityEngine.UI;

public class crewListItem : MonoBehaviour{
    public int id;
    public Image bg;
    public Image icon;
    public Text meepName;
    public Text seatName;

    [SerializeField] GameObject crewBox;
    [SerializeField] GameObject addButton;
    [SerializeField] GameObject removeButton;

    public void refresh(){
        // The crew member's role picks the background colour, and the role and skin together pick
        // the icon from a two-dimensional sprite table.
        bg.color = builderUI.self.roleColours[shipHandler.ships[shipHandler.self.currentShip].crew[id].role];
        icon.sprite = builderUI.self.meepleRoleIcon[shipHandler.ships[shipHandler.self.currentShip].crew[id].role, shipHandler.ships[shipHandler.self.currentShip].crew[id].skin];
        meepName.text = shipHandler.ships[shipHandler.self.currentShip].crew[id].crewName;
    }

    public void removeCrew(){
        // Any nonzero progress means the ship is travelling, so the crew member cannot leave it.
        if (shipHandler.ships[shipHandler.self.currentShip].progress != 0) {
            builderUI.self.showCursorInfo("SHIP IN TRANSIT", Color.red);
            return;
        }
        // Crew can only be removed when the ship's home body and location both match the current
        // ones in dataController.maindata.
        if (shipHandler.ships[shipHandler.self.currentShip].homeBody != dataController.maindata.body || shipHandler.ships[shipHandler.self.currentShip].homeLocation != dataController.maindata.location) {
            builderUI.self.showCursorInfo("SHIP IS DOCKED ELSEWHERE", Color.red);
            return;
        }

        shipHandler.ships[shipHandler.self.currentShip].spawnCrew(id);
        // The settings page is rebuilt after spawnCrew so this list reflects the changed crew.
        shipHandler.self.refreshShipSettingsPage();
    }
}
