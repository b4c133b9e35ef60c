using UnityEngine;
using UnityEngine.UIElements;

public class LineCursorOverlay : MonoBehaviour
{
    public LineToolController lineTool;
    public PaintEngine paintEngine;
    public Camera viewCamera;
    public PaintInputBlocker paintInputBlocker;
    public DecalSettings brushSettings;

    public void Initialize(UIDocument doc) { }
}
