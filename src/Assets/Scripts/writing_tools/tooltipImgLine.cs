/*
 * Holds the image and text that make up one tooltip line.
 */
using UnityEngine;
using UnityEngine.UI;

public class tooltipImgLine : MonoBehaviour
{
    public Image img;
    public Text txt;
}
