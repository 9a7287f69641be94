/*
 * Holds the title, status, description texts and icon for one achievement entry.
 */
using UnityEngine;
using UnityEngine.UI;

public class achievementSlot : MonoBehaviour{
    public Text title;
    public Text status;
    public Text description;
    public Image icon;
}
