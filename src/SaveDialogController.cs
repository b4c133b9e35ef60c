using UnityEngine;
using UnityEngine.UIElements;

public class SaveDialogController : MonoBehaviour
{
    public LayeredTextureExporter exporter;
    public TextureExportLink exportLink;
    public UVPreviewController uvPreview;
    // The dialog's choices: every submesh or the shown one, merged or a file per layer, and the
    // "keep saving to this file" tick box (on by default).
    public bool allSubmeshes = true;
    public bool merge = true;
    public bool keepLink = true;

    public void Initialize(UIDocument doc) { }

    // Save: asks where through the file dialog, then writes with the choices above.
    public void Show()
    {
        if (exporter != null) exporter.Export(allSubmeshes, merge, keepLink);
    }
}
