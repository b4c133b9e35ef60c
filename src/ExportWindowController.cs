using UnityEngine;
using UnityEngine.UIElements;

public class ExportWindowController : MonoBehaviour
{
    public ExportTargetSettings exportTargetSettings;
    public PaintEngine paintEngine;
    public SaveDialogController saveDialog;
    public PbrExporter pbrExporter;
    public RobloxExportDialogController robloxExportDialog;
    public RobloxAvatarController robloxAvatar;
    public RobloxR15ExportDialogController r15ExportDialog;
    public RobloxR15AvatarController r15Avatar;
    public PolytoriaClothingExporter polytoriaExporter;
    public PolytoriaAvatarController polytoriaAvatar;
    public GrassExporter grassExporter;
    public GrassController grassController;
    public StatusBarController statusBar;
    public UVPreviewController uvPreview;
    public TextureExportLink exportLink;
    public LayeredTextureExporter layeredExporter;
    public CopyImageController copyImage;

    public void Initialize(UIDocument doc) { }

    // Writes to the linked file; without a link it asks where, like Export As.
    public void Export()
    {
        if (layeredExporter == null || !layeredExporter.ExportToLink()) ExportAs();
    }

    // Reopens the export texture settings (the save dialog) to choose another file or options.
    public void ExportAs()
    {
        if (saveDialog != null) saveDialog.Show();
    }

    // The PBR set (the paint and its derived maps) for the chosen target engine.
    public void ExportPbrSet()
    {
        if (pbrExporter != null && exportTargetSettings != null) pbrExporter.ExportSet(exportTargetSettings.target);
    }

    public void ExportVisibleTextureOnce()
    {
        if (layeredExporter != null) layeredExporter.ExportVisibleSubmeshOnce();
    }
}
