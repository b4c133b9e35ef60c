/*
 * Paints grime onto the active layer of each visible submesh under the pointer, weighted by a
 * per-submesh cavity texture that the baker builds one submesh per frame. Update first advances
 * cavity building, then continues a stroke only while the pointer stays held after a stroke start
 * that passed the painting checks. Each dab blends the dirt colour over the layer pixels saved at
 * the stroke's first touch, so repeated dabs never stack. EndStroke turns those saved pixels into
 * one undo state per touched submesh and clears the stroke, and it runs whenever the pointer is
 * released or the tool becomes unusable.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;
using XDPaint;
using XDPaint.Core.Layers;
using XDPaint.States;

public class DirtToolController : MonoBehaviour
{
    public bool dirtActive;
    public AppManager appManager;
    public Camera viewCamera;
    public PaintEngine paintEngine;
    public LayerManager layerManager;
    public OrbitCamera orbitCamera;
    public PaintInputBlocker paintInputBlocker;
    public UIDocument uiDocument;
    public DecalSettings brushSettings;
    public DecalBrushController seamFixBrush;
    public DirtBaker dirtBaker;
    public StatusBarController statusBar;

    // The stroke under way: each touched submesh's active layer as it was, and the grime laid so far.
    readonly Dictionary<PaintManager, (Color[] before, float[] grime)> stroke = new Dictionary<PaintManager, (Color[], float[])>();
    /// <summary>
    /// stroking keeps a stroke going after its first frame even when the start checks no longer
    /// hold; building marks an open cavity batch that EndBuilding must close.
    /// </summary>
    bool stroking, building;

    public void SetActive(bool active)
    {
        dirtActive = active;
        // The tool handles the pointer itself while it is on.
        if (paintInputBlocker != null) paintInputBlocker.dirtToolActive = active;
    }
    // Saved dirt settings go to the baker that uses them.
    public void LoadPreferences()
    {
        if (dirtBaker == null) return;
        dirtBaker.reachFraction = UserPreferences.GetDirtReach(dirtBaker.reachFraction);
        dirtBaker.amount = UserPreferences.GetDirtAmount(dirtBaker.amount);
        dirtBaker.tightness = UserPreferences.GetDirtTightness(dirtBaker.tightness);
        dirtBaker.grunge = UserPreferences.GetDirtGrunge(dirtBaker.grunge);
        dirtBaker.grainScale = UserPreferences.GetDirtGrain(dirtBaker.grainScale);
        dirtBaker.dirtColor = UserPreferences.GetDirtColor(dirtBaker.dirtColor);
        dirtBaker.convexAngleLimit = UserPreferences.GetDirtEdgeAngle(dirtBaker.convexAngleLimit);
    }

    void Update()
    {
        // Turning the tool off, or losing the baker or engine, commits any stroke to undo and
        // closes an open cavity batch, so leaving mid-stroke still records it.
        if (!dirtActive || dirtBaker == null || paintEngine == null) { EndStroke(); EndBuilding(); return; }
        BuildPendingCavity();
        // A held pointer continues only a stroke already under way or one StrokeStarts accepts
        // this frame; a release or a missing device ends the stroke.
        if (!PointerInput.HasDevice() || !PointerInput.IsPressed() || !(stroking || StrokeStarts())) { EndStroke(); return; }
        stroking = true;
        if (viewCamera == null) viewCamera = Camera.main;
        RaycastHit hit;
        // The radius is floored at 1e-4, or is 0.05 without brush settings, because Dab divides by
        // it.
        if (viewCamera != null && paintEngine.PaintRaycast(viewCamera.ScreenPointToRay(PointerInput.Position()), Mathf.Infinity,
            OrientationGizmo.PaintRaycastMask(), out hit))
            Dab(hit.point, brushSettings != null ? Mathf.Max(1e-4f, brushSettings.radius) : 0.05f);
    }

    // The brush needs each visible submesh's cavity; one is built a frame, as the baker is shaped.
    void BuildPendingCavity()
    {
        // With nothing pending, or when a bake step fails, any open batch is closed.
        if (dirtBaker.PendingCavityCount() == 0 || !dirtBaker.BakeNextPendingCavity()) { EndBuilding(); return; }
        building = true;
        int left = dirtBaker.PendingCavityCount();
        // Example: with three parts pending, one bakes this frame and the bar shows 2 part(s)
        // left.
        if (statusBar != null) statusBar.SetStatus(left > 0 ? "Dirt: finding crevices - " + left + " part(s) left..." : "Dirt: crevices found - paint grime onto the model.");
        if (left == 0) EndBuilding();
    }

    void EndBuilding()
    {
        if (building) dirtBaker.EndCavityBatch();
        building = false;
    }

    bool StrokeStarts()
    {
        Vector2 pos = PointerInput.Position();
        // A stroke starts only on the press frame, in the Painting state, with tools not dormant,
        // off the UI, and while the orbit camera is neither rotating, suppressing paint for
        // navigation, nor holding the pointer in its magic area.
        return PointerInput.WasPressedThisFrame() && appManager != null && appManager.currentState == AppManager.AppState.Painting
            && (paintInputBlocker == null || !paintInputBlocker.ToolsDormant) && !OrbitCamera.OverUI(pos)
            && (orbitCamera == null || !(orbitCamera.isRotating || orbitCamera.paintSuppressedByNav || orbitCamera.IsInMagicArea(pos)));
    }

    // Lays grime on every active layer texel within radius of the point, weighted by the cavity there
    // and fading to the rim; a texel keeps the most grime the stroke has given it.
    void Dab(Vector3 point, float radius)
    {
        float grainFreq = dirtBaker.GrainFrequency();
        for (int m = 0; m < paintEngine.activePaintManagers.Count; m++)
        {
            var pm = paintEngine.activePaintManagers[m];
            Texture2D cavity = dirtBaker.GetCavityTexture(pm);
            var layer = pm != null && pm.Initialized ? pm.LayersController.ActiveLayer as Layer : null;
            Mesh mesh = cavity != null && layer != null ? PaintEngine.GetPaintManagerPosedMesh(pm) : null;
            // Submeshes lacking a cavity texture, an initialized manager, a Layer-typed active
            // layer or a posed mesh are skipped, as are ones the layer manager hides by their
            // position m in the active list.
            if (mesh == null || (layerManager != null && layerManager.IsPositionalSubmeshHidden(m))) continue;
            Matrix4x4 world = pm.ObjectForPainting.transform.localToWorldMatrix;
            Vector3[] v = mesh.vertices;
            Vector2[] uv = mesh.uv;
            int[] tri = mesh.GetTriangles(pm.SubMesh);
            int w = layer.Width, h = layer.Height;
            bool touched = false;
            for (int i = 0; i + 2 < tri.Length; i += 3)
            {
                Vector3 a = world.MultiplyPoint3x4(v[tri[i]]), b = world.MultiplyPoint3x4(v[tri[i + 1]]), c = world.MultiplyPoint3x4(v[tri[i + 2]]);
                Vector3 lo = Vector3.Min(a, Vector3.Min(b, c)), hi = Vector3.Max(a, Vector3.Max(b, c));
                // The point clamped into the triangle's world bounding box is the box's nearest
                // point to it; if even that lies beyond the radius, no texel of the triangle can
                // be reached.
                if ((Vector3.Max(lo, Vector3.Min(hi, point)) - point).sqrMagnitude > radius * radius) continue;
                MeshBakeRasterizer.ForEachTexel(uv[tri[i]], uv[tri[i + 1]], uv[tri[i + 2]], w, h, (k, w0, w1, w2) =>
                {
                    // Barycentric weights give the texel's world position; t runs from 1 at the
                    // point to 0 at the rim, so radius 0.1 and distance 0.05 give t 0.5 and a
                    // smoothstep of 0.5.
                    Vector3 p = a * w0 + b * w1 + c * w2;
                    float t = 1f - Vector3.Distance(p, point) / radius;
                    if (t <= 0f) return;
                    // The cavity is sampled at the texel centre; k is row-major, so k 1030 with w
                    // 1024 reads column 6, row 1.
                    Color cav = cavity.GetPixelBilinear((k % w + 0.5f) / w, (k / w + 0.5f) / h);
                    float g = dirtBaker.DirtAlpha(cav.r, cav.g, p, grainFreq) * t * t * (3f - 2f * t);
                    // The first positive grime on a submesh snapshots its layer pixels, which
                    // serve as both the blend base and the undo state.
                    if (!stroke.TryGetValue(pm, out var laid))
                    {
                        if (g <= 0f) return;
                        stroke[pm] = laid = ((Color[])layer.Pixels.Clone(), new float[layer.Pixels.Length]);
                    }
                    // Blending from the snapshot rather than the current pixel means overlapping
                    // dabs only raise a texel to its highest grime, never darken past it.
                    if (g <= laid.grime[k]) return;
                    laid.grime[k] = g;
                    layer.Pixels[k] = LayersController.Over(laid.before[k], dirtBaker.dirtColor, g);
                    touched = true;
                });
            }
            if (!touched) continue;
            // Upload and render happen once per touched submesh, not once per texel.
            layer.Apply();
            pm.Render();
        }
    }

    // The stroke becomes one undo step for every submesh it touched.
    void EndStroke()
    {
        stroking = false;
        foreach (var kv in stroke)
        {
            var layer = kv.Key != null && kv.Key.Initialized ? kv.Key.LayersController.ActiveLayer as Layer : null;
            // The undo state is added only while the active layer still has as many pixels as the
            // snapshot, so a layer swapped or resized mid-stroke records nothing.
            if (layer != null && layer.Pixels.Length == kv.Value.before.Length) ((StatesController)kv.Key.StatesController).AddState(layer, kv.Value.before);
        }
        stroke.Clear();
    }
}
