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
    public void SetActive(bool active)
    {
        isActive = active;
        // The focus tools pick with the pointer, so painting is off while the group is on.
        if (paintInputBlocker != null) paintInputBlocker.focusToolGroupActive = active;
    }
}
