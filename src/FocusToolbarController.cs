using UnityEngine;
using UnityEngine.UIElements;

public class FocusToolbarController : MonoBehaviour
{
    public FaceToolController faceTool;
    public FocusMeshToolController focusMeshTool;
    public PickBottomToolController pickBottomTool;
    public PaintInputBlocker paintInputBlocker;
    public bool isActive;

    public void Initialize(UIDocument doc) { }
    public void SetActive(bool active) { isActive = active; }
}
