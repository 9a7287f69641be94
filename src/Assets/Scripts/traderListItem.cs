/*
 * Drives one row of the trade menu for resource id against builderUI.currentTrader. refresh copies
 * the station's stock and the trader's stock and price into the texts. buy and sell move one unit
 * one way and its price in credits the other way, then refresh the row and the trader's credit
 * display.
 */
using UnityEngine;
using UnityEngine.UI;

//One resource in the trade menu: the station's and the trader's stock, the trader's price, and buying or selling one.
public class traderListItem : MonoBehaviour{
    public int id;
    public Text resName;
    public Text stationAmount;
    public Text traderAmount;
    public Text price;

    public void refresh(){
        playerShipObject ship = builderUI.currentTrader;
        resName.text = inventory.resNames[id];
        stationAmount.text = inventory.inv[id].ToString();
        traderAmount.text = ship.res[id].ToString();
        price.text = ship.price[id].ToString();
        builderUI.self.traderCreditDisplay.text = ship.credits.ToString();
    }

    public void buy(){
        playerShipObject ship = builderUI.currentTrader;
        // The checks run in order and the message names the first that fails: an empty trader
        // comes before too few credits, which comes before full storage.
        if (ship.res[id] < 1 || builderUI.credits < ship.price[id] || inventory.storage >= inventory.maxStorage) {
            builderUI.self.showCursorInfo(ship.res[id] < 1 ? "NONE LEFT" : (builderUI.credits < ship.price[id] ? "NOT ENOUGH CREDITS" : "STORAGE FULL"), Color.red);
            return;
        }
        ship.res[id]--;
        // The same ship.price[id] leaves one side and reaches the other, so the station's and the
        // trader's credits together stay unchanged.
        ship.credits += ship.price[id];
        builderUI.credits -= ship.price[id];
        inventory.editItem(id, 1);
        builderUI.self.updateCredits();
        refresh();
    }

    public void sell(){
        playerShipObject ship = builderUI.currentTrader;
        // Selling only needs one unit in station stock and a trader able to pay the price.
        if (inventory.inv[id] < 1 || ship.credits < ship.price[id]) {
            builderUI.self.showCursorInfo(inventory.inv[id] < 1 ? "NONE LEFT" : "TRADER CAN'T AFFORD IT", Color.red);
            return;
        }
        ship.res[id]++;
        ship.credits -= ship.price[id];
        builderUI.credits += ship.price[id];
        inventory.editItem(id, -1);
        builderUI.self.updateCredits();
        refresh();
    }
}
