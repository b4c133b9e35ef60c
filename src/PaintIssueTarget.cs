using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One renderer's triangles, grouped by issue kind and then by submesh, stored as flat index
/// triples.
/// </summary>
public class PaintIssueTarget
{
    public Renderer renderer;
    public Mesh mesh;
    readonly List<int>[][] byKind;

    public PaintIssueTarget(Renderer renderer, Mesh mesh)
    {
        this.renderer = renderer;
        this.mesh = mesh;
        byKind = new List<int>[PaintIssueColors.Count][];
        for (int k = 0; k < byKind.Length; k++)
        {
            // One list per submesh, fixed at construction; later changes to subMeshCount are not
            // picked up.
            byKind[k] = new List<int>[mesh.subMeshCount];
            for (int s = 0; s < mesh.subMeshCount; s++) byKind[k][s] = new List<int>();
        }
    }

    /// <summary>
    /// Duplicates are not checked, so a triangle added twice counts twice.
    /// </summary>
    public void Add(PaintIssueKind kind, int submesh, int a, int b, int c)
    {
        var list = byKind[(int)kind][submesh];
        list.Add(a); list.Add(b); list.Add(c);
    }

    public List<int>[] TrianglesFor(PaintIssueKind kind) { return byKind[(int)kind]; }

    public int TriangleCount(PaintIssueKind kind)
    {
        int n = 0;
        // Three indices per triangle.
        foreach (var l in byKind[(int)kind]) n += l.Count / 3;
        return n;
    }
}
