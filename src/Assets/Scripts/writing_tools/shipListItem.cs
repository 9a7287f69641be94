/*
 * Passes its ship id to the ship handler's selection when selectShip is called.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class shipListItem : MonoBehaviour
{

    public int id;
    public Text shipName, status, subStatus;

    public void selectShip () {
        shipHandler.self.selectShip(id);
    }
}
