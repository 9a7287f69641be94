/*
 * Entry for a trait that can be added. Clicking adds it to the selected meep and hides the
 * tooltip, and hovering shows its description.
 */
using UnityEngine;
using UnityEngine.UI;

public class setupTraitListItem : MonoBehaviour
{

    public Text value, title;

    public Button add;

    public int id;

    public void clickAdd () {
        builderUI.self.addSelectedMeepTrait(id);
        builderUI.self.hideTooltip();
    }

    public void onHover () {
        builderUI.self.showTooltipDescription(meeple.miscTraitDescription[id]);
    }
    public void offHover() {
        builderUI.self.hideTooltip();
    }

}
