/*
 * Shows a simple message box with a button label and up to two icons, through a static instance
 * set in Awake.
 */
using UnityEngine.UI;
using UnityEngine;

public class dialog : MonoBehaviour {

    public GameObject dialogBox;
    public Text dialogText;
    public Text btnText;
    public Image img;
    public Image profile;
    private bool progress;

    public static dialog self;

    private int jumpTo = -1;

    void Awake() {
        
        self = this;

    }

    public void closeDialog() {

        dialogBox.SetActive(false);

    }

    /// <summary>
    /// Does nothing if no instance has woken yet. A null icon keeps its Image but makes it fully
    /// transparent instead of hiding it, so the layout does not shift.
    /// </summary>
    public static void openDialog(string msg, string btn, Sprite icon = null, Sprite icon2 = null) {

        if (self == null) {

            return;

        }

        self.dialogText.text = msg;
        self.btnText.text = btn;
        self.img.sprite = icon;
        self.profile.sprite = icon2;

        if (icon == null) {

            self.img.color = Color.clear;

        } else {

            self.img.color = Color.white;

        }

        if (icon2 == null) {

            self.profile.color = Color.clear;

        } else {

            self.profile.color = Color.white;

        }

        self.dialogBox.SetActive(true);

    }

    

}
