using UnityEngine;

public class CopyImageController : MonoBehaviour
{
    public PaintEngine paintEngine;
    public LayerManager layerManager;
    public UVPreviewController uvPreview;
    public StatusBarController statusBar;
    public TrialWatermark trialWatermark;

    XDPaint.PaintManager CurrentManager()
    {
        if (paintEngine == null) return null;
        int idx = uvPreview != null && uvPreview.previewPanel != null ? uvPreview.previewPanel.currentSubmeshIndex : 0;
        var pm = paintEngine.GetPaintManagerByIndex(idx);
        return pm != null && pm.Initialized ? pm : null;
    }

    public void CopyResultToClipboard()
    {
        var pm = CurrentManager();
        Copy(pm == null ? null : pm.GetResultTexture(true), "merged result");
    }

    public void CopyLayerToClipboard(int layerIndex)
    {
        var pm = CurrentManager();
        Texture2D tex = null;
        if (pm != null && pm.LayersController != null && layerIndex >= 0 && layerIndex < pm.LayersController.Layers.Count)
            tex = ReadBack(pm.LayersController.Layers[layerIndex].RenderTexture);
        Copy(tex, "layer");
    }

    public static Texture2D ReadBack(RenderTexture rt)
    {
        if (rt == null) return null;
        var tex = new Texture2D(rt.width, rt.height, TextureFormat.ARGB32, false);
        var prev = RenderTexture.active;
        RenderTexture.active = rt;
        tex.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0, false);
        tex.Apply();
        RenderTexture.active = prev;
        return tex;
    }

    void Copy(Texture2D tex, string what)
    {
        if (tex == null)
        {
            Report("Nothing to copy.");
            return;
        }
        if (trialWatermark != null) trialWatermark.ApplyIfTrial(tex);
        Report(CWClipboardBridge.TrySetImage(tex) ? "Copied " + what + " to the clipboard." : "Could not copy to the clipboard.");
        Destroy(tex);
    }

    void Report(string msg)
    {
        if (statusBar != null) statusBar.SetStatus(msg);
    }
}
