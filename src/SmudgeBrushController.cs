/*
 * Turns a smudge tool on and off: SetActive stores the state in isActive and copies it to the
 * input blocker's smudgeToolActive flag when a blocker is assigned. The other public fields
 * reference the camera, paint, layer, brush and stroke components.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class SmudgeBrushController : MonoBehaviour
{
    public AppManager appManager;
    public Camera viewCamera;
    public PaintEngine paintEngine;
    public LayerManager layerManager;
    public OrbitCamera orbitCamera;
    public PaintInputBlocker paintInputBlocker;
    public UIDocument uiDocument;
    public DecalSettings brushSettings;
    public DecalBrushController seamFixBrush;
    public ShiftStrokeModifier shiftStroke;
    public StrokeDepthLock depthLock;
    public bool isActive;

    public void SetActive(bool active)
    {
        isActive = active;
        // The tool handles the pointer itself while it is on.
        if (paintInputBlocker != null) paintInputBlocker.smudgeToolActive = active;
    }
}
