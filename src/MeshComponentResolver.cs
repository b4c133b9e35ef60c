using System.Collections.Generic;
using UnityEngine;

public class MeshComponentResolver : MonoBehaviour
{
    /// <summary>
    /// Holds index triples per submesh; each list Resolve fills has a length that is a multiple of
    /// 3.
    /// </summary>
    public class HitComponent
    {
        public Renderer renderer;
        public Mesh mesh;
        public List<int>[] triangleIndicesPerSubmesh;

        public int TriangleCount
        {
            get
            {
                // A null array or null submesh list counts as zero triangles.
                int n = 0;
                if (triangleIndicesPerSubmesh != null)
                    foreach (var l in triangleIndicesPerSubmesh) if (l != null) n += l.Count / 3;
                return n;
            }
        }
    }

    // The vertex-connected piece of the hit mesh that holds the hit triangle, across submeshes.
    public HitComponent Resolve(RaycastHit hit)
    {
        // A collider with no Renderer, no mesh, or a hit without a triangle index (-1) gives null.
        if (hit.collider == null) return null;
        var rend = hit.collider.GetComponent<Renderer>();
        if (rend == null) return null;
        Mesh mesh = SkinnedMeshSnapshot.MeshFor(rend);
        if (mesh == null || hit.triangleIndex < 0) return null;

        int subCount = mesh.subMeshCount;
        var tris = new int[subCount][];
        int total = 0;
        for (int s = 0; s < subCount; s++) { tris[s] = mesh.GetTriangles(s); total += tris[s].Length / 3; }
        // The hit index is read against this mesh's triangles in submesh order; an index past
        // their total gives null rather than reading out of range.
        if (hit.triangleIndex >= total) return null;

        // Union-find over vertex positions so split seams still join.
        Vector3[] verts = mesh.vertices;
        // Vertices with exactly equal positions share one id, so seams that duplicate a vertex for
        // UVs or normals still join; positions that differ only slightly stay apart.
        var posId = new Dictionary<Vector3, int>();
        var vid = new int[verts.Length];
        for (int i = 0; i < verts.Length; i++)
        {
            int id;
            if (!posId.TryGetValue(verts[i], out id)) { id = posId.Count; posId[verts[i]] = id; }
            vid[i] = id;
        }
        var parent = new int[posId.Count];
        for (int i = 0; i < parent.Length; i++) parent[i] = i;
        for (int s = 0; s < subCount; s++)
            for (int t = 0; t + 2 < tris[s].Length; t += 3)
            {
                // Two unions per triangle are enough to put all three corners in one set.
                Union(parent, vid[tris[s][t]], vid[tris[s][t + 1]]);
                Union(parent, vid[tris[s][t]], vid[tris[s][t + 2]]);
            }

        // Walks submeshes in order: with 10 triangles in submesh 0 and 5 in submesh 1, index 12 is
        // triangle 2 of submesh 1.
        int hitRoot = -1, global = hit.triangleIndex;
        for (int s = 0; s < subCount && hitRoot < 0; s++)
        {
            int n = tris[s].Length / 3;
            // One corner is enough, since all three corners share a root.
            if (global < n) hitRoot = Find(parent, vid[tris[s][global * 3]]);
            else global -= n;
        }

        // Every submesh gets a list, which is empty when the piece does not reach it.
        var result = new HitComponent { renderer = rend, mesh = mesh, triangleIndicesPerSubmesh = new List<int>[subCount] };
        for (int s = 0; s < subCount; s++)
        {
            var list = new List<int>();
            for (int t = 0; t + 2 < tris[s].Length; t += 3)
                if (Find(parent, vid[tris[s][t]]) == hitRoot)
                {
                    list.Add(tris[s][t]); list.Add(tris[s][t + 1]); list.Add(tris[s][t + 2]);
                }
            result.triangleIndicesPerSubmesh[s] = list;
        }
        return result;
    }

    /// <summary>
    /// Path halving: each step points a node at its grandparent, so p is changed and later lookups
    /// are shorter.
    /// </summary>
    static int Find(int[] p, int i)
    {
        while (p[i] != i) { p[i] = p[p[i]]; i = p[i]; }
        return i;
    }

    static void Union(int[] p, int a, int b)
    {
        a = Find(p, a); b = Find(p, b);
        // No rank is kept; a's root is always hung under b's.
        if (a != b) p[a] = b;
    }
}
