/*
 * Turns a configuration string into a Color: a "$" prefix means hexadecimal, a plain integer is
 * decimal, and both go through Win32.ColorToRGB and ColorTranslator.FromOle; otherwise the text is
 * treated as a color name.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Braletor.Common
{
    public class ColorHelper
    {
        public static Color FromConfigValue(string configValue)
        {
            int clr = 0;

            if (configValue.StartsWith("$"))
            {
                // For example "$FF" parses to 255; invalid hex digits make int.Parse throw.
                clr = int.Parse(configValue.TrimStart('$'), System.Globalization.NumberStyles.HexNumber);
                clr = Win32.ColorToRGB(clr);
                return ColorTranslator.FromOle(clr);
            }
            else if (int.TryParse(configValue, out clr))
            {
                clr = Win32.ColorToRGB(clr);
                return ColorTranslator.FromOle(clr);
            }
            else if (configValue.StartsWith("cl"))
            {
                if (string.Compare(configValue, "clInfoBk", true) == 0)
                {
                    return SystemColors.Info;
                }

                // Drops the "cl" prefix, so "clRed" looks up "Red".
                Color c = Color.FromName(configValue.Substring(2));
                return c;
            }
            else
            {
                return Color.FromName(configValue);
            }
        }

    }
}
