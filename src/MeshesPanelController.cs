using UnityEngine;
using UnityEngine.UIElements;

public class MeshesPanelController : MonoBehaviour
{
    public PaintEngine paintEngine;
    public SubmeshVisibilityController submeshVisibility;
    public UVPreviewController uvPreview;
    public SubmeshSelectionController submeshSelection;
    public AppManager appManager;
    public UVUnwrapController uvUnwrapController;
    public ModeController modeController;
    public SubmeshPriorityController submeshPriority;
    public ModelOpacityController modelOpacity;

    public void Initialize(UIDocument doc, PaintEngine paintEngine, SubmeshVisibilityController submeshVisibilityController) { }
}
