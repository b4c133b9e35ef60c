/*
 * Sorts one renderer's mesh triangles into eight bands, each split by submesh. Add appends a
 * triangle's three indices, TrianglesFor returns a band's per-submesh lists, and TriangleCount
 * sums them.
 */
using System.Collections.Generic;
using UnityEngine;

public class PaintDensityBands
{
    public const int BandCount = 8;
    public Renderer renderer;
    public Mesh mesh;
    readonly List<int>[][] bands = new List<int>[BandCount][];

    public PaintDensityBands(Renderer renderer, Mesh mesh)
    {
        this.renderer = renderer;
        this.mesh = mesh;
        for (int b = 0; b < BandCount; b++)
        {
            // Sized from the mesh's submesh count at construction, so a band or submesh index out
            // of range throws in Add.
            bands[b] = new List<int>[mesh.subMeshCount];
            for (int s = 0; s < mesh.subMeshCount; s++) bands[b][s] = new List<int>();
        }
    }

    public void Add(int band, int submesh, int a, int b, int c)
    {
        var list = bands[band][submesh];
        list.Add(a); list.Add(b); list.Add(c);
    }

    public List<int>[] TrianglesFor(int band) { return bands[band]; }

    public int TriangleCount(int band)
    {
        int n = 0;
        foreach (var l in bands[band]) n += l.Count / 3;
        return n;
    }
}
