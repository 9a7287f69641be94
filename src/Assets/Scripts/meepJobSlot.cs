/*
 * Job row in the meeple panel; selecting it calls changeRole with this row's id.
 */
using UnityEngine;
using UnityEngine.UI;

public class meepJobSlot : MonoBehaviour{
    public int id;
    public Text role;
    public Text affinity;
    public Text skill;
    public Image icon;
    public Image bg;

    public void select(){ builderUI.self.changeRole(id); }
}
