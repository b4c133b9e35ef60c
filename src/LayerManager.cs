using System;
using System.Collections.Generic;
using UnityEngine;
using XDPaint;
using XDPaint.Core;
using XDPaint.Core.Layers;
using XDPaint.States;

public class LayerManager : MonoBehaviour
{
    public enum TextureFillMode { Triplanar }

    public PaintMask paintMask;
    public ProjectManager projectManager;
    private PaintEngine paintEngine;
    private const int SeamFixTexels = 3;

    public void Initialize(PaintEngine engine)
    {
        paintEngine = engine;
    }

    public bool HasLayers()
    {
        return First() != null;
    }

    public int GetActiveLayerIndex()
    {
        var pm = First();
        return pm != null ? pm.LayersController.ActiveLayerIndex : -1;
    }

    // A submesh counts as hidden when its object's renderer is switched off.
    public bool IsPositionalSubmeshHidden(int positional)
    {
        var pm = paintEngine != null ? paintEngine.GetPaintManagerByIndex(positional) : null;
        var r = pm != null && pm.ObjectForPainting != null ? pm.ObjectForPainting.GetComponent<Renderer>() : null;
        return r != null && (!r.enabled || !r.gameObject.activeInHierarchy);
    }

    public void OverwriteLayerWithImage(int layerIndex, Texture2D image, int positionalSubmesh)
    {
        var pm = paintEngine != null ? paintEngine.GetPaintManagerByIndex(positionalSubmesh) : null;
        var layer = LayerOf(pm, layerIndex);
        if (layer == null || image == null) return;
        var before = (Color[])layer.Pixels.Clone();
        CopyImage(image, layer);
        Commit(pm, layer, before);
    }

    // Copies image into layer.Pixels, resampled bilinearly when the sizes differ.
    public static void CopyImage(Texture2D image, Layer layer)
    {
        var px = layer.Pixels;
        if (image.width == layer.Width && image.height == layer.Height) Array.Copy(image.GetPixels(), px, px.Length);
        else
            for (int y = 0, i = 0; y < layer.Height; y++)
                for (int x = 0; x < layer.Width; x++, i++)
                    px[i] = image.GetPixelBilinear((x + 0.5f) / layer.Width, (y + 0.5f) / layer.Height);
    }

    public void SetLayerBlendingMode(int layerIndex, BlendingMode mode)
    {
        ForEachLayer(layerIndex, (pm, layer) => layer.BlendingMode = mode);
    }

    public void SetActiveLayer(int layerIndex)
    {
        if (paintEngine == null) return;
        foreach (var pm in paintEngine.activePaintManagers)
            if (pm != null && pm.Initialized) pm.LayersController.SetActiveLayer(layerIndex);
    }

    public void SetLayerVisible(int layerIndex, bool visible)
    {
        ForEachLayer(layerIndex, (pm, layer) => { layer.Enabled = visible; pm.Render(); });
    }

    public string GetLayerName(int layerIndex)
    {
        var layer = LayerOf(First(), layerIndex);
        return layer != null ? layer.Name : null;
    }

    // Adds a transparent layer on top of every submesh's stack and makes it active; its index, or -1.
    public int AddLayer(string name)
    {
        int index = -1;
        if (paintEngine == null) return index;
        foreach (var pm in paintEngine.activePaintManagers)
        {
            if (pm == null || !pm.Initialized) continue;
            pm.LayersController.AddNewLayer(name);
            index = pm.LayersController.ActiveLayerIndex;
            pm.Render();
        }
        return index;
    }

    public void FillLayer(int layerIndex, Color color, ModelOpacityController opacity, float alpha)
    {
        if (paintEngine == null) return;
        for (int i = 0; i < paintEngine.activePaintManagers.Count; i++)
        {
            var pm = paintEngine.activePaintManagers[i];
            var layer = LayerOf(pm, layerIndex);
            if (layer == null) continue;
            var before = (Color[])layer.Pixels.Clone();
            Color c = Alpha(color, opacity, alpha, i);
            for (int k = 0; k < layer.Pixels.Length; k++) layer.Pixels[k] = c;
            Commit(pm, layer, before);
        }
    }

    public void FillComponentSolid(Renderer renderer, Mesh mesh, List<int>[] trianglesPerSubmesh, Color color,
        ModelOpacityController opacity, float alpha, bool seamFix)
    {
        Fill(renderer, mesh, trianglesPerSubmesh, seamFix, pos => (color, true), opacity, alpha);
    }

    public void FillComponentTriplanar(Renderer renderer, Mesh mesh, List<int>[] trianglesPerSubmesh, Texture2D pattern,
        Color color, float tileSize, TextureFillMode mode, Vector3 axis, Vector2 tileOffset, float opacity, bool autoSeamFix)
    {
        if (pattern == null) return;
        Fill(renderer, mesh, trianglesPerSubmesh, autoSeamFix, t =>
        {
            Vector3 n = t.normal, p = t.position;
            float ax = Mathf.Abs(n.x), ay = Mathf.Abs(n.y), az = Mathf.Abs(n.z);
            Vector2 plane = ax >= ay && ax >= az ? new Vector2(p.z, p.y) : ay >= az ? new Vector2(p.x, p.z) : new Vector2(p.x, p.y);
            Vector2 uv = plane / tileSize + tileOffset;
            Color s = pattern.GetPixelBilinear(uv.x - Mathf.Floor(uv.x), uv.y - Mathf.Floor(uv.y)) * color;
            s.a *= opacity;
            return (s, false);
        }, null, 1f);
    }

    public void FillComponentGradient(Renderer renderer, Mesh mesh, List<int>[] trianglesPerSubmesh, Color start, Color end,
        int mode, Matrix4x4 viewProj, Rect pixelRect, Vector2 p0, Vector2 p1, float radiusPx,
        ModelOpacityController opacity, float alpha, bool autoSeamFix)
    {
        Vector2 d = p1 - p0;
        Fill(renderer, mesh, trianglesPerSubmesh, autoSeamFix, t =>
        {
            Vector4 clip = viewProj * new Vector4(t.position.x, t.position.y, t.position.z, 1f);
            if (Mathf.Abs(clip.w) < 1e-8f) clip.w = 1e-8f;
            Vector2 s = new Vector2(pixelRect.x + (clip.x / clip.w * 0.5f + 0.5f) * pixelRect.width,
                                    pixelRect.y + (clip.y / clip.w * 0.5f + 0.5f) * pixelRect.height);
            float k = mode == 1 ? Vector2.Distance(s, p0) / Mathf.Max(1e-4f, radiusPx)
                : d.sqrMagnitude > 1e-8f ? Vector2.Dot(s - p0, d) / d.sqrMagnitude : 0f;
            return (Color.Lerp(start, end, Mathf.Clamp01(k)), true);
        }, opacity, alpha);
    }

    private struct Texel
    {
        public Vector3 position, normal;
    }

    // Paints the listed triangles of each submesh in UV space into the active layer of the paint
    // manager for (renderer, submesh): `shade` gives the colour at a texel's world position and
    // whether it replaces the texel (else it is blended over). One state group per manager.
    private void Fill(Renderer renderer, Mesh mesh, List<int>[] trianglesPerSubmesh, bool seamFix,
        Func<Texel, (Color, bool)> shade, ModelOpacityController opacity, float alpha)
    {
        if (paintEngine == null || renderer == null || mesh == null || trianglesPerSubmesh == null) return;
        Vector3[] verts = mesh.vertices;
        Vector2[] uvs = mesh.uv;
        if (uvs == null || uvs.Length != verts.Length) return;
        Matrix4x4 l2w = renderer.transform.localToWorldMatrix;
        for (int s = 0; s < trianglesPerSubmesh.Length; s++)
        {
            List<int> tris = trianglesPerSubmesh[s];
            int positional = paintEngine.FindManagerIndex(renderer.gameObject, s, true);
            var pm = positional >= 0 ? paintEngine.activePaintManagers[positional] : null;
            var layer = pm != null ? pm.LayersController.ActiveLayer as Layer : null;
            if (tris == null || tris.Count < 3 || layer == null) continue;
            int w = layer.Width, h = layer.Height;
            var before = (Color[])layer.Pixels.Clone();
            var px = layer.Pixels;
            var painted = new bool[w * h];
            for (int t = 0; t + 2 < tris.Count; t += 3)
            {
                int i0 = tris[t], i1 = tris[t + 1], i2 = tris[t + 2];
                if (i0 < 0 || i1 < 0 || i2 < 0 || i0 >= verts.Length || i1 >= verts.Length || i2 >= verts.Length) continue;
                Vector3 a = l2w.MultiplyPoint3x4(verts[i0]), b = l2w.MultiplyPoint3x4(verts[i1]), c = l2w.MultiplyPoint3x4(verts[i2]);
                Vector3 normal = Vector3.Cross(b - a, c - a).normalized;
                MeshBakeRasterizer.ForEachTexel(uvs[i0], uvs[i1], uvs[i2], w, h, (i, w0, w1, w2) =>
                {
                    var (col, replace) = shade(new Texel { position = a * w0 + b * w1 + c * w2, normal = normal });
                    if (replace) px[i] = Alpha(col, opacity, alpha, positional);
                    else px[i] = LayersController.Over(px[i], col, 1f);
                    painted[i] = true;
                });
            }
            if (seamFix) SpreadPastEdges(mesh, s, uvs, px, painted, w, h);
            Commit(pm, layer, before);
        }
    }

    // Copies painted texels outward into texels no triangle of the submesh covers, a few rings deep.
    private static void SpreadPastEdges(Mesh mesh, int submesh, Vector2[] uvs, Color[] px, bool[] painted, int w, int h)
    {
        var covered = new bool[w * h];
        int[] all = mesh.GetTriangles(submesh);
        for (int t = 0; t + 2 < all.Length; t += 3)
            MeshBakeRasterizer.ForEachTexel(uvs[all[t]], uvs[all[t + 1]], uvs[all[t + 2]], w, h, (i, w0, w1, w2) => covered[i] = true);
        var ring = new List<int>();
        for (int pass = 0; pass < SeamFixTexels; pass++)
        {
            ring.Clear();
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    int i = y * w + x;
                    if (covered[i] || painted[i]) continue;
                    for (int k = 0; k < 4; k++)
                    {
                        int nx = x + (k == 0 ? 1 : k == 1 ? -1 : 0), ny = y + (k == 2 ? 1 : k == 3 ? -1 : 0);
                        if (nx < 0 || ny < 0 || nx >= w || ny >= h || !painted[ny * w + nx]) continue;
                        px[i] = px[ny * w + nx];
                        ring.Add(i);
                        break;
                    }
                }
            foreach (int i in ring) painted[i] = true;
        }
    }

    // The fill alpha applies on transparent submeshes; opaque ones are painted at full alpha.
    private static Color Alpha(Color c, ModelOpacityController opacity, float alpha, int positional)
    {
        c.a *= opacity == null || opacity.IsSubmeshTransparent(positional) ? alpha : 1f;
        return c;
    }

    private static void Commit(PaintManager pm, Layer layer, Color[] before)
    {
        layer.Apply();
        pm.Render();
        ((StatesController)pm.StatesController).AddState(layer, before);
    }

    private PaintManager First()
    {
        if (paintEngine == null) return null;
        foreach (var pm in paintEngine.activePaintManagers)
            if (pm != null && pm.Initialized && pm.LayersController.Layers.Count > 0) return pm;
        return null;
    }

    private static Layer LayerOf(PaintManager pm, int index)
    {
        if (pm == null || !pm.Initialized) return null;
        var layers = pm.LayersController.Layers;
        return index >= 0 && index < layers.Count ? layers[index] as Layer : null;
    }

    private void ForEachLayer(int index, Action<PaintManager, Layer> action)
    {
        if (paintEngine == null) return;
        foreach (var pm in paintEngine.activePaintManagers)
        {
            var layer = LayerOf(pm, index);
            if (layer != null) action(pm, layer);
        }
    }
}
