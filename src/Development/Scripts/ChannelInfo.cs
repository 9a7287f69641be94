/*
 * Holds a Text and Image pair for other scripts to set.
 */
using UnityEngine;
using UnityEngine.UI;

public class channelInfo : MonoBehaviour
{
    public Text txt;
    public Image img;
}
