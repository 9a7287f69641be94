/*
 * Keeps a primary and a secondary RGB colour in one six-slot array of 0–1 floats and keeps the
 * sliders, slider labels, two hex input fields and two preview images in step with it. Slider
 * edits write one slot and redraw. Hex edits parse a whole colour, write three slots, push them
 * back to the sliders, then redraw. Each redraw also asks shipHandler to recolour the ship.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class RGBPicker : MonoBehaviour
{
    [SerializeField]
    private Image ImgPrimary;

    [SerializeField]
    private Image ImgSecondary;

    [SerializeField]
    private InputField[] HexInput;

    [SerializeField]
    private Slider[] SliderValues;

    [SerializeField]
    private Text[] SliderTextValues;

    /// <summary>
    /// Slots 0–2 hold primary r,g,b and slots 3–5 hold secondary r,g,b, so both start white;
    /// UpdateSliders indexes all six, so both slider arrays need six entries.
    /// </summary>
    private float[] RGBValues = new float[] { 1, 1, 1, 1, 1, 1 };

    private bool typing;

    public void EditSliderValue(int num)
    {
        if (typing)
        {
            return;
        }
        // Sliders run 0–255, so a value of 128 is stored as about 0.502.
        RGBValues[num] = SliderValues[num].value / 255;
        SliderTextValues[num].text = SliderValues[num].value.ToString();
        inputDetector.deselect();
        UpdateTargets();
    }

    public Color GetPrimary()
    {
        Color retVal = new Color(RGBValues[0], RGBValues[1], RGBValues[2], 1);
        return retVal;
    }

    public Color GetSecondary()
    {
        Color retVal = new Color(RGBValues[3], RGBValues[4], RGBValues[5], 1);
        return retVal;
    }

	public void UpdateTargets() {
        ImgPrimary.color = GetPrimary();
        ImgSecondary.color = GetSecondary();
        HexInput[0].text = "#" + ColorUtility.ToHtmlStringRGB(ImgPrimary.color);
        HexInput[1].text = "#" + ColorUtility.ToHtmlStringRGB(ImgSecondary.color);
		shipHandler.self.UpdateShipColorFromRGBPicker ();
    }

    public void EditValueFromInput(int num)
    {
        //check if we're actually editing
        if (HexInput[num].gameObject != EventSystem.current.currentSelectedGameObject)
        {
            return;
        }
        string tempString = HexInput[num].text;
        if(!tempString.Contains("#")) {
			tempString = "#"+tempString;
			HexInput [num].MoveTextEnd (false);
		}
        // A partial entry such as "#ff00" (length 5) is only uppercased in place; parsing waits
        // until there are seven characters.
        if (tempString.Length != 7)
        {
            //invalid , bail
            string fuck = tempString.ToUpper();
            if(HexInput[num].text != fuck) {
                HexInput[num].text = fuck;
                HexInput[num].MoveTextEnd(false);
            }
            return;
        }

        Color tempColor;

        if (!ColorUtility.TryParseHtmlString(tempString, out tempColor))
        {
            return;
        }

        // num 0 fills slots 0–2 and num 1 fills slots 3–5.
        RGBValues[num * 3] = tempColor.r;
        RGBValues[1 + (num * 3)] = tempColor.g;
        RGBValues[2 + (num * 3)] = tempColor.b;

        UpdateSliders();
        UpdateTargets();
    }

    public void UpdateSliders()
    {
        // While set, EditSliderValue returns early, so slider callbacks raised here leave the
        // array unchanged.
        typing = true;
        for(int i = 0; i < RGBValues.Length; i++) {
            SliderValues[i].value = RGBValues[i] * 255;
            SliderTextValues[i].text = SliderValues[i].value.ToString();
        }
        typing = false;
    }

	public void SetColors(Color primary, Color secondary)
    {
        RGBValues[0] = primary.r;
        RGBValues[1] = primary.g;
        RGBValues[2] = primary.b;

        RGBValues[3] = secondary.r;
        RGBValues[4] = secondary.g;
        RGBValues[5] = secondary.b;

        // The images and hex fields keep their old colours until UpdateTargets runs.
        UpdateSliders();
    }

}
