/*
 * Finds the triangles of each submesh that no excluded range lists. Triangles are matched as exact
 * triples of vertex indices, in order. Each submesh keeps its leftovers as a flat index list,
 * possibly empty. The whole result is null when no submesh has any left, so callers can skip the
 * fill.
 */
using System.Collections.Generic;
using UnityEngine;

public static class DiagnosisCleanFill
{
    public static readonly Color CleanColor = Color.white;

    // Every triangle of the mesh that none of the exclude ranges holds; null when none is left.
    public static List<int>[] Complement(Mesh mesh, int subMeshCount, List<List<int>[]> exclude)
    {
        var result = new List<int>[subMeshCount];
        bool any = false;
        for (int s = 0; s < subMeshCount; s++)
        {
            // Triples match only with the same winding start, so (1,2,0) does not exclude a mesh
            // triangle stored as (0,1,2).
            var taken = new HashSet<(int, int, int)>();
            if (exclude != null)
                foreach (var range in exclude)
                {
                    // Null ranges and ranges with fewer submeshes than this are skipped for this
                    // submesh. Index counts not divisible by 3 drop their trailing indices.
                    if (range == null || s >= range.Length || range[s] == null) continue;
                    var l = range[s];
                    for (int i = 0; i + 2 < l.Count; i += 3) taken.Add((l[i], l[i + 1], l[i + 2]));
                }
            int[] tris = mesh.GetTriangles(s);
            var rest = new List<int>();
            for (int i = 0; i + 2 < tris.Length; i += 3)
                if (!taken.Contains((tris[i], tris[i + 1], tris[i + 2])))
                {
                    rest.Add(tris[i]); rest.Add(tris[i + 1]); rest.Add(tris[i + 2]);
                }
            result[s] = rest;
            // If the mesh repeats a triangle that an exclude range lists, every copy of it is
            // removed.
            any |= rest.Count > 0;
        }
        return any ? result : null;
    }
}
