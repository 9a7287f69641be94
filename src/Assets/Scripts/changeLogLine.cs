/*
 * Holds the version, date and notes texts for one change log entry.
 */
using UnityEngine;
using UnityEngine.UI;

public class changeLogLine : MonoBehaviour{
    public Text version;
    public Text date;
    public Text notes;
}
