/*
 * Passes its ship class id to the builder UI when selected; id 0 also fires a tutorial node.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShipClassListItem : MonoBehaviour
{

    [HideInInspector]
    public int id = 0;
    public Text title, text;

    public void select() {
        if (id == 0) {
            tutorial.triggerNode(617, 618);
        }
        builderUI.self.updateShipConstruction(id);
    }

}
