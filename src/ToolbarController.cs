using UnityEngine;
using UnityEngine.UIElements;

public class ToolbarController : MonoBehaviour
{
    public SaveDialogController saveDialog;
    public UVPreviewController uvPreviewController;

    public void Initialize(UIDocument doc, AppManager appManager) { }
}
