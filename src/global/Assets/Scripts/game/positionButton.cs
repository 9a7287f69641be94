using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class positionButton : MonoBehaviour, IPointerEnterHandler, IPointerClickHandler, IPointerExitHandler { 
	//controls the command chart

	public Text meep;
	public Image icon;
	public Button btn;
	[TextArea]
	public string description;
	public int rankNeeded = 1;
	public int positionSkin = 1;
	public positionButton required; //Parent post needs to be filled
	private bool unlocked = true;

	public void OnPointerClick(PointerEventData eventData) {
		
		// Left click needs the post unlocked, while right click clears it even when locked.
		if (eventData.button == PointerEventData.InputButton.Left && unlocked) { //left click

			builderUI.self.beginPositionChange (positionSkin);

		} else if (eventData.button == PointerEventData.InputButton.Right) { //right click, remove from post


			for (int i = 0; i < meeple.meeps.Count; i++) {
				// A post holder is a meeple with role 7 and skin equal to the post's positionSkin.
				// Only the first match is cleared.
				if (meeple.meeps[i].role == 7 && meeple.meeps[i].skin == positionSkin) {
					meeple.meeps [i].role = 0;
					meeple.meeps [i].skin = 0;
					meeple.meeps [i].newLog ("Removed from position");
					break;
				}
			}

			// Vacating a post can cascade: anyone whose role is no longer unlocked is demoted
			// here. updateHierarchy then reruns graphicUpdate, which clears the holders of posts
			// that became locked.
			for (int i = 0; i < meeple.meeps.Count; i++) {
				if (!builderUI.self.isOfficerUnlocked (meeple.meeps [i].role)) {
					meeple.meeps [i].role = 0;
					meeple.meeps [i].skin = 0;
					meeple.meeps [i].newLog ("Role lost, requires a superior officer");
					meeple.meeps [i].dropTask ("Lacking superior");
				}
			}

			builderUI.self.updateHierarchy ();
		}

	}

	public void OnPointerEnter(PointerEventData eventData) {
		builderUI.self.showTooltip (description);
	}

	public void OnPointerExit(PointerEventData eventData) {
		builderUI.self.hideTooltip ();
	}


	public void graphicUpdate() {
		//run from builderUI.updateHierarchy

		unlocked = true; //assume it is

		// The rank check runs first, and the parent-post check only runs if that check passes.
		if (rankNeeded > builderUI.rank) { //rank is too low
			unlocked = false;
		}
		if (unlocked) { //only bother if we didn't already overset it.

			if (required != null) {
				bool stop = false;
				for (int i = 0; i < meeple.meeps.Count; i++) { //do a check, does the required post have someone in it?
					if (meeple.meeps [i].role == 7 && meeple.meeps [i].skin == required.positionSkin) {
						stop = true;
						break;
					}
				}
				//if not
				if (!stop) {
					unlocked = false; //do not allow us to be filled
				}
			}

		}

		if (!unlocked) {

			//if we're currently in the position, remove us from it:
			for (int i = 0; i < meeple.meeps.Count; i++) {
				// A locked post cannot keep a holder, so the first one found is removed.
				if (meeple.meeps[i].role == 7 && meeple.meeps[i].skin == positionSkin) {
					meeple.meeps [i].role = 0;
					meeple.meeps [i].skin = 0;
					meeple.meeps [i].newLog ("No superior officer");
					break;
				}
			}

			icon.color = Color.black;
			meep.text = locHandler.getMeeptranslation("<color=red>(locked)</color>");
			btn.interactable = false;
		} else if (unlocked) {
			
			bool empty = true;
			//find the meeple in the position:
			for (int i = 0; i < meeple.meeps.Count; i++) {
				if (meeple.meeps[i].role == 7 && meeple.meeps[i].skin == positionSkin) {
					empty = false;
					icon.color = Color.white;
					meep.text = "<color=lime>(" + meeple.meeps [i].meepName + ")</color>";
					break;
				}
			}

			if (empty) {
				icon.color = Color.black;
				meep.text = locHandler.getMeeptranslation("<color=red>(Vacant)</color>");
			}

			btn.interactable = true;
		}
	}

}
