/*
 * Forwards a slot's select and delete buttons to blueprints, naming the slot by its text.
 */
using UnityEngine;
using UnityEngine.UI;

public class blueprintSlot : MonoBehaviour{
    public Text txt;

    public void select(){ blueprints.self.selectSlot(txt.text); }

    public void delete(){ blueprints.self.deleteASlot(txt.text); }
}
