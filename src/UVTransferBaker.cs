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
        if (oldM.indices.Length != newM.indices.Length) { dbg = "the two layouts have different faces"; return null; }
        var painted = ImageFileLoader.Load(paintedPngPath);
        if (painted == null) { dbg = "painted texture: " + ImageFileLoader.LastError; return null; }
        int w = painted.width, h = painted.height;
        var px = new Color[w * h];
        for (int t = 0; t + 2 < newM.indices.Length; t += 3)
        {
            Vector2 a = Scale(newM.uvs[newM.indices[t]], w, h), b = Scale(newM.uvs[newM.indices[t + 1]], w, h), c = Scale(newM.uvs[newM.indices[t + 2]], w, h);
            Vector2 oa = oldM.uvs[oldM.indices[t]], ob = oldM.uvs[oldM.indices[t + 1]], oc = oldM.uvs[oldM.indices[t + 2]];
            float area = (b.x - a.x) * (c.y - a.y) - (c.x - a.x) * (b.y - a.y);
            if (Mathf.Abs(area) < 1e-9f) continue;
            int x0 = Mathf.Max(0, Mathf.FloorToInt(Mathf.Min(a.x, Mathf.Min(b.x, c.x)))), x1 = Mathf.Min(w - 1, Mathf.CeilToInt(Mathf.Max(a.x, Mathf.Max(b.x, c.x))));
            int y0 = Mathf.Max(0, Mathf.FloorToInt(Mathf.Min(a.y, Mathf.Min(b.y, c.y)))), y1 = Mathf.Min(h - 1, Mathf.CeilToInt(Mathf.Max(a.y, Mathf.Max(b.y, c.y))));
            for (int y = y0; y <= y1; y++)
                for (int x = x0; x <= x1; x++)
                {
                    Vector2 p = new Vector2(x + 0.5f, y + 0.5f);
                    float w0 = ((b.x - p.x) * (c.y - p.y) - (c.x - p.x) * (b.y - p.y)) / area;
                    float w1 = ((c.x - p.x) * (a.y - p.y) - (a.x - p.x) * (c.y - p.y)) / area;
                    float w2 = 1f - w0 - w1;
                    if (w0 < -1e-4f || w1 < -1e-4f || w2 < -1e-4f) continue;
                    Vector2 o = oa * w0 + ob * w1 + oc * w2;
                    px[y * w + x] = painted.GetPixelBilinear(o.x, o.y);
                }
        }
        Object.Destroy(painted);
        var tex = new Texture2D(w, h, TextureFormat.RGBA32, false);
        tex.SetPixels(px);
        tex.Apply();
        dbg = "ok";
        return tex;
    }

    static Vector2 Scale(Vector2 uv, int w, int h) { return new Vector2(uv.x * w, uv.y * h); }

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
