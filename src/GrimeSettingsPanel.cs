/*
 * Initialize builds the section's controls in code under section-grime: six sliders, a colour
 * field and the Dirt All button. Each control starts from the baker's current value and writes
 * back to the baker on change. Nothing is built when the section or baker is missing, though
 * dirtTool is still stored, so DirtAll can still report.
 */
using System;
using UnityEngine;
using UnityEngine.UIElements;

/// <summary>
/// The Dirt section: the baker's settings (the ones DirtToolController.LoadPreferences restores,
/// each kept in UserPreferences as it changes) and Dirt All, which bakes grime over the whole
/// model into the active layer.
/// </summary>
public class GrimeSettingsPanel : MonoBehaviour
{
    DirtBaker baker;
    DirtToolController dirtTool;

    public void Initialize(UIDocument doc, DirtBaker dirtBaker, DirtToolController dirtToolController)
    {
        baker = dirtBaker;
        dirtTool = dirtToolController;
        // A missing document or root gives a null section, which the next check turns into an
        // early return.
        var section = doc != null && doc.rootVisualElement != null ? doc.rootVisualElement.Q("section-grime") : null;
        if (section == null || baker == null) return;
        section.Add(new Label("Dirt"));
        section.Add(Row("dirt-reach-slider", "Reach", 0.01f, 0.5f, baker.reachFraction, v => { baker.reachFraction = v; UserPreferences.SaveDirtReach(v); }));
        section.Add(Row("dirt-amount-slider", "Amount", 0f, 1f, baker.amount, v => { baker.amount = v; UserPreferences.SaveDirtAmount(v); }));
        section.Add(Row("dirt-tightness-slider", "Tightness", 0.2f, 4f, baker.tightness, v => { baker.tightness = v; UserPreferences.SaveDirtTightness(v); }));
        section.Add(Row("dirt-grunge-slider", "Grunge", 0f, 1f, baker.grunge, v => { baker.grunge = v; UserPreferences.SaveDirtGrunge(v); }));
        section.Add(Row("dirt-grain-slider", "Grain", 0f, 1f, baker.grainScale, v => { baker.grainScale = v; UserPreferences.SaveDirtGrain(v); }));
        section.Add(Row("dirt-edge-angle-slider", "Edge Angle", 180f, 340f, baker.convexAngleLimit, v => { baker.convexAngleLimit = v; UserPreferences.SaveDirtEdgeAngle(v); }));
        // isDelayed fires the callback only when editing ends, as on Enter or focus loss, not on
        // each keystroke.
        var color = new TextField("Color") { name = "dirt-color-field", isDelayed = true };
        // Shown as #RRGGBB, so the colour's alpha is not part of the text.
        color.SetValueWithoutNotify("#" + ColorUtility.ToHtmlStringRGB(baker.dirtColor));
        color.RegisterValueChangedCallback(e =>
        {
            // Unparseable text is ignored and leaves the baker and preferences unchanged, though
            // the field keeps the typed text. "#8a6b4c" or a colour name such as "red" parses.
            if (!ColorUtility.TryParseHtmlString(e.newValue, out Color c)) return;
            baker.dirtColor = c;
            UserPreferences.SaveDirtColor(c);
        });
        section.Add(color);
        section.Add(new Button(DirtAll) { name = "dirt-all-btn", text = "Dirt All" });
    }

    /// <summary>
    /// The starting value is set without notify, so building the panel calls no setter and saves
    /// nothing to preferences.
    /// </summary>
    static Slider Row(string name, string label, float low, float high, float value, Action<float> set)
    {
        var slider = new Slider(label, low, high) { name = name };
        slider.SetValueWithoutNotify(value);
        slider.RegisterValueChangedCallback(e => set(e.newValue));
        return slider;
    }

    // Bakes grime into the active layer; the overwrite is one undo step.
    public void DirtAll()
    {
        // Short-circuits: with no baker, BakeDirtAll is never called and done is false, which
        // gives the "nothing to grime" message.
        bool done = baker != null && baker.BakeDirtAll();
        // The message shows only when both the dirt tool and its status bar are present.
        if (dirtTool != null && dirtTool.statusBar != null)
            dirtTool.statusBar.SetStatus(done ? "Dirt All: grime baked into the active layer - Undo takes it back."
                : "Dirt All: nothing to grime - load a model with a paint layer first.");
    }
}
