/*
 * Moves paint between two UV layouts of the same faces: BuildTransferTexture loads both OBJ meshes
 * and the painted image, rasterizes every new-layout triangle, and fills each covered texel from
 * the old layout's matching point; the two layer methods write the result into a new or an
 * existing layer.
 */
using UnityEngine;

public class UVTransferBaker : MonoBehaviour
{
    public AppManager appManager;
    public PaintEngine paintEngine;
    public LayerManager layerManager;
    public StatusBarController statusBar;

    // Repaints the old layout's texture into the new layout, triangle for triangle (both OBJs list the same faces).
    public Texture2D BuildTransferTexture(string oldObjPath, string newObjPath, string paintedPngPath, out string dbg)
    {
        CWFastOBJBridge.MeshData oldM, newM;
        string err;
        if (!CWFastOBJBridge.TryLoad(oldObjPath, out oldM, out err) || !oldM.hasUvs) { dbg = "old layout: " + (err ?? "no UVs"); return null; }
        if (!CWFastOBJBridge.TryLoad(newObjPath, out newM, out err) || !newM.hasUvs) { dbg = "new layout: " + (err ?? "no UVs"); return null; }
        // Equal index counts are the only match check, so index t must name the same corner in
        // both files.
        if (oldM.indices.Length != newM.indices.Length) { dbg = "the two layouts have different faces"; return null; }
        var painted = ImageFileLoader.Load(paintedPngPath);
        if (painted == null) { dbg = "painted texture: " + ImageFileLoader.LastError; return null; }
        // The new layout's own colour map, written blank at the size the rebuild chose, sets the size.
        var album = ImageFileLoader.Load(System.IO.Path.ChangeExtension(newObjPath, ".png"));
        int w = album != null ? album.width : painted.width, h = album != null ? album.height : painted.height;
        if (album != null) Object.Destroy(album);
        // Texels that no triangle covers keep the default Color (0,0,0,0), transparent black.
        var px = new Color[w * h];
        for (int t = 0; t + 2 < newM.indices.Length; t += 3)
        {
            Vector2 oa = oldM.uvs[oldM.indices[t]], ob = oldM.uvs[oldM.indices[t + 1]], oc = oldM.uvs[oldM.indices[t + 2]];
            MeshBakeRasterizer.ForEachTexel(newM.uvs[newM.indices[t]], newM.uvs[newM.indices[t + 1]], newM.uvs[newM.indices[t + 2]], w, h, (k, w0, w1, w2) =>
            {
                // The new triangle's weights, reapplied to the old corners, give the old UV:
                // weights (0.5, 0.5, 0) land midway between oa and ob.
                Vector2 o = oa * w0 + ob * w1 + oc * w2;
                // GetPixelBilinear takes coordinates from 0 to 1, so old UVs sample directly
                // whatever the painted image's size.
                px[k] = painted.GetPixelBilinear(o.x, o.y);
            });
        }
        Object.Destroy(painted);
        var tex = new Texture2D(w, h, TextureFormat.RGBA32, false);
        tex.SetPixels(px);
        tex.Apply();
        dbg = "ok";
        return tex;
    }

    /// <summary>
    /// Returns the new layer's index, or -1 without a layer manager or texture; a negative AddLayer
    /// result skips the write and is returned unchanged.
    /// </summary>
    public int AddTransferLayer(Texture2D tex)
    {
        if (layerManager == null || tex == null) return -1;
        int index = layerManager.AddLayer("UV Transfer");
        if (index >= 0) layerManager.OverwriteLayerWithImage(index, tex, 0);
        return index;
    }

    public bool ApplyTransferToSubmeshLayer(Texture2D tex, int layerIdx, int submeshIdx)
    {
        if (layerManager == null || tex == null || layerIdx < 0) return false;
        layerManager.OverwriteLayerWithImage(layerIdx, tex, submeshIdx);
        return true;
    }
}
