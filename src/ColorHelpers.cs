/*
 * Color extensions that copy a color with a new alpha, invert a color in place, and parse a
 * "#RRGGBB" string.
 */
using UnityEngine;
using System.Globalization;

public static class ColorHelpers
{
    public static Color WithAlpha(this Color color, float alpha)
    {
        var newColor = new Color(color.r, color.g, color.b, alpha);
        return newColor;
    }

    public static void Invert(this ref Color color, bool invertAlpha = false)
    {
        // Because this is a ref extension, the caller's variable is replaced. Alpha is kept unless
        // invertAlpha is true.
        color = new Color(1.0f - color.r, 1.0f - color.g, 1.0f - color.b, invertAlpha ? 1.0f - color.a : color.a);
    }

    public static Color HexToColor(this string _hex)
    {
        // Starting at index 1 skips the leading character, so "#FF8000" gives R=255, G=128, B=0.
        // Alpha is always 255.
        byte R = byte.Parse(_hex.Substring(1, 2), NumberStyles.HexNumber);
        byte G = byte.Parse(_hex.Substring(3, 2), NumberStyles.HexNumber);
        byte B = byte.Parse(_hex.Substring(5, 2), NumberStyles.HexNumber);
        return new Color32(R, G, B, 255);
    }
}
