using System.Collections.Generic;
using UnityEngine;

public class PaintUnpaintedScanner : MonoBehaviour
{
    public PaintEngine paintEngine;
    public ModelImporter modelImporter;
    public LayerManager layerManager;
    public int lastLayersCounted;

    // A face is unpainted when no paint layer (not the base, not Diagnosis) has alpha at its UV centre.
    public List<PaintIssueTarget> Scan()
    {
        var targets = PaintIssueScanner.NewTargets(paintEngine, modelImporter);
        var counted = new HashSet<int>();
        foreach (var t in targets)
        {
            var pm = PaintTexelDensityScanner.ManagerFor(paintEngine, t.renderer);
            var layers = new List<Texture2D>();
            if (pm != null && pm.LayersController != null)
                for (int i = 1; i < pm.LayersController.Layers.Count; i++)
                {
                    if (layerManager != null && layerManager.GetLayerName(i) == DiagnosisLayerRule.LayerName) continue;
                    var tex = CopyImageController.ReadBack(pm.LayersController.Layers[i].RenderTexture);
                    if (tex == null) continue;
                    layers.Add(tex);
                    foreach (var c in tex.GetPixels32()) if (c.a > 0) { counted.Add(i); break; }
                }
            Vector2[] uv = t.mesh.uv;
            for (int s = 0; s < t.mesh.subMeshCount; s++)
            {
                int[] tri = t.mesh.GetTriangles(s);
                for (int i = 0; i + 2 < tri.Length && uv.Length > 0; i += 3)
                {
                    Vector2 p = (uv[tri[i]] + uv[tri[i + 1]] + uv[tri[i + 2]]) / 3f;
                    bool painted = false;
                    foreach (var tex in layers)
                        if (tex.GetPixelBilinear(p.x, p.y).a > 0f) { painted = true; break; }
                    if (!painted) t.Add(PaintIssueKind.Unpainted, s, tri[i], tri[i + 1], tri[i + 2]);
                }
            }
            foreach (var tex in layers) Destroy(tex);
        }
        lastLayersCounted = counted.Count;
        return targets;
    }
}
