/*
 * Exports the current grass card. ExportCardMesh writes the first mesh found under the loaded
 * model as an OBJ file chosen in a save dialog, then reports the result on the status bar.
 * ExportTexture hands the work to the layered texture exporter.
 */
using TriLibCore.SFB;
using UnityEngine;

public class GrassExporter : MonoBehaviour
{
    public PaintEngine paintEngine;
    public LayerManager layerManager;
    public LayeredTextureExporter layeredExporter;
    public TextureExporter textureExporter;
    public GrassController grass;
    public GrassCardBuilder builder;
    public StatusBarController statusBar;
    public void ExportCardMesh()
    {
        // The model is reached through grass.appManager.modelImporter, and any missing link gives
        // null and the "No grass card" message.
        var model = grass != null && grass.appManager != null && grass.appManager.modelImporter != null ? grass.appManager.modelImporter.currentModel : null;
        var mf = model != null ? model.GetComponentInChildren<MeshFilter>() : null;
        if (mf == null || mf.sharedMesh == null)
        {
            if (statusBar != null) statusBar.SetStatus("No grass card to export.");
            return;
        }
        var dlg = StandaloneFileBrowser.SaveFilePanel("Export Grass Card Mesh", ImageDialogFolder.Start(), "GrassCard", "obj");
        // A cancelled dialog returns quietly, without any status message.
        if (dlg == null || !dlg.HasData) return;
        // Writes submesh 0 only, with an identity transform, to the chosen path.
        bool ok = ProjectMeshIO.WriteSubmeshObj(mf.sharedMesh, 0, Matrix4x4.identity, dlg.Name, null, null, true);
        if (statusBar != null) statusBar.SetStatus(ok ? "Grass card mesh exported." : "Could not write the grass card mesh.");
    }
    public void ExportTexture()
    {
        if (layeredExporter != null) layeredExporter.Export(false, true, false);
    }
}
