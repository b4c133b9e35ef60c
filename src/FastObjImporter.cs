/*
 * Load reads geometry through the native bridge, rescans the OBJ text to split its triangle list
 * into submeshes, optionally mirrors X, and hands the mesh and one material per submesh to the
 * model builder. The MTL file named by the first mtllib line, or one beside the OBJ with its stem,
 * supplies diffuse textures by material name. Mirroring rewrites the bridge's arrays in place and
 * then reverses each triangle's winding. A bridge failure returns null with its error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Builds a model from an OBJ read by the native CWFastOBJ bridge. The bridge returns one
/// triangle list in face order; the g/o/usemtl lines read here split it into submeshes.
/// </summary>
public static class FastObjImporter
{
    public enum AxisConversion { None, FlipX }

    class Section
    {
        public string name, material;
        public List<int> indices = new List<int>();
    }

    public static GameObject Load(string path, AxisConversion axis, bool addCollider, bool importTextures, out string error)
    {
        CWFastOBJBridge.MeshData data;
        if (!CWFastOBJBridge.TryLoad(path, out data, out error)) return null;

        string mtlLib;
        var sections = Split(path, data.indices, out mtlLib);
        bool flip = axis == AxisConversion.FlipX;
        var positions = data.positions;
        var normals = data.normals;
        if (flip)
        {
            for (int i = 0; i < positions.Length; i++) positions[i].x = -positions[i].x;
            if (normals != null) for (int i = 0; i < normals.Length; i++) normals[i].x = -normals[i].x;
        }

        string baseName = Path.GetFileNameWithoutExtension(path);
        var mesh = new Mesh();
        mesh.name = baseName;
        // Above 65535 vertices 16-bit indices cannot reach them all, so 32-bit indices are chosen
        // before any triangles are set.
        if (positions.Length > 65535) mesh.indexFormat = UnityEngine.Rendering.IndexFormat.UInt32;
        mesh.vertices = positions;
        if (data.uvs != null) mesh.uv = data.uvs;
        mesh.subMeshCount = sections.Count;
        var textures = importTextures ? ReadMaterialTextures(path, mtlLib) : null;
        var materials = new Material[sections.Count];
        for (int s = 0; s < sections.Count; s++)
        {
            var tris = sections[s].indices;
            // Mirroring one axis turns the faces inside out; swapping two corners turns them back.
            if (flip) for (int t = 0; t < tris.Count; t += 3) { int a = tris[t + 1]; tris[t + 1] = tris[t + 2]; tris[t + 2] = a; }
            mesh.SetTriangles(tris.ToArray(), s);
            string texPath;
            // A texture is attached only when the section has a usemtl name that the MTL map
            // holds.
            materials[s] = ModelImporter.NewMaterial(sections[s].name);
            if (textures != null && sections[s].material != null && textures.TryGetValue(sections[s].material, out texPath))
                materials[s].mainTexture = ImageFileLoader.Load(texPath);
        }
        // Computed normals come from the already re-wound triangles, which is why this step
        // follows SetTriangles.
        if (normals != null) mesh.normals = normals; else mesh.RecalculateNormals();
        mesh.RecalculateBounds();
        return ModelImporter.BuildModel(baseName, mesh, materials, addCollider);
    }

    // One section per distinct group/material pair, in first-seen order. If the faces counted here
    // do not match the bridge's triangles, the whole mesh stays one section.
    static List<Section> Split(string path, int[] indices, out string mtlLib)
    {
        mtlLib = null;
        var sections = new List<Section>();
        var byKey = new Dictionary<string, Section>();
        string group = null, material = null;
        // tri counts the bridge's triangles consumed so far, in face order.
        int tri = 0, triCount = indices.Length / 3;
        foreach (var raw in File.ReadLines(path))
        {
            var tk = raw.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (tk.Length == 0) continue;
            string rest = tk.Length > 1 ? string.Join(" ", tk, 1, tk.Length - 1) : "";
            if (tk[0] == "g" || tk[0] == "o") group = rest;
            else if (tk[0] == "usemtl") material = rest;
            else if (tk[0] == "mtllib" && mtlLib == null) mtlLib = rest;
            else if (tk[0] == "f")
            {
                // Group and material are joined with a newline, so g A under usemtl B and g A
                // under usemtl C form two sections; a section is named by its group, else its
                // material.
                string key = group + "\n" + material;
                Section sec;
                if (!byKey.TryGetValue(key, out sec))
                {
                    sec = new Section { name = !string.IsNullOrEmpty(group) ? group : material, material = material };
                    byKey[key] = sec;
                    sections.Add(sec);
                }
                // A face with k corners is counted as k - 2 triangles: f 1 2 3 4 has five tokens,
                // so n starts at 2 and two triangles are taken; tri < triCount stops at the end of
                // the bridge's list.
                for (int n = tk.Length - 3; n > 0 && tri < triCount; n--, tri++)
                    sec.indices.AddRange(new[] { indices[tri * 3], indices[tri * 3 + 1], indices[tri * 3 + 2] });
            }
        }
        // More faces than triangles stop at triCount without falling back, so only a shortfall or
        // no faces at all gives one section, named after the file and without a material.
        if (tri != triCount || sections.Count == 0)
            sections = new List<Section> { new Section { name = Path.GetFileNameWithoutExtension(path), indices = new List<int>(indices) } };
        // Sections still unnamed take their position, so the third becomes Submesh2.
        foreach (var s in sections) if (string.IsNullOrEmpty(s.name)) s.name = "Submesh" + sections.IndexOf(s);
        return sections;
    }

    // newmtl name -> existing map_Kd file (the last token on the line, relative to the OBJ's folder).
    static Dictionary<string, string> ReadMaterialTextures(string objPath, string mtlLib)
    {
        string folder = Path.GetDirectoryName(objPath) ?? "";
        string mtlPath = Path.Combine(folder, mtlLib ?? Path.GetFileNameWithoutExtension(objPath) + ".mtl");
        if (!File.Exists(mtlPath)) return null;
        var result = new Dictionary<string, string>();
        string current = null;
        foreach (var raw in File.ReadLines(mtlPath))
        {
            var tk = raw.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (tk.Length < 2) continue;
            if (tk[0] == "newmtl") current = string.Join(" ", tk, 1, tk.Length - 1);
            else if (tk[0] == "map_Kd" && current != null)
            {
                // Only the last token is taken as the file, so options written before it are
                // skipped, and a later map_Kd for the same material replaces an earlier one.
                string full = Path.Combine(folder, tk[tk.Length - 1]);
                if (File.Exists(full)) result[current] = full;
            }
        }
        return result;
    }
}
