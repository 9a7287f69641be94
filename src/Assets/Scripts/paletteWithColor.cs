/*
 * Restyles the Button on the same object once, in play mode or in the editor: it loads the
 * invslot2 sprite from Resources, keeps the image color, and sets the tints. The normal tint of
 * 0.7 is lighter than the highlighted 0.4, so hovering darkens the button. Child texts are colored
 * light or dim by interactable, and the component then destroys itself.
 */
using UnityEngine;

using UnityEngine.UI;


[ExecuteInEditMode]
public class paletteWithColor : MonoBehaviour {

    static Color normalCol = new Color(0.7f, 0.7f, 0.7f, 1.0f);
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
            btn.image.sprite = Resources.Load<Sprite>("Sprites/UI/invslot2");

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
