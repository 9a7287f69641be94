/*
 * Restyles the Button on the same object once, in play mode or in the editor. It gives the image
 * plain white with no sprite so the dark gray ColorBlock tints show unchanged, and colors the
 * child texts light or dim by whether the button is interactable. It then destroys this component,
 * leaving the styling in place without the script.
 */
using UnityEngine;


using UnityEngine.UI;


[ExecuteInEditMode]
public class paletteSecond : MonoBehaviour {

    static Color normalCol = new Color(0.2f, 0.2f, 0.2f, 1.0f);
    static Color highlightCol = new Color(0.4f, 0.4f, 0.4f, 1.0f);
    static Color pressedCol = new Color(0.1f, 0.1f, 0.1f, 1.0f);
    static Color disabledCol = new Color(0.05f, 0.05f, 0.05f, 1.0f);
    static Color textColor = new Color(0.85f, 0.85f, 0.85f, 1.0f);
    static Color disabledtextColor = new Color(0.25f, 0.25f, 0.25f, 1.0f);

    public Button btn;
    public Text[] btnText;

    void Awake() {
        btn = GetComponent<Button>();
        btnText = GetComponentsInChildren<Text>();


        //Apply Custom Colors for the Button
        if (btn != null) {
            btn.image.color = Color.white;
            btn.image.sprite = null;

            ColorBlock temp = btn.colors;
            temp.highlightedColor = highlightCol;
            temp.normalColor = normalCol;
            temp.pressedColor = pressedCol;
            temp.disabledColor = disabledCol;
            btn.colors = temp;

        }

        //Apply Custom Colors for Button's Text
        for (int i = 0; i < btnText.Length; i++) {
            if (btnText[i] != null) {
                // Text color is chosen once from the state at Awake, so later changes to
                // interactable do not update it.
                if (btn.interactable) {
                    btnText[i].color = textColor;
                }
                else {
                    btnText[i].color = disabledtextColor;
                }
            }
        }

        DestroyImmediate(this); //Destroy this component
    }
}
