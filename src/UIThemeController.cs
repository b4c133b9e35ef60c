/*
 * Resolves the accent colour and applies it to button text; GetAccent reads the saved hue,
 * saturation and value on each call.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class UIThemeController : MonoBehaviour
{
    public Color defaultAccent = new Color(1f, 0.55f, 0.1f);

    // The interface colour the user chose, else the default accent.
    public Color GetAccent()
    {
        if (!UserPreferences.HasInterfaceColor()) return defaultAccent;
        return Color.HSVToRGB(UserPreferences.GetTintHue(0f), UserPreferences.GetTintSaturation(0f), UserPreferences.GetTintValue(1f));
    }

    public void SetAccentText(Button button, bool on)
    {
        if (button == null) return;
        // StyleKeyword.Null removes the inline colour, so the stylesheet's text colour applies
        // again.
        button.style.color = on ? new StyleColor(GetAccent()) : new StyleColor(StyleKeyword.Null);
    }
}
