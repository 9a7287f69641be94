/*
 * Handles a meeple entry in the crew list. A click goes to whichever assignment mode builderUI is
 * in; otherwise it selects that meeple and makes the camera follow it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class meepleSlot : MonoBehaviour, IPointerClickHandler, IEventSystemHandler, IPointerEnterHandler, IPointerExitHandler
{
	public Image selectbg;

	public GameObject houseIcon;

	public Image img;

	public Image mood;

	public Text txt;

	public GameObject dismissBTN;

	public int id;

	public static meepleSlot selected;

	public void OnPointerClick(PointerEventData eventData)
	{
		// The modes are checked in this order, so assigning quarters takes priority over assigning
		// crew and changing position. id indexes meeple.meeps.
		if (builderUI.self.assigningQuarters)
		{
			builderUI.self.assignQuarter(id);
		}
		else if (builderUI.self.assigningCrew)
		{
			builderUI.self.assignCrew(id);
		}
		else if (builderUI.self.changingPosition)
		{
			builderUI.self.changePosition(id);
		}
		else
		{
			selected = this;
			builderUI.self.selectMeepleFromList(id);
			playerBuilder.self.camFollowID = meeple.meeps[id]; // the camera follows the chosen meeple (camUpdate)
			playerBuilder.self.camUpdate();
		}
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		builderUI.onUI = true;
	}

	public void OnPointerExit(PointerEventData eventData)
	{
	}

	public void dimiss()
	{
		builderUI.self.dismissMeep(id);
	}

	public void tooltipOn()
	{
		builderUI.self.showTooltip("Dismiss");
	}

	public void tooltipOff()
	{
		builderUI.self.hideTooltip();
	}
}
