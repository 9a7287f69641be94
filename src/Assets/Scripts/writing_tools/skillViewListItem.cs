/*
 * Read-only skill row: it shows the role description for its id while the pointer is over it and
 * hides the tooltip on exit.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class skillViewListItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{

    public int id;
    public Text title, num;

    public void OnPointerEnter(PointerEventData eventData) {

        builderUI.self.showTooltipDescription(meeple.roleDescription[id]);
    }

    public void OnPointerExit(PointerEventData eventData) {

        builderUI.self.hideTooltip();
    }
}
