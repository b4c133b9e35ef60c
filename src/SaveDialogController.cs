using UnityEngine;
using UnityEngine.UIElements;

public class SaveDialogController : MonoBehaviour
{
    public LayeredTextureExporter exporter;
    public TextureExportLink exportLink;
    public UVPreviewController uvPreview;
    public bool isOpen;

    public void Initialize(UIDocument doc) { }
    public void Show() { isOpen = true; }
}
