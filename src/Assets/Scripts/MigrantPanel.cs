/*
 * Holds the name text, four attribute texts, skill, trait and event texts, and the portrait image
 * for a migrant panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class MigrantPanel : MonoBehaviour{
    public Text meepName;
    public Text attPhys;
    public Text attWill;
    public Text attInt;
    public Text attSoc;
    public Text skillNums;
    public Text skillNames;
    public Text traits;

    public Text migrantEventTitle;
    public Text migrantEventText;
    public Image meepIcon;
}
