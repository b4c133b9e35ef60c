/*
 * Writes one submesh of a mesh to an OBJ text file, optionally naming an MTL, and builds a model
 * root from a list of such OBJs through FastObjImporter. Each child gets a name and, when a PNG
 * with the same base name sits beside its OBJ, that texture. Passing flipX on both sides mirrors X
 * on write and again on load, and the write also reverses face winding, so a written submesh reads
 * back in the same space.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

public static class ProjectMeshIO
{
    // One submesh as an OBJ, positions taken through toRootLocal; flipX converts to/from OBJ's right-handed axes.
    public static bool WriteSubmeshObj(Mesh mesh, int submesh, Matrix4x4 toRootLocal, string objPath, string mtlFileName, string texFileName, bool flipX)
    {
        // A null mesh or a submesh index out of range returns false without writing a file.
        if (mesh == null || submesh < 0 || submesh >= mesh.subMeshCount) return false;
        // The invariant culture makes every number use '.' as its decimal mark, whatever the
        // system locale.
        var ci = CultureInfo.InvariantCulture;
        var sb = new StringBuilder();
        if (!string.IsNullOrEmpty(mtlFileName)) sb.Append("mtllib ").Append(mtlFileName).Append('\n');
        Vector3[] v = mesh.vertices;
        Vector3[] n = mesh.normals;
        Vector2[] uv = mesh.uv;
        // Normals and UVs are written only when there is exactly one per vertex; otherwise faces
        // refer to positions alone.
        bool hasN = n != null && n.Length == v.Length, hasUv = uv != null && uv.Length == v.Length;
        float sx = flipX ? -1f : 1f;
        // Every vertex of the mesh is written, even those the submesh does not use, so face
        // indices can stay the mesh's own indices.
        foreach (var p in v)
        {
            // MultiplyPoint3x4 applies rotation, scale and translation without a projective
            // divide.
            Vector3 q = toRootLocal.MultiplyPoint3x4(p);
            sb.AppendFormat(ci, "v {0} {1} {2}\n", q.x * sx, q.y, q.z);
        }
        if (hasUv) foreach (var t in uv) sb.AppendFormat(ci, "vt {0} {1}\n", t.x, t.y);
        if (hasN)
            foreach (var d in n)
            {
                // Normals go through MultiplyVector, which ignores translation, and are then
                // renormalised because scale changes their length.
                Vector3 q = toRootLocal.MultiplyVector(d).normalized;
                sb.AppendFormat(ci, "vn {0} {1} {2}\n", q.x * sx, q.y, q.z);
            }
        if (!string.IsNullOrEmpty(mtlFileName)) sb.Append("usemtl ").Append(MaterialName(objPath, mtlFileName)).Append('\n');
        int[] tri = mesh.GetTriangles(submesh);
        // The condition stops at the last full triangle, so a trailing partial index group is
        // ignored.
        for (int i = 0; i + 2 < tri.Length; i += 3)
        {
            // OBJ indices start at 1, so mesh index 0 is written as 1.
            int a = tri[i] + 1, b = tri[i + 1] + 1, c = tri[i + 2] + 1;
            // Swapping the second and third corners reverses the winding that the X mirror would
            // otherwise turn inside out; (1,2,3) becomes (1,3,2).
            if (flipX) { int t = b; b = c; c = t; }
            sb.Append('f').Append(Corner(a, hasUv, hasN)).Append(Corner(b, hasUv, hasN)).Append(Corner(c, hasUv, hasN)).Append('\n');
        }
        // Only the file write is guarded: an IO failure logs a warning and returns false.
        try
        {
            File.WriteAllText(objPath, sb.ToString());
            return true;
        }
        catch (Exception e)
        {
            Debug.LogWarning("[ProjectMeshIO] " + e.Message);
            return false;
        }
    }

    // The first material the .mtl beside the OBJ declares, else the OBJ's name.
    static string MaterialName(string objPath, string mtlFileName)
    {
        // Returns the first newmtl name in the MTL beside the OBJ, or the OBJ's file name when the
        // MTL is missing or declares none.
        string mtl = Path.Combine(Path.GetDirectoryName(objPath) ?? "", mtlFileName);
        if (File.Exists(mtl))
            foreach (var line in File.ReadLines(mtl))
                if (line.StartsWith("newmtl ")) return line.Substring(7).Trim();
        return Path.GetFileNameWithoutExtension(objPath);
    }

    static string Corner(int i, bool uv, bool n)
    {
        // For index 5 this gives " 5/5/5" with UV and normal, " 5/5" with UV only, " 5//5" with
        // normal only, and " 5" with neither.
        return " " + i + (uv || n ? "/" + (uv ? i.ToString() : "") : "") + (n ? "/" + i : "");
    }

    // A model root with one child per OBJ, each textured from its MTL's colour map.
    public static GameObject BuildModelFromObjPaths(List<string> objPaths, List<string> mtlNames, string name, bool flipX)
    {
        // A null or empty path list returns null without creating a root.
        if (objPaths == null || objPaths.Count == 0) return null;
        var root = new GameObject(name);
        for (int i = 0; i < objPaths.Count; i++)
        {
            string error;
            var model = FastObjImporter.Load(objPaths[i], flipX ? FastObjImporter.AxisConversion.FlipX : FastObjImporter.AxisConversion.None, false, false, out error);
            // If any OBJ fails to load, the root built so far is destroyed and the whole call
            // returns null.
            if (model == null)
            {
                Debug.LogWarning("[ProjectMeshIO] " + objPaths[i] + ": " + error);
                UnityEngine.Object.Destroy(root);
                return null;
            }
            var filter = model.GetComponentInChildren<MeshFilter>();
            var child = filter.gameObject;
            // The first mesh child is moved under the root, keeping its local transform, before
            // the imported wrapper is destroyed, so the child is not destroyed with it.
            child.transform.SetParent(root.transform, false);
            UnityEngine.Object.Destroy(model);
            // The child, its mesh and its material all take the name from mtlNames at the same
            // index, or the OBJ's file name when the list is shorter.
            child.name = filter.sharedMesh.name = mtlNames != null && i < mtlNames.Count ? mtlNames[i] : Path.GetFileNameWithoutExtension(objPaths[i]);
            var mat = child.GetComponent<MeshRenderer>().sharedMaterial;
            mat.name = child.name;
            // The texture is looked up at the OBJ path with ".png" in place of the extension, so
            // "mesh_0.obj" reads "mesh_0.png".
            var tex = ImageFileLoader.Load(Path.ChangeExtension(objPaths[i], ".png"));
            if (tex != null) mat.mainTexture = tex;
        }
        return root;
    }
}
