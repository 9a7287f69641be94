/*
 * Holds the two images, title text and button of one comms list item.
 */
using UnityEngine;
using UnityEngine.UI;

public class commsPanelListItem : MonoBehaviour{
    public Image primary;
    public Image secondary;
    public Text title;
    public Button btn;
}
