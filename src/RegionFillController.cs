/*
 * Turns a region-fill tool on and off, and holds fifteen public references to the engine, camera,
 * input and settings components around it. SetActive records the state in regionActive and mirrors
 * it onto the PaintInputBlocker's regionFillToolActive flag, so the blocker knows to leave the
 * pointer alone; with no blocker assigned only the local flag changes.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class RegionFillController : MonoBehaviour
{
    public bool regionActive;
    public AppManager appManager;
    public PaintEngine paintEngine;
    public LayerManager layerManager;
    public DecalSettings settings;
    public ModelOpacityController opacity;
    public OrbitCamera orbitCamera;
    public Camera viewCamera;
    public PaintInputBlocker paintInputBlocker;
    public EyedropperController eyedropper;
    public ReferenceImageController referenceController;
    public GradientManager gradientManager;
    public PaintMask paintMask;
    public LiveRegionsStore liveRegionsStore;
    public BrushAngleCutoff brushAngle;
    public RegionReferenceCapture regionReferenceCapture;

    public void Initialize(UIDocument doc) { }
    public void SetActive(bool active)
    {
        regionActive = active;
        // The tool handles the pointer itself while it is on.
        if (paintInputBlocker != null) paintInputBlocker.regionFillToolActive = active;
    }
}
