/*
 * List entry for a trait the selected meep already has. Clicking removes the trait through the
 * builder UI and hides the tooltip, and hovering shows its description.
 */
using UnityEngine;
using UnityEngine.UI;

public class setupAcquiredTraitListItem : MonoBehaviour
{

    public Text title;

    public int id;

    public void clickRemove () {
        builderUI.self.removeSelectedMeepTrait(id);
        builderUI.self.hideTooltip();
    }

    public void hoverOn() {
        builderUI.self.showTooltipDescription(meeple.miscTraitDescription[id] );
    }

    public void hoverOff() {
        builderUI.self.hideTooltip();
    }
}
