/*
 * Skill row in setup. Plus and minus raise or lower the selected meep's skill with this id through
 * the builder UI. showSkillDescription shows the role description for the id, and offHover hides
 * it.
 */
using UnityEngine;
using UnityEngine.UI;

public class setupSkillListItem : MonoBehaviour
{

    public Text lvl, title, cost;
    public Button plus, minus;

    public int id;

    public void clickPlus () {
        builderUI.self.increaseSelectedMeepSkill(id);
    }

    public void clickMinus () {
        builderUI.self.decreaseSelectedMeepSkill(id);
    }

    public void onHover() {
    }
    public void offHover() {
        builderUI.self.hideTooltip();
    }

    public void showSkillDescription() {
        builderUI.self.showTooltipDescription(meeple.roleDescription[id]);
    }
}
