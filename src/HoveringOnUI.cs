/*
 * Relays pointer enter and exit on a UI element to builderUI.self, so the pointer is marked as
 * over UI; when tooltip text is set, it is shown on enter in description style if multiline is
 * set, or single-line otherwise.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class HoveringOnUI : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public void OnPointerEnter(PointerEventData eventData)
    {
        builderUI.self.hoverOnUI();
        if (tooltip != string.Empty)
        {
            if (multiline)
            {
                builderUI.self.showTooltipDescription(tooltip);
            }
            else
            {
                builderUI.self.showTooltip(tooltip);
            }
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        builderUI.self.hoverOffUI();
        // The same non-empty check as on enter keeps each hideTooltip call paired with an earlier
        // show call.
        if(tooltip != string.Empty)
        {
            builderUI.self.hideTooltip();
        }
    }

    public bool multiline;

    [TextArea]
    public string tooltip = string.Empty;
}
