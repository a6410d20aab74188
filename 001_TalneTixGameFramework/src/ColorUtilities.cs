using System;
using Microsoft.Xna.Framework;

namespace TalneTix.GameFramework
{
    public static class ColorUtilities
    {
        /// <summary>
        /// Converts an HSV color value to its Vector4 RGB equivalent.
        /// </summary>
        /// <param name="h">The hue [0, 1].</param>
        /// <param name="s">The saturation [0, 1].</param>
        /// <param name="v">The value (brightness) [0, 1].</param>
        /// <returns>A Vector4 containing the RGB equivalent to the given HSV
        /// value with alpha 1.</returns>
        public static Vector4 HsvToRgb(float h, float s, float v)
        {
            float r, g, b;

            // Any v at or below 0 gives black whatever h and s are, and any s at or below 0 gives
            // a grey of brightness v.
            if (v <= 0f)
            {
                r = 0f;
                g = 0f;
                b = 0f;
            }
            else if (s <= 0f)
            {
                r = v;
                g = v;
                b = v;
            }
            else
            {
                // i picks the sixth of the hue circle and f is the position within it. For
                // example, h = 0.25 gives hf = 1.5, i = 1, f = 0.5, and with s = v = 1 that is r =
                // 0.5, g = 1, b = 0.
                float hf = h * 6f;
                int i = (int)(Math.Floor(hf));
                float f = hf - i;
                float pv = v * (1f - s);
                float qv = v * (1f - s * f);
                float tv = v * (1f - s * (1f - f));
                switch (i)
                {
                    // RGB is red.
                    case 0:
                        r = v;
                        g = tv;
                        b = pv;
                        break;
                    // RGB is yellow.
                    case 1:
                        r = qv;
                        g = v;
                        b = pv;
                        break;
                    // RGB is green.
                    case 2:
                        r = pv;
                        g = v;
                        b = tv;
                        break;
                    // RGB is cyan.
                    case 3:
                        r = pv;
                        g = qv;
                        b = v;
                        break;
                    // RGB is blue.
                    case 4:
                        r = tv;
                        g = pv;
                        b = v;
                        break;
                    // RGB is magenta.
                    case 5:
                        r = v;
                        g = pv;
                        b = qv;
                        break;
                    // RGB is red, for h = 1.
                    case 6:
                        r = v;
                        g = tv;
                        b = pv;
                        break;
                    // RGB is magenta-red, for slightly negative h.
                    case -1:
                        r = v;
                        g = pv;
                        b = qv;
                        break;
                    // Hues outside roughly [-1/6, 7/6) end up here and produce a grey of
                    // brightness v.
                    default:
                        r = v;
                        g = v;
                        b = v;
                        break;
                }
            }

            // Clamping keeps out-of-range s or v from producing channels outside [0, 1]; for
            // instance, s above 1 makes pv negative.
            r = MathHelper.Clamp(r, 0f, 1f);
            g = MathHelper.Clamp(g, 0f, 1f);
            b = MathHelper.Clamp(b, 0f, 1f);
            return new Vector4(r, g, b, 1f);
        }
    }
}
