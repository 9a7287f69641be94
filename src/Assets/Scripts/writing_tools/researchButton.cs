/*
 * One research menu entry showing the tech at builderUI.techs[id]. A click either makes it the
 * assigned research or, with dev tools on, completes it; both paths then refresh the research
 * menu. updateAppearance colours the entry by whether it is assigned and fills in the title, tier
 * badge, description, the titles of the techs it unlocks, the progress text, the bar and the icon.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class researchButton : MonoBehaviour, IPointerClickHandler {

    public Text title, tierText, description, progressText;
    public Image progressBar, progressFill;
    public Text nextTechs;
    public GameObject unlockText;
    public Image icon;

    public Button btn;

    public int id;

    public void OnPointerClick(PointerEventData eventData) {

        if (playerBuilder.devTools) {
            // With dev tools on, progress is set equal to length, completing the tech, and the
            // tutorial trigger is skipped.
            builderUI.techs[id].progress = builderUI.techs[id].length;
            builderUI.self.updateResearchMenu();
            return;
        }

        builderUI.researchAssigned = id;
        builderUI.self.updateResearchMenu();

        tutorial.triggerNode(556, 557);
    }

    /// <summary>
    /// active and idle tint the progress bar and fill; bgON and bgOFF set the button's normal
    /// background colour.
    /// </summary>
    public static Color active = new Color(0, 1, 0.933f);
    public static Color idle = new Color(0.002f, 0.443f, 0.419f);

    public static Color bgON = new Color(0, 0.215f, 0.203f);
    public static Color bgOFF = new Color(0.086f, 0.141f, 0.137f, 0.8f);

    public void updateAppearance () {
        if (builderUI.researchAssigned == id) {
            progressBar.color = active;
            progressFill.color = active;
            // ColorBlock is a struct, so it is copied, changed and assigned back for the change to
            // take effect.
            ColorBlock temp = btn.colors;
            temp.normalColor = bgON;
            btn.colors = temp;
        } else {
            progressBar.color = idle;
            progressFill.color = idle;
            ColorBlock temp = btn.colors;
            temp.normalColor = bgOFF;
            btn.colors = temp;
        }

        // The tier badge's parent object is hidden when arbitraryNumber is 0 or less.
        if (builderUI.techs[id].arbitraryNumber > 0) {
            tierText.text = builderUI.techs[id].arbitraryNumber.ToString();
            tierText.transform.parent.gameObject.SetActive(true);
        } else {
            tierText.transform.parent.gameObject.SetActive(false);
        }

        title.text = builderUI.techs[id].title;
        description.text = builderUI.techs[id].description;

        string temp1 = string.Empty;
        // Joins the sequel titles with commas, so sequels [4, 7] give "title of 4, title of 7";
        // the separator is added only once text already exists.
        for (int i = 0; i < builderUI.techs[id].sequels.Count; i++) {
            if (!string.IsNullOrEmpty(temp1)) {
                temp1 += ", ";
            }
            temp1 += builderUI.techs[builderUI.techs[id].sequels[i]].title;
        }
        // The unlock label is hidden when the joined text is empty.
        if (string.IsNullOrEmpty(temp1)) {
            unlockText.SetActive(false);
        } else {
            unlockText.SetActive(true);
        }
        nextTechs.text = temp1;

        progressText.text = builderUI.techs[id].progress.ToString() + " / " + builderUI.techs[id].length.ToString();
        // This works out to progress / length as a float: progress 30 and length 120 give 30 / 1.2
        // = 25, times 0.01 = 0.25.
        progressFill.fillAmount = (builderUI.techs[id].progress / (builderUI.techs[id].length/100f))*0.01f;

        icon.sprite = sprites.researchIcons[id];
    }
}
