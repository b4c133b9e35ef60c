using System.Collections.Generic;
using UnityEngine;

public class DiagnosisMeshOverlay : MonoBehaviour
{
    public int lastUnplaceable;
    readonly List<GameObject> overlays = new List<GameObject>();

    public bool HasOverlays { get { return overlays.Count > 0; } }

    // Faces with no texture area are drawn on the mesh itself: unmapped faces as magenta geometry
    // over them, broken faces as a small red marker at each; a broken face with an impossible
    // vertex position has nowhere to go and is counted instead.
    public void Show(List<PaintIssueTarget> targets)
    {
        Clear();
        if (targets == null) return;
        foreach (var t in targets)
        {
            if (t == null || t.renderer == null) continue;
            Vector3[] v = t.mesh.vertices;
            var magenta = new List<int>();
            foreach (var l in t.TrianglesFor(PaintIssueKind.UvUnmapped)) magenta.AddRange(l);
            if (magenta.Count > 0) Part(t.renderer.transform, new List<Vector3>(v), magenta, PaintIssueKind.UvUnmapped);

            float size = t.mesh.bounds.size.magnitude * 0.01f;
            if (!(size > 0f && size < 1e6f)) size = 0.01f;
            var markerVerts = new List<Vector3>();
            var red = new List<int>();
            foreach (var l in t.TrianglesFor(PaintIssueKind.Geometry))
                for (int i = 0; i + 2 < l.Count; i += 3)
                {
                    Vector3 a = v[l[i]], b = v[l[i + 1]], c = v[l[i + 2]];
                    if (!PaintIssueScanner.Finite(a) || !PaintIssueScanner.Finite(b) || !PaintIssueScanner.Finite(c)) { lastUnplaceable++; continue; }
                    // An octahedron around the collapsed face's centre.
                    Vector3 m = (a + b + c) / 3f;
                    int o = markerVerts.Count;
                    markerVerts.AddRange(new[] { m + Vector3.right * size, m + Vector3.left * size, m + Vector3.up * size,
                        m + Vector3.down * size, m + Vector3.forward * size, m + Vector3.back * size });
                    foreach (int k in Octahedron) red.Add(o + k);
                }
            if (red.Count > 0) Part(t.renderer.transform, markerVerts, red, PaintIssueKind.Geometry);
        }
    }

    static readonly int[] Octahedron = { 0, 2, 4, 4, 2, 1, 1, 2, 5, 5, 2, 0, 0, 4, 3, 4, 1, 3, 1, 5, 3, 5, 0, 3 };

    // One solid-coloured overlay object under the model's renderer, skipped by the paint paths.
    void Part(Transform parent, List<Vector3> verts, List<int> tris, PaintIssueKind kind)
    {
        var go = new GameObject("DiagnosisOverlay " + kind);
        go.AddComponent<GhostOverlayMarker>();
        go.transform.SetParent(parent, false);
        var mesh = new Mesh();
        mesh.SetVertices(verts);
        mesh.SetTriangles(tris, 0);
        go.AddComponent<MeshFilter>().sharedMesh = mesh;
        var material = new Material(Shader.Find("Unlit/Color"));
        material.color = PaintIssueColors.For(kind);
        go.AddComponent<MeshRenderer>().sharedMaterial = material;
        overlays.Add(go);
    }

    public void Clear()
    {
        foreach (var go in overlays) if (go != null) Destroy(go);
        overlays.Clear();
        lastUnplaceable = 0;
    }
}
