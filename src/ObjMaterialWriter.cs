/*
 * Writes an OBJ's material files beside it, a .mtl and a .png that share the OBJ's file stem.
 * WriteBlankMaterial creates both with a white texture, and WriteAlbedoTexture later overwrites
 * that same .png. Both log an exception and return false instead of throwing.
 */
using System;
using System.IO;
using UnityEngine;

public static class ObjMaterialWriter
{
    // <name>.mtl naming mtlName, with a blank white <name>.png as its colour map.
    public static bool WriteBlankMaterial(string objPath, string mtlName, int resolution, out string matFileName, out string texFileName)
    {
        string stem = Path.GetFileNameWithoutExtension(objPath), dir = Path.GetDirectoryName(objPath);
        matFileName = stem + ".mtl";
        texFileName = stem + ".png";
        try
        {
            // Example: a resolution of 2 gives a 4x4 image, and 10000 gives 8192x8192.
            int size = Mathf.Clamp(resolution, 4, 8192);
            var tex = new Texture2D(size, size, TextureFormat.RGBA32, false);
            var px = new Color32[size * size];
            for (int i = 0; i < px.Length; i++) px[i] = new Color32(255, 255, 255, 255);
            tex.SetPixels32(px);
            tex.Apply();
            File.WriteAllBytes(Path.Combine(dir, texFileName), tex.EncodeToPNG());
            UnityEngine.Object.Destroy(tex);
            // map_Kd names the texture by bare file name, so it resolves beside the .mtl; Kd 1 1 1
            // leaves the map's colours unscaled.
            File.WriteAllText(Path.Combine(dir, matFileName),
                "newmtl " + mtlName + "\nKd 1 1 1\nmap_Kd " + texFileName + "\n");
            return true;
        }
        catch (Exception e)
        {
            Debug.LogWarning("[ObjMaterialWriter] " + e.Message);
            return false;
        }
    }

    // Overwrites the OBJ's colour map (<name>.png) with the texture.
    public static bool WriteAlbedoTexture(string objPath, Texture2D tex)
    {
        if (tex == null) return false;
        try
        {
            // ChangeExtension yields the same <stem>.png in the OBJ's folder that
            // WriteBlankMaterial references.
            File.WriteAllBytes(Path.ChangeExtension(objPath, ".png"), tex.EncodeToPNG());
            return true;
        }
        catch (Exception e)
        {
            Debug.LogWarning("[ObjMaterialWriter] " + e.Message);
            return false;
        }
    }
}
