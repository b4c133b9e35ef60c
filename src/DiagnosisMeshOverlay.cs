using System.Collections.Generic;
using UnityEngine;

public class DiagnosisMeshOverlay : MonoBehaviour
{
    public int lastUnplaceable;
    readonly List<GameObject> overlays = new List<GameObject>();

    public bool HasOverlays { get { return overlays.Count > 0; } }

    // Unmapped faces are drawn as magenta geometry over the model; broken faces cannot be drawn.
    public void Show(List<PaintIssueTarget> targets)
    {
        Clear();
        if (targets == null) return;
        foreach (var t in targets)
        {
            if (t == null || t.renderer == null) continue;
            lastUnplaceable += t.TriangleCount(PaintIssueKind.Geometry);
            if (t.TriangleCount(PaintIssueKind.UvUnmapped) == 0) continue;
            var go = new GameObject("DiagnosisOverlay");
            go.AddComponent<GhostOverlayMarker>();
            go.transform.SetParent(t.renderer.transform, false);
            var mesh = new Mesh { vertices = t.mesh.vertices };
            var tris = new List<int>();
            foreach (var l in t.TrianglesFor(PaintIssueKind.UvUnmapped)) tris.AddRange(l);
            mesh.SetTriangles(tris, 0);
            go.AddComponent<MeshFilter>().sharedMesh = mesh;
            var mr = go.AddComponent<MeshRenderer>();
            mr.sharedMaterial = new Material(Shader.Find("Unlit/Color")) { color = PaintIssueColors.For(PaintIssueKind.UvUnmapped) };
            overlays.Add(go);
        }
    }

    public void Clear()
    {
        foreach (var go in overlays) if (go != null) Destroy(go);
        overlays.Clear();
        lastUnplaceable = 0;
    }
}
