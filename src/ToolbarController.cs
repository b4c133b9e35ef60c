using UnityEngine;
using UnityEngine.UIElements;

public class ToolbarController : MonoBehaviour
{
    public SaveDialogController saveDialog;
    public UVPreviewController uvPreviewController;

    // The top bar's model button imports a model through the file dialog.
    public void Initialize(UIDocument doc, AppManager appManager)
    {
        var import = doc != null ? doc.rootVisualElement.Q<Button>("mesh-btn") : null;
        if (import != null && appManager != null) import.clicked += appManager.ImportModel;
    }
}
