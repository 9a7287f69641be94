/*
 * Holds the Text, target node, Button, action string and size flag for an event button.
 */
using UnityEngine;
using UnityEngine.UI;

public class EventSystemButton : MonoBehaviour{
    public Text title;
    public int nextNode;
    public Button btn;
    public string action;
    public bool large;
}
