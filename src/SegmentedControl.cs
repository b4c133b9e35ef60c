/*
 * Builds a row or column of buttons in which one option at a time is marked selected. Build makes
 * one Button per option, keyed by its value, then applies the initial value; a click calls Select,
 * which ignores the current value, restyles through SetValue and then reports the new value
 * through onChange. Calling SetValue directly restyles without onChange, so code can change the
 * choice silently.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;

public class SegmentedControl
{
    public class Option
    {
        public string value;
        public string label;
        public Texture2D icon;
        public string tooltip;
        public bool separatorBefore;
    }

    public Action<string> onChange;
    /// <summary>
    /// These two flags are read only inside Build, so they must be set before calling it.
    /// </summary>
    public bool vertical;
    public bool useBrandForeground;

    readonly UIThemeController theme;
    /// <summary>
    /// Keyed by option value; a repeated value replaces the earlier map entry, while both buttons
    /// stay in the tree.
    /// </summary>
    readonly Dictionary<string, Button> buttons = new Dictionary<string, Button>();
    readonly Dictionary<string, VisualElement> icons = new Dictionary<string, VisualElement>();
    string value;

    public string Value { get { return value; } }

    public SegmentedControl(UIThemeController theme)
    {
        this.theme = theme;
    }

    public VisualElement Build(List<Option> options, string initialValue)
    {
        var root = new VisualElement();
        root.AddToClassList("segmented");
        root.style.flexDirection = vertical ? FlexDirection.Column : FlexDirection.Row;
        foreach (var o in options)
        {
            if (o.separatorBefore)
            {
                var sep = new VisualElement();
                sep.AddToClassList("segmented-separator");
                root.Add(sep);
            }
            // Taken at build time, so the click closure and the map keys use the value as it was
            // when built.
            string v = o.value;
            var b = new Button(() => Select(v)) { text = o.label ?? "", tooltip = o.tooltip };
            b.AddToClassList("segmented-item");
            if (o.icon != null)
            {
                var icon = new VisualElement();
                icon.AddToClassList("segmented-icon");
                icon.style.backgroundImage = o.icon;
                if (useBrandForeground) icon.AddToClassList("segmented-icon--brand");
                b.Add(icon);
                icons[v] = icon;
            }
            buttons[v] = b;
            root.Add(b);
        }
        // Marks the initial option without firing onChange; a value matching no option leaves
        // every button unselected.
        SetValue(initialValue);
        return root;
    }

    public VisualElement GetOptionIcon(string v)
    {
        VisualElement icon;
        // The null check matters because Dictionary.TryGetValue throws on a null key; options
        // without an icon also give null.
        return v != null && icons.TryGetValue(v, out icon) ? icon : null;
    }

    public void SetValue(string v)
    {
        value = v;
        foreach (var kv in buttons)
        {
            bool on = kv.Key == v;
            kv.Value.EnableInClassList("segmented-item--selected", on);
            // The selected button takes the theme accent as its text colour; the others, or all
            // when no theme is given, drop the inline colour and fall back to the stylesheet.
            kv.Value.style.color = on && theme != null ? new StyleColor(theme.GetAccent()) : new StyleColor(StyleKeyword.Null);
        }
    }

    void Select(string v)
    {
        // Clicking the option already chosen does nothing, so onChange fires only on a real
        // change.
        if (v == value) return;
        SetValue(v);
        if (onChange != null) onChange(v);
    }
}
