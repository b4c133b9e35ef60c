/*
 * Gives a Toggle the checkbox-toggle style and keeps its checked class and text colour in step
 * with its value. Attach refreshes once and again on every change. A checked toggle takes the
 * theme accent, and otherwise the inline colour is reset so the stylesheet applies.
 */
using UnityEngine.UIElements;

public static class CheckboxToggle
{
    public static void Attach(Toggle toggle, UIThemeController theme)
    {
        if (toggle == null) return;
        toggle.AddToClassList("checkbox-toggle");
        toggle.RegisterValueChangedCallback(e => Refresh(toggle, theme));
        Refresh(toggle, theme);
    }

    public static void Refresh(Toggle toggle, UIThemeController theme)
    {
        if (toggle == null) return;
        toggle.EnableInClassList("checkbox-toggle--checked", toggle.value);
        toggle.style.color = toggle.value && theme != null ? new StyleColor(theme.GetAccent()) : new StyleColor(StyleKeyword.Null);
    }
}
