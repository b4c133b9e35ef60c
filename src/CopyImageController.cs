/*
 * Copies the merged paint result or a single layer to the clipboard. It uses the paint manager for
 * the submesh the UV preview shows, or index 0 without a preview. Every outcome is reported on the
 * status bar.
 */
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
        // A manager that exists but has not finished initializing counts as absent, which leads to
        // "Nothing to copy."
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
        Copy(pm == null ? null : LayeredTextureExporter.ReadLayer(pm, layerIndex), "layer");
    }

    void Copy(Texture2D tex, string what)
    {
        if (tex == null)
        {
            Report("Nothing to copy.");
            return;
        }
        // The watermark goes onto this copy of the texture before it reaches the clipboard.
        if (trialWatermark != null) trialWatermark.ApplyIfTrial(tex);
        Report(CWClipboardBridge.TrySetImage(tex) ? "Copied " + what + " to the clipboard." : "Could not copy to the clipboard.");
        // The texture is destroyed whether or not the clipboard accepted it, so callers pass a
        // texture made just for this copy.
        Destroy(tex);
    }

    void Report(string msg)
    {
        if (statusBar != null) statusBar.SetStatus(msg);
    }
}
