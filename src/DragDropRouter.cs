using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;

public class DragDropRouter : MonoBehaviour
{
    public AppManager appManager;
    public ReferenceImageController referenceImages;
    public UVPreviewController uvPreview;
    public UIDocument uiDocument;
    public ClipboardStarterController clipboardStarter;
    CWDragDropReceiver receiver;

    void Start()
    {
        receiver = CWDragDropReceiver.Instance;
        if (receiver != null) receiver.FilesDropped += Route;
    }

    void OnDestroy()
    {
        if (receiver != null) receiver.FilesDropped -= Route;
    }

    // Dropped files are imported as the New Project window imports picked files: the model loads,
    // images become the plane on an empty scene or reference windows.
    public void Route(string[] paths)
    {
        var window = clipboardStarter != null ? clipboardStarter.newProjectWindow : null;
        if (window != null) window.ImportPaths(new List<string>(paths));
        else Debug.LogWarning("[DragDropRouter] No New Project window to import the dropped files.");
    }
}
