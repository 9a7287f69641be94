/*
 * Converts Unity colours into an integer HSB struct and builds colour-harmony sets from it:
 * complementary, split-complementary, analogous and random triadic palettes. Hue, saturation and
 * brightness all use a 0–360 scale. Each helper in Colors turns its input into HSB, moves the
 * integer hue with wrap-around arithmetic, and converts back with ToColor, which calls
 * Color.HSVToRGB. HSB is a struct and no helper takes it by ref, so any HSB passed in stays
 * unchanged for the caller.
 */
using UnityEngine;


namespace ColorStandards
{
    public class Colors : MonoBehaviour
    {
        /// <summary>
        /// The amount is in HSB's 0–360 units, not a 0–1 fraction, and the result is clamped to
        /// 0–360. Example: saturation 0.5 becomes 180; adding 100 gives 280, which ToColor turns
        /// back into about 0.78.
        /// </summary>
        public static Color ChangeSaturation(Color col, int amount)
        {
            HSB sb = new HSB(col);

            sb.Saturation += amount;
            if(sb.Saturation > 360)
            {
                sb.Saturation = 360;
            }
            if(sb.Saturation < 0)
            {
                sb.Saturation = 0;
            }

            return sb.ToColor();
        }

        public static Color[] GetRandomColorTriadics()
        {
            Color[] output = new Color[3];

            // Both arguments are int literals, so the int overload of Random.Range is chosen. The
            // hue is a whole degree from 0 to 359 even though it is stored in a float.
            float hue = Random.Range(0, 360);
            // The two extra hues sit 120 and 240 degrees away, wrapped into 0–359. Example: hue
            // 250 gives hue1 10 and hue2 130.
            float hue1 = hue < 240 ? hue + 120 : hue - 240;
            float hue2 = hue < 120 ? hue + 240 : hue - 120;
            // Dividing by 360f maps the hue back to HSVToRGB's 0–1 range, with full saturation and
            // value.
            output[0] = Color.HSVToRGB(hue / 360f, 1, 1);
            output[1] = Color.HSVToRGB(hue1 / 360f, 1, 1);
            output[2] = Color.HSVToRGB(hue2 / 360f, 1, 1);

            return output;
        }

        public static HSB[] GetRandomHSBTriadics()
        {
            HSB[] output = new HSB[3];

            int hue = (int)Random.Range(0, 360);
            int hue1 = hue < 240 ? hue + 120 : hue - 240;
            int hue2 = hue < 120 ? hue + 240 : hue - 120;
            // A saturation and brightness of 360 are the maximum on HSB's scale, matching the 1, 1
            // used by the Color version.
            output[0] = new HSB(hue, 360, 360);
            output[1] = new HSB(hue1, 360, 360);
            output[2] = new HSB(hue2, 360, 360);

            return output;
        }

        public static Color[] GetRandomColorComplementaries()
        {
            Color[] output = new Color[2];

            float hue = Random.Range(0, 360);
            output[0] = Color.HSVToRGB(hue / 360f, 1, 1);
            // The partner colour goes through an HSB round trip, so its hue is truncated to a
            // whole degree.
            output[1] = GetComplementaryColor(output[0]);

            return output;
        }

        public static HSB[] GetRandomHSBComplementaries()
        {
            HSB[] output = new HSB[2];

            int hue = (int)Random.Range(0, 360);
            output[0] = new HSB(hue, 360, 360);
            output[1] = GetComplementaryHSB(output[0]);

            return output;
        }

        public static Color GetComplementaryColor(Color color)
        {
            HSB comp = new HSB(color);

            // Hues above 180 lose 180 and the rest gain 180. Example: 200 becomes 20 and 90
            // becomes 270. Exactly 180 becomes 360, not 0.
            comp.Hue = comp.Hue > 180 ? comp.Hue - 180 : comp.Hue + 180;

            return comp.ToColor();
        }

        /// <summary>
        /// comp is a copy of the caller's struct, so changing its Hue here has no effect outside
        /// this method.
        /// </summary>
        public static Color GetComplementaryColor(HSB comp)
        {
            comp.Hue = comp.Hue > 180 ? comp.Hue - 180 : comp.Hue + 180;

            return comp.ToColor();
        }

        public static HSB GetComplementaryHSB(Color color)
        {
            HSB comp = new HSB(color);

            comp.Hue = comp.Hue > 180 ? comp.Hue - 180 : comp.Hue + 180;

            return comp;
        }

        public static HSB GetComplementaryHSB(HSB comp)
        {
            comp.Hue = comp.Hue > 180 ? comp.Hue - 180 : comp.Hue + 180;

            return comp;
        }

        public static Color[] GetSplitComplementaryColor(Color color)
        {
            HSB comp = GetComplementaryHSB(color);

            HSB[] output = new HSB[2];
            // Both array slots receive independent copies of the struct, so each can get its own
            // hue without touching comp.
            output[0] = comp;
            output[1] = comp;

            // Both hues are 30 degrees either side of the complement, wrapped into range. Example:
            // complement 200 gives 230 and 170; complement 340 gives 10 and 310.
            output[0].Hue = comp.Hue > 330 ? comp.Hue - 330 : comp.Hue + 30;
            output[1].Hue = comp.Hue < 30 ? comp.Hue + 330 : comp.Hue - 30;

            Color[] outputColors = new Color[2];

            outputColors[0] = output[0].ToColor();
            outputColors[1] = output[1].ToColor();

            return outputColors;
        }

        public static Color[] GetSplitComplementaryColor(HSB comp)
        {
            comp = GetComplementaryHSB(comp);

            HSB[] output = new HSB[2];
            output[0] = comp;
            output[1] = comp;

            output[0].Hue = comp.Hue > 330 ? comp.Hue - 330 : comp.Hue + 30;
            output[1].Hue = comp.Hue < 30 ? comp.Hue + 330 : comp.Hue - 30;

            Color[] outputColors = new Color[2];

            outputColors[0] = output[0].ToColor();
            outputColors[1] = output[1].ToColor();

            return outputColors;
        }

        public static HSB[] GetSplitComplementaryHSB(Color color)
        {
            HSB comp = GetComplementaryHSB(color);

            HSB[] output = new HSB[2];
            output[0] = comp;
            output[1] = comp;

            output[0].Hue = comp.Hue > 330 ? comp.Hue - 330 : comp.Hue + 30;
            output[1].Hue = comp.Hue < 30 ? comp.Hue + 330 : comp.Hue - 30;

            return output;
        }

        public static HSB[] GetSplitComplementaryHSB(HSB comp)
        {
            comp = GetComplementaryHSB(comp);

            HSB[] output = new HSB[2];
            output[0] = comp;
            output[1] = comp;

            output[0].Hue = comp.Hue > 330 ? comp.Hue - 330 : comp.Hue + 30;
            output[1].Hue = comp.Hue < 30 ? comp.Hue + 330 : comp.Hue - 30;

            return output;
        }

        public static Color[] GetAnalogousColor(Color color)
        {
            HSB comp = new HSB(color);

            HSB[] output = new HSB[2];
            output[0] = comp;
            output[1] = comp;

            // This uses the same ±30 spread as the split-complementary helpers, but around the
            // original hue. Example: hue 10 gives 40 and 340.
            output[0].Hue = comp.Hue > 330 ? comp.Hue - 330 : comp.Hue + 30;
            output[1].Hue = comp.Hue < 30 ? comp.Hue + 330 : comp.Hue - 30;

            Color[] outputColors = new Color[2];

            outputColors[0] = output[0].ToColor();
            outputColors[1] = output[1].ToColor();

            return outputColors;
        }

        public static Color[] GetAnalogousColor(HSB comp)
        {
            HSB[] output = new HSB[2];
            output[0] = comp;
            output[1] = comp;

            output[0].Hue = comp.Hue > 330 ? comp.Hue - 330 : comp.Hue + 30;
            output[1].Hue = comp.Hue < 30 ? comp.Hue + 330 : comp.Hue - 30;

            Color[] outputColors = new Color[2];

            outputColors[0] = output[0].ToColor();
            outputColors[1] = output[1].ToColor();

            return outputColors;
        }

        public static HSB[] GetAnalogousHSB(Color color)
        {
            HSB comp = new HSB(color);

            HSB[] output = new HSB[2];
            output[0] = comp;
            output[1] = comp;

            output[0].Hue = comp.Hue > 330 ? comp.Hue - 330 : comp.Hue + 30;
            output[1].Hue = comp.Hue < 30 ? comp.Hue + 330 : comp.Hue - 30;

            return output;
        }

        public static HSB[] GetAnalogousHSB(HSB comp)
        {
            HSB[] output = new HSB[2];
            output[0] = comp;
            output[1] = comp;

            output[0].Hue = comp.Hue > 330 ? comp.Hue - 330 : comp.Hue + 30;
            output[1].Hue = comp.Hue < 30 ? comp.Hue + 330 : comp.Hue - 30;

            return output;
        }
    }

    /// <summary>
    /// All three fields share a 0–360 integer scale, so Saturation 360 means fully saturated.
    /// </summary>
    public struct HSB
    {
        public int Hue;
        public int Saturation;
        public int Brightness;


        public HSB(int h, int s, int b)
        {
            this.Hue = h;
            this.Saturation = s;
            this.Brightness = b;
        }

        /// <summary>
        /// RGBToHSV gives components in 0–1. Each is scaled by 360 and truncated, so 0.999 becomes
        /// 359.
        /// </summary>
        public HSB(Color color)
        {
            float h, s, b;
            Color.RGBToHSV(color, out h, out s, out b);

            Hue = (int)(h * 360);
            Saturation = (int)(s * 360);
            Brightness = (int)(b * 360);
        }

        /// <summary>
        /// Each field is divided by 360f, so a Hue of 360 reaches HSVToRGB as exactly 1.
        /// </summary>
        public Color ToColor()
        {
            return Color.HSVToRGB(Hue / 360f, Saturation / 360f, Brightness / 360f);
        }
    }
}
