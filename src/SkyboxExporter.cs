/*
 * Exports the skybox through the layered texture exporter.
 */
using UnityEngine;

public class SkyboxExporter : MonoBehaviour
{
    public PaintEngine paintEngine;
    public LayerManager layerManager;
    public LayeredTextureExporter layeredExporter;
    public TextureExporter textureExporter;
    public SkyboxController skybox;
    public StatusBarController statusBar;
    public void ExportSkybox()
    {
        // Same argument order as SaveDialogController's Export call: all submeshes, layers merged,
        // no file link kept; skipped without an exporter.
        if (layeredExporter != null) layeredExporter.Export(true, true, false);
    }
}
