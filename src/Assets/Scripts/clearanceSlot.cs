/*
 * Shows one role's clearance checkbox and toggles that role's clearance by id.
 */
using UnityEngine;
using UnityEngine.UI;

public class clearanceSlot : MonoBehaviour{
    public GameObject checkMark;
    public Text role;
    public int id;

    public void toggleclearance(){ builderUI.self.toggleClearance(id); }
}
