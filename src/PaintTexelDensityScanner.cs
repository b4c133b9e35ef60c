using System.Collections.Generic;
using UnityEngine;
using XDPaint;

public class PaintTexelDensityScanner : MonoBehaviour
{
    public PaintEngine paintEngine;
    public ModelImporter modelImporter;
    public int lastMeasured;
    public bool lastNoCanvas;
    public float lastMinDensity;
    public float lastMaxDensity;
    public int lastSkipped;

    // The paint manager painting one submesh of a renderer, or null.
    public static PaintManager ManagerFor(PaintEngine engine, Renderer rend, int submesh)
    {
        // Any missing piece gives null, which Scan treats as a submesh with no canvas.
        if (engine == null || engine.activePaintManagers == null || rend == null) return null;
        return engine.GetPaintManagerByIndex(engine.FindManagerIndex(rend.gameObject, submesh, false));
    }

    // Texels per world unit for every triangle, sorted into eight bands on a log scale.
    public List<PaintDensityBands> Scan()
    {
        var result = new List<PaintDensityBands>();
        // Cleared first so figures from an earlier scan never carry over; lastNoCanvas stays true
        // unless some submesh has a layer texture.
        lastMeasured = lastSkipped = 0;
        lastMinDensity = lastMaxDensity = 0f;
        lastNoCanvas = true;
        var measured = new List<(PaintDensityBands bands, int s, int a, int b, int c, float d)>();
        foreach (var e in PaintDiagnosisTargets.Collect(paintEngine, modelImporter))
        {
            PaintDensityBands bands = null;
            Vector3[] v = e.mesh.vertices;
            Vector2[] uv = e.mesh.uv;
            Matrix4x4 m = e.renderer.transform.localToWorldMatrix;
            for (int s = 0; s < e.mesh.subMeshCount; s++)
            {
                var pm = ManagerFor(paintEngine, e.renderer, s);
                // The canvas size comes from the first layer's render texture; submeshes without
                // one are skipped and not counted in lastSkipped.
                var rt = pm != null && pm.Initialized && pm.LayersController.Layers.Count > 0 ? pm.LayersController.Layers[0].RenderTexture : null;
                if (rt == null) continue;
                lastNoCanvas = false;
                // A renderer gets a bands entry only once one of its submeshes has a canvas.
                if (bands == null) result.Add(bands = new PaintDensityBands(e.renderer, e.mesh));
                int[] tri = e.mesh.GetTriangles(s);
                // A trailing partial triple is ignored.
                for (int i = 0; i + 2 < tri.Length; i += 3)
                {
                    int a = tri[i], b = tri[i + 1], c = tri[i + 2];
                    Vector3 pa = m.MultiplyPoint3x4(v[a]), pb = m.MultiplyPoint3x4(v[b]), pc = m.MultiplyPoint3x4(v[c]);
                    float world = Vector3.Cross(pb - pa, pc - pa).magnitude * 0.5f;
                    // Without one UV per vertex the area is 0, so every triangle of that mesh is
                    // skipped.
                    float uvArea = uv.Length == v.Length ? Mathf.Abs((uv[b].x - uv[a].x) * (uv[c].y - uv[a].y) - (uv[c].x - uv[a].x) * (uv[b].y - uv[a].y)) * 0.5f : 0f;
                    // Broken or zero-UV triangles would divide by zero or take the log of 0.
                    // Example: UV area 0.001 on 1024x1024 over 0.01 world area gives
                    // sqrt(104857.6), about 324 texels per unit.
                    if (PaintIssueScanner.Broken(pa, pb, pc) || uvArea <= 1e-12f) { lastSkipped++; continue; }
                    // Texels per unit of length: the square root of texels per unit of area.
                    measured.Add((bands, s, a, b, c, Mathf.Sqrt(uvArea * rt.width * rt.height / world)));
                }
            }
        }
        // With nothing measured, the min and max stay 0 and the renderers' entries are returned
        // with no bands filled.
        if (measured.Count == 0) return result;
        lastMeasured = measured.Count;
        lastMinDensity = float.MaxValue;
        foreach (var t in measured) { lastMinDensity = Mathf.Min(lastMinDensity, t.d); lastMaxDensity = Mathf.Max(lastMaxDensity, t.d); }
        // The span is floored so a single uniform density does not divide by zero; every triangle
        // then lands in band 0.
        float lo = Mathf.Log(lastMinDensity), span = Mathf.Max(1e-6f, Mathf.Log(lastMaxDensity) - lo);
        foreach (var t in measured)
        {
            // Example: with a min of 10 and a max of 1000, a density of 100 gives
            // (ln100-ln10)/ln100*8 = 4; the max gives 8, clamped to the top band.
            int band = Mathf.Clamp((int)((Mathf.Log(t.d) - lo) / span * PaintDensityBands.BandCount), 0, PaintDensityBands.BandCount - 1);
            t.bands.Add(band, t.s, t.a, t.b, t.c);
        }
        return result;
    }
}
