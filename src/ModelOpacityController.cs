using System;
using System.Collections.Generic;
using UnityEngine;

public class ModelOpacityController : MonoBehaviour
{
    public ModelImporter modelImporter;
    public AppManager appManager;
    public PaintEngine paintEngine;
    public StatusBarController statusBar;
    public event Action OnChanged;

    // Positional submesh indices (the paint engine's manager order) whose material shows through.
    public readonly HashSet<int> transparentSubmeshes = new HashSet<int>();

    public void Initialize()
    {
        if (modelImporter != null) modelImporter.OnModelLoaded += Detect;
    }

    void OnDestroy()
    {
        if (modelImporter != null) modelImporter.OnModelLoaded -= Detect;
    }

    public bool IsSubmeshTransparent(int submesh) { return transparentSubmeshes.Contains(submesh); }

    // Walks renderers and submeshes in the order PaintEngine.SetupPaintManagers does.
    void Detect(GameObject model)
    {
        transparentSubmeshes.Clear();
        int positional = 0;
        if (model != null)
            foreach (Renderer r in model.GetComponentsInChildren<Renderer>(true))
            {
                var smr = r as SkinnedMeshRenderer;
                var mf = r.GetComponent<MeshFilter>();
                Mesh mesh = smr != null ? smr.sharedMesh : mf != null ? mf.sharedMesh : null;
                if (mesh == null) continue;
                Material[] mats = r.sharedMaterials;
                for (int s = 0; s < mesh.subMeshCount; s++, positional++)
                    if (mats != null && s < mats.Length && IsTransparent(mats[s])) transparentSubmeshes.Add(positional);
            }
        if (OnChanged != null) OnChanged();
    }

    // Transparent queue, a colour with alpha below 1, or a readable main texture with see-through texels.
    static bool IsTransparent(Material m)
    {
        if (m == null) return false;
        if (m.renderQueue >= 3000 || (m.HasProperty("_Color") && m.color.a < 1f)) return true;
        var tex = m.mainTexture as Texture2D;
        if (tex == null || !tex.isReadable) return false;
        foreach (Color32 c in tex.GetPixels32()) if (c.a < 255) return true;
        return false;
    }
}
