using UnityEngine;
using UnityEngine.UI;

//One resource of the cargo of the ship shown in the ship menu.
public class cargoListItem : MonoBehaviour{
    public int id;
    public Text resName;
    public Text amount;

    public void refresh(){
        resName.text = inventory.resNames[id];
        amount.text = shipHandler.ships[shipHandler.self.currentShip].resources[id].ToString();
    }
}
