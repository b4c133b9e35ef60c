using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using XDPaint;
using Debug = UnityEngine.Debug;
using Color = UnityEngine.Color;

/// <summary>
/// PAINT DIAGNOSIS - scans the loaded model for problems and paints the
/// result onto a paint layer called "Diagnosis": the whole model white,
/// with the problem polygons in their issue colours on top.
///
///   Paint Issues - runs every cheap geometry check at once.
///   Paint Flipped Normals / Paint One-Sided Polygons - one issue kind each.
///   Paint Hidden / Paint Unlit - asynchronous scans; the same button
///   cancels a running scan.
///   Paint Unpainted - polygons no paint layer has reached.
///   Paint Texel Density - paints each polygon in the colour of its band.
///
///   Clear - paints the Diagnosis layer back to pure white and removes the
///   mesh markings.
/// </summary>
public class PaintDiagnosisController : MonoBehaviour
{
    public const string DiagnosisLayerName = "Diagnosis";

    public LayerManager layerManager;
    public PaintEngine paintEngine;
    public ModelOpacityController opacity;
    public StatusBarController statusBar;
    public PaintIssueScanner issueScanner;
    public PaintHiddenScanner hiddenScanner;
    /// <summary>The "Paint Unlit" scanner: faces the assumed lights cannot reach.</summary>
    public PaintUnlitScanner unlitScanner;
    /// <summary>The "Paint Unpainted" scanner: faces no paint layer has ever reached.</summary>
    public PaintUnpaintedScanner unpaintedScanner;
    /// <summary>The "Paint Texel Density" scanner: how much image each polygon is given.</summary>
    public PaintTexelDensityScanner densityScanner;

    /// <summary>
    /// Shows the issues on the mesh itself, not just on the paint layer.
    /// When it isn't wired the colours still go onto the Diagnosis layer.
    /// </summary>
    public DiagnosisMeshOverlay meshOverlay;

    /// <summary>
    /// Source of the loaded model, used to find paintable renderers when no
    /// paint manager is active.
    /// </summary>
    public ModelImporter modelImporter;

    /// <summary>Issue counts of the last diagnosis, indexed by issue kind.</summary>
    public event Action<int[]> OnCounts;

    /// <summary>True while the hidden or unlit scan is running.</summary>
    public bool Busy
    {
        get
        {
            // Null scanners count as idle, so a missing scanner never blocks the other tools.
            return (hiddenScanner != null && hiddenScanner.running) ||
                   (unlitScanner != null && unlitScanner.running);
        }
    }

    private void OnEnable()
    {
        Subscribe();
    }

    private void OnDisable()
    {
        if (hiddenScanner != null) hiddenScanner.OnComplete -= HandleHiddenComplete;
        if (unlitScanner != null) unlitScanner.OnComplete -= HandleUnlitComplete;
    }

    public void Initialize()
    {
        Subscribe();
    }

    private void Subscribe()
    {
        if (hiddenScanner != null)
        {
            // Removing before adding keeps exactly one subscription when both OnEnable and
            // Initialize run, so a finished scan is never delivered twice.
            hiddenScanner.OnComplete -= HandleHiddenComplete;
            hiddenScanner.OnComplete += HandleHiddenComplete;
        }
        if (unlitScanner != null)
        {
            unlitScanner.OnComplete -= HandleUnlitComplete;
            unlitScanner.OnComplete += HandleUnlitComplete;
        }
    }

    /// <summary>
    /// Paint Issues. Needs a model with paint layers like every other
    /// editor tool, because it writes into them.
    /// </summary>
    public void RunPaintIssues()
    {
        // The synchronous tools would repaint the same layer while an asynchronous scan is still
        // running, so they refuse to start.
        if (Busy)
        {
            Say("Another diagnosis scan is still running - wait for it to finish.");
            return;
        }

        // The Diagnosis layer is created inside the existing stack, so a model without paint
        // layers cannot be diagnosed.
        if (issueScanner == null || layerManager == null || !layerManager.HasLayers())
        {
            Say("Paint Issues needs a model with paint layers. Load a model first.");
            return;
        }

        Say("Paint Issues: checking every polygon...");
        var targets = issueScanner.Scan();
        var counts = Tally(targets);
        int total = Total(counts);

        // Checked after the scan, since lastMeshCount is only set by Scan; with zero meshes the
        // counts are all zero and there is nothing to paint.
        if (issueScanner.lastMeshCount == 0)
        {
            ClearCounts();
            Say("Paint Issues: no readable geometry to check.");
            return;
        }

        if (!EnsureDiagnosisLayer())
        {
            ClearCounts();
            Say(total == 0
                ? "Paint Issues: no problems found, but could not make a Diagnosis layer to show it on."
                : "Paint Issues found " + total + " polygons but could not make a Diagnosis layer.");
            return;
        }

        // The base must go down first: it skips the triangles about to be coloured, and PaintAll
        // then fills exactly those, so no triangle is painted twice.
        PaintCleanBase(targets, PaintIssueColors.PaintOrder);
        // Kinds are drawn in PaintIssueColors.PaintOrder, so where one triangle has several
        // issues, the kind later in that order is the colour left showing.
        PaintAll(targets, PaintIssueColors.PaintOrder);
        ShowMeshOverlay(targets);
        // Published after the paint completes, so the panel updates in step
        // with what's actually on screen.
        PublishCounts(counts);

        // The note is added to both the clean and the found message, so a skipped overlap check is
        // always reported.
        string overlapNote = issueScanner.lastOverlapSkipped
            ? "  (UV overlap check skipped - mesh too heavy)" : "";
        Say(total == 0
            ? "Paint Issues: no problems found on " + issueScanner.lastMeshCount +
              " mesh(es) - the model is painted white on the Diagnosis layer." + overlapNote
            : "Paint Issues: " + Describe(counts) + " painted on the Diagnosis layer, everything else white." + overlapNote +
              OverlayNote());
    }

    /// <summary>
    /// Paint Flipped Normals. One issue kind, so only flipped-facing polygons carry a
    /// colour and the rest of the model is painted white.
    /// </summary>
    public void RunPaintFlippedNormals()
    {
        RunSingleIssue(
            PaintIssueKind.FlippedNormal,
            "Paint Flipped Normals",
            "faces whose winding disagrees with their normals",
            "no face disagrees with its own normals (see the caution - this check cannot see anything on a mesh whose normals were rebuilt from its winding)");
    }

    /// <summary>
    /// Paint One-Sided Polygons. The same single-issue path as Paint Flipped Normals, on
    /// PaintIssueKind.NonManifold.
    /// </summary>
    public void RunPaintOneSided()
    {
        RunSingleIssue(
            PaintIssueKind.NonManifold,
            "Paint One-Sided Polygons",
            "polygons on a one-sided or shared edge",
            "every edge is shared by exactly two faces - the surface is closed");
    }

    /// <summary>
    /// The shared body of RunPaintFlippedNormals and RunPaintOneSided: scan,
    /// make the Diagnosis layer, wipe it back to white, paint THIS kind's
    /// triangles on top, and show the count. Only the issue kind and the
    /// wording differ between the two public wrappers.
    /// </summary>
    private void RunSingleIssue(PaintIssueKind kind, string label, string found, string clean)
    {
        if (Busy)
        {
            Say("Another diagnosis scan is still running - wait for it to finish.");
            return;
        }

        if (issueScanner == null || layerManager == null || !layerManager.HasLayers())
        {
            Say(label + " needs a model with paint layers. Load a model first.");
            return;
        }

        Say(label + ": checking every polygon...");
        var targets = issueScanner.Scan();
        var counts = Tally(targets);
        // Only this kind's count goes into the message, but every kind's count is published to the
        // panel.
        int count = counts[(int)kind];

        if (issueScanner.lastMeshCount == 0)
        {
            ClearCounts();
            Say(label + ": no readable geometry to check.");
            return;
        }

        if (!EnsureDiagnosisLayer())
        {
            ClearCounts();
            Say(label + " checked the model but could not make a Diagnosis layer to show it on.");
            return;
        }

        // A one-kind order makes the white base leave gaps only for this kind's triangles, so
        // triangles with other issues are painted white.
        var order = new PaintIssueKind[] { kind };
        PaintCleanBase(targets, order);
        PaintAll(targets, order);
        PublishCounts(counts);

        Say(count == 0
            ? label + ": " + clean + " - the model is painted white on the Diagnosis layer."
            : label + ": " + count + " " + found + ", marked " + PaintIssueColors.Label(kind).ToLower() +
              " on the Diagnosis layer.");
    }

    /// <summary>
    /// Clear. Paints the Diagnosis layer back to pure white and removes the
    /// mesh markings.
    /// </summary>
    public void RunClear()
    {
        if (Busy)
        {
            Say("A diagnosis scan is still running - wait for it to finish, then Clear.");
            return;
        }

        // Read before clearing, since Clear resets HasOverlays and the message needs to know what
        // was there.
        bool hadOverlay = meshOverlay != null && meshOverlay.HasOverlays;
        if (meshOverlay != null) meshOverlay.Clear();

        int index = DiagnosisLayerRule.Find(layerManager);
        bool hadLayer = false;
        if (index >= 0 && layerManager != null)
        {
            // The layer is revealed before the fill, so the whitened result can be seen even if
            // the layer was hidden.
            DiagnosisLayerRule.Reveal(layerManager, index);
            // This paints the whole layer at once rather than going polygon by polygon, so it
            // needs no scan targets.
            layerManager.FillLayer(index, DiagnosisCleanFill.CleanColor, opacity, transparentAlpha);
            hadLayer = true;
        }

        // Clear wipes whatever the scanner drew, so the stored counts no
        // longer describe anything. Publish zeros so the panel goes back to
        // its empty state.
        ClearCounts();

        if (hadLayer && hadOverlay)
            Say("Cleared: the Diagnosis layer is white again and the mesh markings are gone.");
        else if (hadLayer)
            Say("Cleared: the Diagnosis layer is white again. Delete the layer to remove it entirely.");
        else if (hadOverlay)
            Say("Cleared: the mesh markings are gone. There was no Diagnosis layer to whiten.");
        else
            Say("Nothing to clear - there is no Diagnosis layer and no mesh markings.");
    }

    /// <summary>Puts the scanned issues on the mesh overlay, when one is wired.</summary>
    private void ShowMeshOverlay(List<PaintIssueTarget> targets)
    {
        if (meshOverlay == null) return;
        meshOverlay.Show(targets);
    }

    /// <summary>Clears whatever the mesh overlay is showing, when one is wired.</summary>
    private void ClearMeshOverlay()
    {
        if (meshOverlay == null) return;
        meshOverlay.Clear();
    }

    /// <summary>
    /// The tail of the result message: whether the mesh carries markings,
    /// and how many of them could not be placed.
    /// </summary>
    private string OverlayNote()
    {
        // The note appears only when markings were actually placed; it stays empty when no overlay
        // is wired.
        if (meshOverlay == null || !meshOverlay.HasOverlays) return "";
        string note = "  Bad geometry and no-UV faces are marked ON THE MESH (they hold no paint) - Clear removes them.";
        if (meshOverlay.lastUnplaceable > 0)
            note += "  (" + meshOverlay.lastUnplaceable + " could not be placed - broken vertex positions.)";
        return note;
    }

    /// <summary>
    /// Paint Hidden. Asynchronous, so this only STARTS the scan, and the
    /// result lands in HandleHiddenComplete.
    /// </summary>
    public void RunPaintHidden()
    {
        // Unlike the synchronous tools, this does not test Busy first, so a press while this scan
        // runs reaches the cancel branch.
        if (hiddenScanner == null || layerManager == null || !layerManager.HasLayers())
        {
            Say("Paint Hidden needs a model with paint layers. Load a model first.");
            return;
        }

        // The same button cancels a running scan.
        if (hiddenScanner.running)
        {
            hiddenScanner.Cancel();
            Say("Paint Hidden: cancelling...");
            return;
        }

        if (Busy)
        {
            Say("Another diagnosis scan is still running - wait for it to finish.");
            return;
        }

        hiddenScanner.BeginScan();
    }

    /// <summary>
    /// Delivers a finished Paint Hidden scan: a white base with the hidden
    /// polygons painted on top.
    /// </summary>
    private void HandleHiddenComplete(List<PaintIssueTarget> targets, string message)
    {
        // The targets come from the scanner and are not checked for null here; Tally returns all
        // zeros when they are null.
        var counts = Tally(targets);
        int hidden = counts[(int)PaintIssueKind.Hidden];

        var order = new PaintIssueKind[] { PaintIssueKind.Hidden };
        // Called from the scanner's completion event, so the layer may have been deleted or the
        // model changed since BeginScan; it is checked again here.
        if (!EnsureDiagnosisLayer())
        {
            ClearCounts();
            Say(message + " Could not make a Diagnosis layer to mark them on.");
            return;
        }
        PaintCleanBase(targets, order);
        PaintAll(targets, order);
        // Published after the paint completes, so the panel updates in step
        // with what's actually on screen - the same rule RunPaintIssues follows.
        PublishCounts(counts);

        Say(hidden == 0
            ? message + " The model is painted white on the Diagnosis layer - every face can be seen."
            : message + " Marked black on the Diagnosis layer, everything reachable white.");
    }

    /// <summary>
    /// Paint Unlit. Asynchronous, the same as Paint Hidden - so this only
    /// STARTS the scan, and the result lands in HandleUnlitComplete.
    /// </summary>
    public void RunPaintUnlit()
    {
        if (unlitScanner == null || layerManager == null || !layerManager.HasLayers())
        {
            Say("Paint Unlit needs a model with paint layers. Load a model first.");
            return;
        }

        // The same button cancels a running scan.
        if (unlitScanner.running)
        {
            unlitScanner.Cancel();
            Say("Paint Unlit: cancelling...");
            return;
        }

        if (Busy)
        {
            Say("Another diagnosis scan is still running - wait for it to finish.");
            return;
        }

        unlitScanner.BeginScan();
    }

    /// <summary>
    /// Delivers a finished Paint Unlit scan: a white base with the unlit
    /// polygons painted on top.
    /// </summary>
    private void HandleUnlitComplete(List<PaintIssueTarget> targets, string message)
    {
        var counts = Tally(targets);
        int unlit = counts[(int)PaintIssueKind.Unlit];

        var order = new PaintIssueKind[] { PaintIssueKind.Unlit };
        if (!EnsureDiagnosisLayer())
        {
            ClearCounts();
            Say(message + " Could not make a Diagnosis layer to mark them on.");
            return;
        }
        PaintCleanBase(targets, order);
        PaintAll(targets, order);
        PublishCounts(counts);

        Say(unlit == 0
            ? message + " The model is painted white on the Diagnosis layer - light reaches all of it."
            : message + " Marked on the Diagnosis layer, everything lit white.");
    }

    /// <summary>
    /// Paint Unpainted. Reads the layer stack; when nothing has been painted
    /// yet it reports that rather than drawing.
    /// </summary>
    public void RunPaintUnpainted()
    {
        if (Busy)
        {
            Say("Another diagnosis scan is still running - wait for it to finish.");
            return;
        }

        if (unpaintedScanner == null || layerManager == null || !layerManager.HasLayers())
        {
            Say("Paint Unpainted needs a model with paint layers. Load a model first.");
            return;
        }

        Say("Paint Unpainted: reading the layer stack...");
        var targets = unpaintedScanner.Scan();
        var counts = Tally(targets);
        int unpainted = counts[(int)PaintIssueKind.Unpainted];

        // Zero counted layers means no paint exists yet, so every polygon would count as
        // unpainted; the result is reported instead of drawn.
        if (unpaintedScanner.lastLayersCounted == 0)
        {
            ClearCounts();
            Say("Paint Unpainted: nothing has been painted yet, so there is nothing to compare against.");
            return;
        }

        var order = new PaintIssueKind[] { PaintIssueKind.Unpainted };
        if (!EnsureDiagnosisLayer())
        {
            ClearCounts();
            Say(unpainted == 0
                ? "Paint Unpainted: every polygon has paint on it, but could not make a Diagnosis layer to show it on."
                : "Paint Unpainted found " + unpainted + " polygons but could not make a Diagnosis layer.");
            return;
        }

        PaintCleanBase(targets, order);
        PaintAll(targets, order);
        PublishCounts(counts);

        Say(unpainted == 0
            ? "Paint Unpainted: every polygon has paint on it - the model is painted white on the Diagnosis layer."
            : "Paint Unpainted: " + unpainted + " polygons have never been painted on. Marked in green, everything painted white.");
    }

    /// <summary>
    /// Paint Texel Density. Paints every measured polygon in the colour of
    /// its density band, and hands over the measured range for the panel.
    /// Undo recording is off while the layer is written.
    /// </summary>
    public void RunPaintTexelDensity()
    {
        if (Busy)
        {
            Say("Another diagnosis scan is still running - wait for it to finish.");
            return;
        }

        if (densityScanner == null || layerManager == null || !layerManager.HasLayers())
        {
            Say("Paint Texel Density needs a model with paint layers. Load a model first.");
            return;
        }

        Say("Paint Texel Density: measuring every polygon...");
        List<PaintDensityBands> bands = densityScanner.Scan();

        // Either check alone is enough to stop: an empty band list or a scan that measured no
        // polygon leaves nothing to colour.
        if (bands.Count == 0 || densityScanner.lastMeasured == 0)
        {
            ClearCounts();
            Say(densityScanner.lastNoCanvas
                ? "Paint Texel Density: no paint canvas to measure against on this model."
                : "Paint Texel Density: nothing measurable - the model has no UV area.");
            return;
        }

        if (!EnsureDiagnosisLayer())
        {
            ClearCounts();
            Say("Paint Texel Density measured the model but could not make a Diagnosis layer.");
            return;
        }

        // Undo recording is switched off only when an engine is wired; the finally block switches
        // it back on even if a fill throws.
        bool wasRecording = paintEngine != null;
        if (wasRecording)
            paintEngine.SetUndoRecordingEnabled(false);
        try
        {
            // The base skips every triangle that any band covers, so each measured triangle is
            // coloured only by PaintBands.
            PaintCleanBaseForBands(bands);
            PaintBands(bands);
        }
        finally
        {
            if (wasRecording)
                paintEngine.SetUndoRecordingEnabled(true);
        }

        // Published AFTER the paint, so the panel updates in step with what's
        // actually on the screen - the same rule RunPaintIssues follows. The
        // counts are all zero; the density range is the one this scan hands over.
        PublishCounts(new int[PaintIssueColors.Count]);
        PublishDensityRange(densityScanner.lastMinDensity, densityScanner.lastMaxDensity);

        string skippedNote = densityScanner.lastSkipped > 0
            ? "  (" + densityScanner.lastSkipped + " unmeasurable polygons left unpainted)" : "";
        Say("Paint Texel Density: " + densityScanner.lastMeasured + " polygons, " +
            Round(densityScanner.lastMinDensity) + " to " + Round(densityScanner.lastMaxDensity) +
            " texels per unit (blue low, red high)." + skippedNote);
    }

    /// <summary>
    /// Paints every measured polygon in the colour of its band, band by
    /// band over all eight bands.
    /// </summary>
    private void PaintBands(List<PaintDensityBands> bands)
    {
        // The same band count is used in PaintCleanBaseForBands and the two must match, or
        // triangles in a missing band get neither white nor colour.
        for (int band = 0; band < PaintDensityBands.BandCount; band++)
        {
            Color color = PaintDensityRamp.Band(band);
            for (int i = 0; i < bands.Count; i++)
            {
                PaintDensityBands component = bands[i];
                if (component == null || component.TriangleCount(band) == 0) continue;
                layerManager.FillComponentSolid(component.renderer, component.mesh,
                    component.TrianglesFor(band), color, opacity, transparentAlpha, false);
            }
        }
    }

    /// <summary>
    /// Lays the clean colour over every paintable renderer except the
    /// triangles its density bands cover - a renderer with no bands at all
    /// is painted whole.
    /// </summary>
    private void PaintCleanBaseForBands(List<PaintDensityBands> bands)
    {
        ClearMeshOverlay();
        if (layerManager == null) return;

        var entries = PaintDiagnosisTargets.Collect(paintEngine, modelImporter);
        if (entries == null || entries.Count == 0) return;

        var otherBands = new List<List<int>[]>();
        for (int i = 0; i < entries.Count; i++)
        {
            var entry = entries[i];
            if (entry == null || entry.renderer == null || entry.mesh == null) continue;

            // The list is reused for each entry, so it is cleared first; otherwise ranges from an
            // earlier renderer would leak into this renderer's complement.
            otherBands.Clear();
            var band = FindBands(bands, entry.renderer);
            // A renderer with no bands leaves the list empty, so the complement is the whole mesh
            // and it is painted white.
            if (band != null)
                for (int d = 0; d < PaintDensityBands.BandCount; d++)
                    otherBands.Add(band.TrianglesFor(d));

            // All submeshes are passed, so the white base covers every material slot and not only
            // the first.
            var rest = DiagnosisCleanFill.Complement(entry.mesh, entry.mesh.subMeshCount, otherBands);
            // A null complement means there is nothing left to whiten on this component.
            if (rest == null) continue;

            layerManager.FillComponentSolid(entry.renderer, entry.mesh, rest,
                DiagnosisCleanFill.CleanColor, opacity, transparentAlpha,
                false);
        }
    }

    /// <summary>The density scan that belongs to a renderer, or null.</summary>
    private static PaintDensityBands FindBands(List<PaintDensityBands> bands, Renderer rend)
    {
        if (bands == null) return null;
        for (int i = 0; i < bands.Count; i++)
        {
            if (bands[i] != null && bands[i].renderer == rend) return bands[i];
        }
        return null;
    }

    /// <summary>Tidy texel-density wording: whole numbers when the value is
    /// large, one decimal and then two as it shrinks.</summary>
    private static string Round(float v)
    {
        // For example, 1234.6 shows as "1235", 42.37 as "42.4" and 3.456 as "3.46".
        if (v >= 100f) return Mathf.RoundToInt(v).ToString();
        if (v >= 10f) return v.ToString("0.0");
        return v.ToString("0.00");
    }

    /// <summary>
    /// Makes sure there is a paint layer called "Diagnosis" to draw on,
    /// creating one if it doesn't exist.
    /// </summary>
    public bool EnsureDiagnosisLayer()
    {
        // Returns false when the layer can neither be found nor created; every caller then clears
        // the counts and stops without painting.
        return DiagnosisLayerRule.Ensure(layerManager);
    }

    /// <summary>
    /// Wipes the Diagnosis layer to the clean colour on every paintable
    /// component, except the triangles the given issue kinds will be drawn
    /// on, before the issue colours are drawn over it. Without this pass the
    /// layer would keep whatever it was last filled with.
    /// </summary>
    private void PaintCleanBase(List<PaintIssueTarget> marked, PaintIssueKind[] kinds)
    {
        // Anything on the mesh overlay now was drawn for a PREVIOUS run.
        ClearMeshOverlay();

        if (layerManager == null) return;

        var entries = PaintDiagnosisTargets.Collect(paintEngine, modelImporter);
        if (entries == null || entries.Count == 0) return;

        var markedRanges = new List<List<int>[]>();
        for (int i = 0; i < entries.Count; i++)
        {
            var entry = entries[i];
            if (entry == null || entry.renderer == null || entry.mesh == null) continue;

            // Every marked range for this component, one per issue kind.
            markedRanges.Clear();
            PaintIssueTarget target = FindTarget(marked, entry.renderer);
            // With no target for this renderer, markedRanges stays empty and the whole component
            // is painted white.
            if (target != null && kinds != null)
            {
                for (int k = 0; k < kinds.Length; k++)
                    markedRanges.Add(target.TrianglesFor(kinds[k]));
            }

            var rest = DiagnosisCleanFill.Complement(entry.mesh, entry.mesh.subMeshCount, markedRanges);
            if (rest == null) continue;

            layerManager.FillComponentSolid(entry.renderer, entry.mesh, rest,
                DiagnosisCleanFill.CleanColor, opacity, transparentAlpha,
                seamFix);
        }
    }

    /// <summary>The scan target that belongs to a renderer, or null.</summary>
    private static PaintIssueTarget FindTarget(List<PaintIssueTarget> targets, Renderer rend)
    {
        if (targets == null) return null;
        for (int i = 0; i < targets.Count; i++)
        {
            if (targets[i] != null && targets[i].renderer == rend) return targets[i];
        }
        return null;
    }

    /// <summary>
    /// Writes every marked kind onto the Diagnosis layer, kind by kind in
    /// the given order, painting each component once per kind that actually
    /// has triangles there. A later kind paints over an earlier one.
    /// </summary>
    private void PaintAll(List<PaintIssueTarget> targets, PaintIssueKind[] order)
    {
        if (targets == null || layerManager == null) return;

        for (int i = 0; i < order.Length; i++)
        {
            PaintIssueKind kind = order[i];
            Color color = PaintIssueColors.For(kind);

            for (int t = 0; t < targets.Count; t++)
            {
                PaintIssueTarget target = targets[t];
                // Components with no triangles of this kind are skipped, so each component gets
                // one fill per kind actually present.
                if (target == null || target.TriangleCount(kind) == 0) continue;

                layerManager.FillComponentSolid(target.renderer, target.mesh, target.TrianglesFor(kind),
                    color, opacity, transparentAlpha, seamFix);
            }
        }
    }

    /// <summary>Triangle count for each issue kind, summed over the targets.</summary>
    private static int[] Tally(List<PaintIssueTarget> targets)
    {
        var counts = new int[PaintIssueColors.Count];
        if (targets == null) return counts;

        for (int t = 0; t < targets.Count; t++)
        {
            PaintIssueTarget target = targets[t];
            if (target == null) continue;
            // The cast assumes issue kinds are numbered 0 to Count - 1, the same as the colour
            // table.
            for (int k = 0; k < PaintIssueColors.Count; k++)
                counts[k] += target.TriangleCount((PaintIssueKind)k);
        }
        return counts;
    }

    private static int Total(int[] counts)
    {
        int total = 0;
        for (int k = 0; k < counts.Length; k++) total += counts[k];
        return total;
    }

    private static string Describe(int[] counts)
    {
        var sb = new StringBuilder();
        for (int k = 0; k < counts.Length; k++)
        {
            // Kinds with a zero count are left out; for example, counts {3, 0, 2} give "3 a, 2 b"
            // in kind order, with the kinds' own labels.
            if (counts[k] <= 0) continue;
            if (sb.Length > 0) sb.Append(", ");
            sb.Append(counts[k]).Append(' ').Append(PaintIssueColors.Label((PaintIssueKind)k).ToLower());
        }
        return sb.ToString();
    }

    /// <summary>
    /// Stores the counts the scan produced and tells the panel. Stored
    /// first so a panel opened after the scan finished still shows the
    /// result.
    /// </summary>
    private void PublishCounts(int[] counts)
    {
        // The array is kept by reference, so callers pass a new array each time and never change
        // one that has already been published.
        lastCounts = counts;
        // The texel-density range belongs to Paint Texel Density alone - every
        // other scan resets it.
        PublishDensityRange(0f, 0f);
        if (OnCounts != null) OnCounts(lastCounts);
    }

    /// <summary>The measured texel-density range (both zero when the last
    /// diagnosis was any other tool), for the panel.</summary>
    public event Action<float, float> OnDensityRange;

    private void PublishDensityRange(float min, float max)
    {
        if (OnDensityRange != null) OnDensityRange(min, max);
    }

    private void ClearCounts()
    {
        // With the counts goes the mesh overlay - Clear and every failure
        // that leaves nothing current funnel through here.
        ClearMeshOverlay();
        // Each call creates a new zero array, so listeners never receive an array that is later
        // changed.
        PublishCounts(new int[PaintIssueColors.Count]);
    }

    private void Say(string message)
    {
        // Without a status bar, messages still reach the Unity console with a tag that marks their
        // source.
        if (statusBar != null) statusBar.SetStatus(message);
        else Debug.Log("[PaintDiagnosis] " + message);
    }

    public bool seamFix = true;
    public float transparentAlpha = 1f;
    public int[] lastCounts = new int[PaintIssueColors.Count];
}



/// <summary>
/// The paintable components the diagnosis paths paint over, each paired
/// with the mesh it paints through.
/// </summary>
public static class PaintDiagnosisTargets
{
    /// <summary>A paintable renderer and the mesh it paints through.</summary>
    public class Entry
    {
        public Renderer renderer;
        public Mesh mesh;
    }

    /// <summary>
    /// The renderers of the active paint managers, or - when there are none -
    /// every renderer of the loaded model. Renderers with an unreadable mesh
    /// are skipped.
    /// </summary>
    public static List<Entry> Collect(PaintEngine paintEngine, ModelImporter modelImporter)
    {
        var entries = new List<Entry>();
        var seen = new HashSet<int>();

        if (paintEngine != null && paintEngine.activePaintManagers != null)
        {
            foreach (PaintManager manager in paintEngine.activePaintManagers)
            {
                if (manager == null || manager.ObjectForPainting == null) continue;
                Renderer rend = manager.ObjectForPainting.GetComponent<Renderer>();
                TryAdd(entries, seen, rend);
            }
        }

        // The model's renderers are used only when no paint manager produced an entry, so the two
        // sources are never mixed in one list.
        if (entries.Count == 0 && modelImporter != null && modelImporter.currentModel != null)
        {
            // Passing true includes renderers on inactive children, so hidden parts of the model
            // still get a white base.
            Renderer[] renderers = modelImporter.currentModel.GetComponentsInChildren<Renderer>(true);
            for (int i = 0; i < renderers.Length; i++)
                TryAdd(entries, seen, renderers[i]);
        }

        return entries;
    }

    private static void TryAdd(List<Entry> into, HashSet<int> seen, Renderer rend)
    {
        if (rend == null) return;
        // The overlay's own renderers are not part of the model.
        if (rend.GetComponent<GhostOverlayMarker>() != null) return;
        // Dedupes by GameObject, so a renderer reached through two paint managers is filled only
        // once; the first one added wins.
        if (!seen.Add(rend.gameObject.GetInstanceID())) return;

        Mesh mesh = SkinnedMeshSnapshot.MeshFor(rend);
        // Meshes that are not CPU-readable are dropped because the triangle lists cannot be read
        // from them, so such a renderer gets neither a white base nor issue colours.
        if (mesh == null || !mesh.isReadable) return;

        into.Add(new Entry { renderer = rend, mesh = mesh });
    }
}
