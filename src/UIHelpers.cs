using UnityEngine;


/// <summary>
/// Utility class for making NGUI simpler in many ways.
/// </summary>
public static class UIHelpers {

    // A UIButton transition that maintains alpha state for whatever reason.
    public static void SetColor(this UIButton button, Color color, Color highlight, bool matchStates = false, bool maintainAlpha = true)
    {
        // With maintainAlpha, each state keeps its current alpha and only the RGB changes.
        button.defaultColor = maintainAlpha ? new Color(color.r, color.g, color.b, button.defaultColor.a):color;

        if (!matchStates)
        {
            button.hover = maintainAlpha ? new Color(highlight.r, highlight.g, highlight.b, button.hover.a) : highlight; 
            button.pressed = maintainAlpha ? new Color(highlight.r, highlight.g, highlight.b, button.pressed.a) : highlight; 
            button.disabledColor = maintainAlpha ? new Color(highlight.r, highlight.g, highlight.b, button.disabledColor.a) : highlight;
        }
        else
        {
            button.hover = maintainAlpha ? new Color(color.r, color.g, color.b, button.hover.a) : color; 
            button.pressed = maintainAlpha ? new Color(color.r, color.g, color.b, button.pressed.a) : color;
            // The disabled state always gets the highlight colour, whether or not matchStates is
            // set.
            button.disabledColor = maintainAlpha ? new Color(highlight.r, highlight.g, highlight.b, button.disabledColor.a) : highlight;
        }
    }

    // Swaps the default and disabled states for lazy programmers like myself.
    public static void SwapDefaultAndDisabled(this UIButton button)
    {
        Color oldDefault = button.defaultColor;
        Color oldDisabled = button.disabledColor;
        button.defaultColor = oldDisabled;
        button.disabledColor = oldDefault;
    }
}
