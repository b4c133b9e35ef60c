/*
 * Initialize builds the window once. It reuses buttons the document already has by name and
 * creates any that are missing. The window element is the Clear button's parent, or a new element
 * added to the root. Each section's button runs its check through the diagnosis controller. The
 * controller's count and density-range events refresh the labels beside the chips.
 */
using System;
using UnityEngine;
using UnityEngine.UIElements;

/// <summary>
/// The Diagnostic Paint window: one section per DiagnosisKeyEntries block (title, caution,
/// summary, detail, colour chips) holding that check's button, which runs the check, and Clear.
/// Hidden until opened; the last counts show beside their chips.
/// </summary>
public class DiagnosisKeyWindow : ToggledWindow
{
    public PaintDiagnosisController diagnosis;
    /// <summary>
    /// Indexed by issue kind cast to int; if two swatches share a kind, the label created last is
    /// the one updated.
    /// </summary>
    readonly Label[] countLabels = new Label[PaintIssueColors.Count];
    Label rangeLabel;

    public void Initialize(UIDocument doc)
    {
        // Returns early once window is set, so a second call adds no duplicate sections or
        // handlers.
        if (doc == null || doc.rootVisualElement == null || window != null) return;
        var root = doc.rootVisualElement;
        var clear = root.Q<Button>("diagnosis-clear-btn") ?? new Button { name = "diagnosis-clear-btn", text = "Clear Diagnosis" };
        // The Clear button's container becomes the window, so an element laid out in the document
        // is filled in place instead of being replaced.
        window = clear.parent ?? new VisualElement();
        if (window.parent == null) root.Add(window);
        window.name = "diagnosis-key-window";
        window.Add(new Button(() => SetOpen(false)) { text = "Close" });
        foreach (var block in DiagnosisKeyEntries.Build())
        {
            var section = new VisualElement();
            section.Add(new Label(block.title));
            if (block.caution != null) section.Add(new Label(block.caution));
            section.Add(new Label(block.summary));
            foreach (var swatch in block.swatches)
            {
                var row = new VisualElement();
                row.style.flexDirection = FlexDirection.Row;
                row.Add(Chip(PaintIssueColors.For(swatch.kind)));
                row.Add(countLabels[(int)swatch.kind] = new Label(""));
                row.Add(new Label(swatch.meaning));
                section.Add(row);
            }
            if (block.isRamp)
            {
                var ramp = new VisualElement();
                ramp.style.flexDirection = FlexDirection.Row;
                // Shows the density ramp's bands 0 to 7 as chips.
                for (int band = 0; band < 8; band++) ramp.Add(Chip(PaintDensityRamp.Band(band)));
                ramp.Add(rangeLabel = new Label(""));
                section.Add(ramp);
            }
            section.Add(new Label(block.detail));
            // A named button already in the document gets the handler; otherwise a new button
            // titled after the block is made.
            var button = root.Q<Button>(block.buttonName) ?? new Button { name = block.buttonName, text = block.title };
            // Each button gets its own closure over this block's action.
            button.clicked += RunFor(block.action);
            section.Add(button);
            window.Add(section);
        }
        // The controller is looked up when the button is clicked, so one assigned after Initialize
        // still works.
        clear.clicked += () => { if (diagnosis != null) diagnosis.RunClear(); };
        // Adding the Clear button again moves it after the sections.
        window.Add(clear);
        var keyButton = root.Q<Button>("diagnosis-key-btn");
        if (keyButton != null) keyButton.clicked += Open;
        if (diagnosis != null)
        {
            // These events are wired only if the controller is set before Initialize; one assigned
            // later shows no counts or range.
            diagnosis.OnCounts += ShowCounts;
            // Example: min 1.234 and max 5 give "1.23 to 5 texels per unit". A max of 0 or less
            // clears the label.
            diagnosis.OnDensityRange += (min, max) => rangeLabel.text = max > 0f ? min.ToString("0.##") + " to " + max.ToString("0.##") + " texels per unit" : "";
        }
        // Makes the window's shown state match isOpen once it is built.
        SetOpen(isOpen);
    }

    public void Open() { SetOpen(true); }

    /// <summary>
    /// The switch runs at click time; an action with no case does nothing.
    /// </summary>
    Action RunFor(DiagnosisKeyEntries.Action action)
    {
        return () =>
        {
            if (diagnosis == null) return;
            switch (action)
            {
                case DiagnosisKeyEntries.Action.Issues: diagnosis.RunPaintIssues(); break;
                case DiagnosisKeyEntries.Action.Hidden: diagnosis.RunPaintHidden(); break;
                case DiagnosisKeyEntries.Action.Unlit: diagnosis.RunPaintUnlit(); break;
                case DiagnosisKeyEntries.Action.Unpainted: diagnosis.RunPaintUnpainted(); break;
                case DiagnosisKeyEntries.Action.Density: diagnosis.RunPaintTexelDensity(); break;
                case DiagnosisKeyEntries.Action.FlippedNormals: diagnosis.RunPaintFlippedNormals(); break;
                case DiagnosisKeyEntries.Action.OneSided: diagnosis.RunPaintOneSided(); break;
            }
        };
    }

    /// <summary>
    /// Walks only as far as the shorter of the labels and the counts; a zero count clears its label
    /// rather than showing 0.
    /// </summary>
    void ShowCounts(int[] counts)
    {
        for (int k = 0; k < countLabels.Length && k < counts.Length; k++)
            if (countLabels[k] != null) countLabels[k].text = counts[k] > 0 ? counts[k].ToString() : "";
    }

    /// <summary>
    /// A 14×14 square filled with the given colour.
    /// </summary>
    static VisualElement Chip(Color color)
    {
        var chip = new VisualElement();
        chip.style.width = 14;
        chip.style.height = 14;
        chip.style.backgroundColor = color;
        return chip;
    }
}
