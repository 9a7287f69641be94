/*
 * Holds the title and amount texts for one blueprint tally row.
 */
using UnityEngine;
using UnityEngine.UI;

public class blueprintTallyLine : MonoBehaviour{
    public Text title;
    public Text amount;
}
