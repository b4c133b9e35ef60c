/*
 * Binds an On/Off segmented control to a WireframeOverlay in both directions: picks in the control
 * request the overlay state, and the overlay's change event updates the control's selection.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;

public class WireframeSettingsPanel : MonoBehaviour
{
    public WireframeOverlay overlay;
    public UIThemeController theme;

    private SegmentedControl seg;
    private bool wireOn;

    public void Initialize(UIDocument doc, WireframeOverlay wireframeOverlay)
    {
        overlay = wireframeOverlay;
        var root = doc.rootVisualElement;

        if (theme == null)
            theme = FindObjectOfType<UIThemeController>(true);

        // Starts with the overlay requested off, even when no holder element is found.
        wireOn = false;
        Apply(wireOn);

        var holder = root.Q("wireframe-seg");
        // Returning here also skips subscribing to overlay changes.
        if (holder == null) return;

        seg = new SegmentedControl(theme);
        seg.onChange = v => Set(v == "on");
        holder.Add(seg.Build(new List<SegmentedControl.Option>
        {
            new SegmentedControl.Option { value = "on", label = "On" },
            new SegmentedControl.Option { value = "off", label = "Off" },
        }, wireOn ? "on" : "off"));

        if (overlay != null)
            overlay.OnEnabledChanged += OnExternalChange;
    }

    /// <summary>
    /// Detaches the handler so the overlay no longer calls back into a destroyed panel.
    /// </summary>
    private void OnDestroy()
    {
        if (overlay != null)
            overlay.OnEnabledChanged -= OnExternalChange;
    }

    private void OnExternalChange(bool on)
    {
        wireOn = on;
        // Updates only the control and the flag; it does not request the overlay again.
        if (seg != null) seg.SetValue(on ? "on" : "off");
    }

    private void Set(bool on)
    {
        wireOn = on;
        Apply(on);
    }

    private void Apply(bool on)
    {
        if (overlay != null)
            overlay.RequestEnable(on);
    }
}
