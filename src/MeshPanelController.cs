using UnityEngine;
using UnityEngine.UIElements;

public class MeshPanelController : MonoBehaviour
{
    public AppManager appManager;
    public ModelImporter modelImporter;
    public LODResolver lodResolver;
    public NewProjectWindowController newProjectWindow;
    public UVPreviewController uvPreview;
    public void ClearFromMenu()
    {
        if (appManager != null) appManager.ClearScene();
    }
    public void Initialize(UIDocument doc, AppManager appManager) { }
}
