using System.Collections.Generic;
using UnityEngine;
using XDPaint;

public class PaintUnpaintedScanner : MonoBehaviour
{
    public PaintEngine paintEngine;
    public ModelImporter modelImporter;
    public LayerManager layerManager;
    public int lastLayersCounted;

    // A face is unpainted when no paint layer (not the base layer, not Diagnosis) has written a
    // texel it covers; hidden layers count, since this is about work done.
    public List<PaintIssueTarget> Scan()
    {
        var targets = PaintIssueScanner.NewTargets(paintEngine, modelImporter);
        var counted = new HashSet<int>();
        foreach (var t in targets)
        {
            Vector2[] uv = t.mesh.uv;
            for (int s = 0; s < t.mesh.subMeshCount; s++)
            {
                int w, h;
                bool[] written = Written(PaintTexelDensityScanner.ManagerFor(paintEngine, t.renderer, s), counted, out w, out h);
                int[] tri = t.mesh.GetTriangles(s);
                for (int i = 0; i + 2 < tri.Length; i += 3)
                    if (written == null || uv.Length == 0 || !Touches(written, w, h, uv[tri[i]], uv[tri[i + 1]], uv[tri[i + 2]]))
                        t.Add(PaintIssueKind.Unpainted, s, tri[i], tri[i + 1], tri[i + 2]);
            }
        }
        lastLayersCounted = counted.Count;
        return targets;
    }

    // The texels any counted layer of the manager has written (alpha above zero); null when none can be read.
    static bool[] Written(PaintManager pm, HashSet<int> counted, out int w, out int h)
    {
        w = h = 0;
        if (pm == null || !pm.Initialized) return null;
        var layers = pm.LayersController.Layers;
        bool[] mask = null;
        for (int i = 1; i < layers.Count; i++)
        {
            if (layers[i].Name == DiagnosisLayerRule.LayerName) continue;
            var tex = LayeredTextureExporter.ReadLayer(pm, i);
            if (tex == null) continue;
            Color32[] px = tex.GetPixels32();
            w = tex.width;
            h = tex.height;
            if (mask == null) mask = new bool[px.Length];
            for (int k = 0; k < px.Length; k++)
                if (px[k].a > 0) { mask[k] = true; counted.Add(i); }
            Destroy(tex);
        }
        return mask;
    }

    // A written texel whose centre lies in the UV triangle, or under its centre for a sliver too thin to hold one.
    static bool Touches(bool[] mask, int w, int h, Vector2 ua, Vector2 ub, Vector2 uc)
    {
        Vector2 a = new Vector2(ua.x * w, ua.y * h), b = new Vector2(ub.x * w, ub.y * h), c = new Vector2(uc.x * w, uc.y * h);
        Vector2 m = (a + b + c) / 3f;
        if (mask[Mathf.Clamp((int)m.y, 0, h - 1) * w + Mathf.Clamp((int)m.x, 0, w - 1)]) return true;
        bool hit = false;
        MeshBakeRasterizer.ForEachTexel(ua, ub, uc, w, h, (k, w0, w1, w2) => hit |= mask[k]);
        return hit;
    }
}
