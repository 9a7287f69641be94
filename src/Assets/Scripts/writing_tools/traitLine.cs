/*
 * Trait row that shows the trait description for its id in the builder tooltip when the pointer
 * enters and hides the tooltip when it leaves.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class traitLine : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public int id;
    public Text txt;

    public void OnPointerEnter(PointerEventData eventData) {

        builderUI.self.showTooltipDescription(meeple.miscTraitDescription[id]);
    }

    public void OnPointerExit(PointerEventData eventData) {

        builderUI.self.hideTooltip();
    }

    public void remove() {

    }

    public void add() {

    }

}
