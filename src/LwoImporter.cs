using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// Reads LightWave LWO3 objects (IFF FORM LWO3, big-endian): PNTS points, POLS FACE polygons,
/// TAGS with PTAG SURF as submeshes, TXUV maps from VMAP (per point) and VMAD (per polygon corner).
/// Every layer goes into the one mesh.
/// </summary>
public static class LwoImporter
{
    public static bool debugDumpChunkTree;

    public static GameObject Load(string path, bool flipV, bool flipWinding, out string error)
    {
        error = null;
        byte[] b;
        try { b = File.ReadAllBytes(path); }
        catch (Exception e) { error = e.Message; return null; }
        if (b.Length < 12 || Id(b, 0) != "FORM" || Id(b, 8) != "LWO3")
        {
            error = "Not an LWO3 file (FORM LWO3 header missing).";
            return null;
        }
        int end = Math.Min(b.Length, 8 + (int)U4(b, 4));
        if (debugDumpChunkTree) Debug.Log("[LwoImporter] " + Path.GetFileName(path) + " chunk tree:\n" + Dump(b, 12, end, 1));

        var points = new List<Vector3>();
        var polys = new List<int[]>();
        var polyTag = new Dictionary<int, int>();
        var tags = new List<string>();
        var uv = new Dictionary<int, Vector2>();
        var uvCorner = new Dictionary<long, Vector2>();
        int pointBase = 0, polyBase = 0;
        bool facePolys = false;
        string uvName = null;
        try
        {
            for (int p = 12; p + 8 <= end; )
            {
                string id = Id(b, p);
                int size = (int)U4(b, p + 4), q = p + 8, e = Math.Min(end, q + size);
                p = e + (size & 1);
                if (id == "TAGS")
                    while (q < e) tags.Add(S0(b, ref q));
                else if (id == "PNTS")
                {
                    pointBase = points.Count;
                    for (; q + 12 <= e; q += 12) points.Add(new Vector3(F4(b, q), F4(b, q + 4), F4(b, q + 8)));
                }
                else if (id == "POLS")
                {
                    facePolys = Id(b, q) == "FACE";
                    polyBase = polys.Count;
                    for (q += 4; facePolys && q < e; )
                    {
                        var poly = new int[U2(b, q) & 0x3FF];
                        q += 2;
                        for (int i = 0; i < poly.Length; i++) poly[i] = pointBase + VX(b, ref q);
                        polys.Add(poly);
                    }
                }
                else if (id == "PTAG" && facePolys && Id(b, q) == "SURF")
                    for (q += 4; q < e; ) { int poly = polyBase + VX(b, ref q); polyTag[poly] = U2(b, q); q += 2; }
                else if ((id == "VMAP" || id == "VMAD") && Id(b, q) == "TXUV")
                {
                    int dim = U2(b, q + 4);
                    q += 6;
                    string name = S0(b, ref q);
                    if (uvName == null) uvName = name;
                    if (name != uvName) continue;
                    while (q < e)
                    {
                        int v = pointBase + VX(b, ref q);
                        if (id == "VMAD")
                        {
                            int poly = polyBase + VX(b, ref q);
                            uvCorner[((long)poly << 32) | (uint)v] = new Vector2(F4(b, q), F4(b, q + 4));
                        }
                        else uv[v] = new Vector2(F4(b, q), F4(b, q + 4));
                        q += dim * 4;
                    }
                }
            }
        }
        catch (IndexOutOfRangeException)
        {
            error = "The LWO3 file is cut short or damaged.";
            return null;
        }
        if (polys.Count == 0) { error = "The LWO3 file has no polygons."; return null; }
        return Build(Path.GetFileNameWithoutExtension(path), points, polys, polyTag, tags, uv, uvCorner, flipV, flipWinding, out error);
    }

    static GameObject Build(string baseName, List<Vector3> points, List<int[]> polys, Dictionary<int, int> polyTag,
        List<string> tags, Dictionary<int, Vector2> uv, Dictionary<long, Vector2> uvCorner, bool flipV, bool flipWinding, out string error)
    {
        error = null;
        var verts = new List<Vector3>();
        var uvs = new List<Vector2>();
        var vertIndex = new Dictionary<(int, float, float), int>();
        var bySurface = new SortedDictionary<int, List<int>>();
        for (int f = 0; f < polys.Count; f++)
        {
            var poly = polys[f];
            if (poly.Length < 3) continue;
            int tag;
            if (!polyTag.TryGetValue(f, out tag)) tag = -1;
            List<int> tris;
            if (!bySurface.TryGetValue(tag, out tris)) bySurface[tag] = tris = new List<int>();
            var corner = new int[poly.Length];
            for (int i = 0; i < poly.Length; i++)
            {
                int v = poly[i];
                if (v >= points.Count) { error = "A polygon names a point the file does not have."; return null; }
                Vector2 t;
                if (!uvCorner.TryGetValue(((long)f << 32) | (uint)v, out t)) uv.TryGetValue(v, out t);
                if (flipV) t.y = 1f - t.y;
                var key = (v, t.x, t.y);
                if (!vertIndex.TryGetValue(key, out corner[i]))
                {
                    corner[i] = vertIndex[key] = verts.Count;
                    verts.Add(points[v]);
                    uvs.Add(t);
                }
            }
            // LightWave lists corners clockwise seen from the front, as Unity does.
            for (int i = 2; i < poly.Length; i++)
                if (flipWinding) tris.AddRange(new[] { corner[0], corner[i], corner[i - 1] });
                else tris.AddRange(new[] { corner[0], corner[i - 1], corner[i] });
        }

        var mesh = new Mesh();
        mesh.name = baseName;
        if (verts.Count > 65535) mesh.indexFormat = UnityEngine.Rendering.IndexFormat.UInt32;
        mesh.vertices = verts.ToArray();
        mesh.uv = uvs.ToArray();
        mesh.subMeshCount = bySurface.Count;
        var materials = new Material[bySurface.Count];
        int s = 0;
        foreach (var kv in bySurface)
        {
            mesh.SetTriangles(kv.Value.ToArray(), s);
            materials[s++] = ModelImporter.NewMaterial(kv.Key >= 0 && kv.Key < tags.Count ? tags[kv.Key] : "Default");
        }
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
        return ModelImporter.BuildModel(baseName, mesh, materials, false);
    }

    static string Dump(byte[] b, int p, int end, int depth)
    {
        var sb = new StringBuilder();
        while (p + 8 <= end)
        {
            int size = (int)U4(b, p + 4);
            string id = Id(b, p);
            sb.Append(' ', depth * 2).Append(id).Append(' ').Append(size);
            if (id == "FORM" && size >= 4)
                sb.Append(' ').Append(Id(b, p + 8)).Append('\n').Append(Dump(b, p + 12, Math.Min(end, p + 8 + size), depth + 1));
            else sb.Append('\n');
            p += 8 + size + (size & 1);
        }
        return sb.ToString();
    }

    static string Id(byte[] b, int p) => Encoding.ASCII.GetString(b, p, 4);
    static uint U4(byte[] b, int p) => (uint)(b[p] << 24 | b[p + 1] << 16 | b[p + 2] << 8 | b[p + 3]);
    static int U2(byte[] b, int p) => b[p] << 8 | b[p + 1];
    static float F4(byte[] b, int p) => BitConverter.Int32BitsToSingle((int)U4(b, p));

    // Variable-length index: two bytes, or four when the first byte is 0xFF.
    static int VX(byte[] b, ref int p)
    {
        if (b[p] != 0xFF) { p += 2; return U2(b, p - 2); }
        p += 4;
        return b[p - 3] << 16 | b[p - 2] << 8 | b[p - 1];
    }

    // Null-terminated string padded to an even length.
    static string S0(byte[] b, ref int p)
    {
        int start = p;
        while (b[p] != 0) p++;
        string s = Encoding.ASCII.GetString(b, start, p - start);
        p += (p - start) % 2 == 0 ? 2 : 1;
        return s;
    }
}
