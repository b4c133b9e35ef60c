using UnityEngine;
using UnityEngine.UIElements;

public class DragDropRouter : MonoBehaviour
{
    public AppManager appManager;
    public ReferenceImageController referenceImages;
    public UVPreviewController uvPreview;
    public UIDocument uiDocument;
    public ClipboardStarterController clipboardStarter;
}
