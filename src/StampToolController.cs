/*
 * Holds an on/off flag with references to the camera, paint engine, layers, masks, brush modifiers
 * and symmetry components.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class StampToolController : MonoBehaviour
{
    public bool stampActive;
    public AppManager appManager;
    public Camera viewCamera;
    public PaintEngine paintEngine;
    public LayerManager layerManager;
    public OrbitCamera orbitCamera;
    public PaintInputBlocker paintInputBlocker;
    public UIDocument uiDocument;
    public ReferenceImageController refController;
    public PaintMask paintMask;
    public DecalSettings brushSettings;
    public BrushAngleCutoff brushAngle;
    public DecalBrushController seamFixBrush;
    public ShiftStrokeModifier shiftStroke;
    public StrokeDepthLock depthLock;
    public SymmetrySettings symmetry;
    public SymmetryPlaneOverlay symmetryPlaneOverlay;

    /// <summary>
    /// Changing state here keeps stampActive and the blocker's stampToolActive equal; writing
    /// stampActive directly would leave the blocker's flag behind, and with no blocker assigned
    /// only stampActive changes.
    /// </summary>
    public void SetActive(bool active)
    {
        stampActive = active;
        // The tool handles the pointer itself while it is on.
        if (paintInputBlocker != null) paintInputBlocker.stampToolActive = active;
    }
}
