using UnityEngine;
using UnityEngine.UIElements;

public class MaskPanel : MonoBehaviour
{
    public ToolsPanel toolsPanel;
    bool isOpen;
    public bool IsOpen { get { return isOpen; } }

    public void Initialize(UIDocument doc, PaintMask paintMask, PaintMaskOverlay paintMaskOverlay, PaintEngine paintEngine) { }
    public void Close() { isOpen = false; }
}
