/*
 * Exports clothing by calling the layered exporter with three fixed flags. Without an exporter it
 * does nothing.
 */
using UnityEngine;

public class PolytoriaClothingExporter : MonoBehaviour
{
    public PaintEngine paintEngine;
    public LayerManager layerManager;
    public LayeredTextureExporter layeredExporter;
    public TextureExporter textureExporter;
    public PolytoriaAvatarController avatar;
    public StatusBarController statusBar;
    public void ExportClothing()
    {
        if (layeredExporter != null) layeredExporter.Export(false, true, false);
    }
}
