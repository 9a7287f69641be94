/*
 * Holds the text element of one recipe line in a tooltip.
 */
using UnityEngine;
using UnityEngine.UI;

public class tooltipRecipeLine : MonoBehaviour
{
	public Text txt;
}
