/*
 * Holds the fill tool's on state, its radius (0.05 by default) and scene references. SetActive
 * mirrors the on state into the paint input blocker, so the two flags stay in step.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class PolygonFillController : MonoBehaviour
{
    public bool fillActive;
    public float fillRadius = 0.05f;
    public PaintEngine paintEngine;
    public LayerManager layerManager;
    public AppManager appManager;
    public PaintInputBlocker paintInputBlocker;
    public OrbitCamera orbitCamera;
    public Camera viewCamera;
    public PaintMask paintMask;
    public DecalSettings settings;

    public void Initialize(UIDocument doc) { }
    public void SetActive(bool active)
    {
        // The tool's own flag is always set; only the blocker's copy is skipped when no blocker is
        // assigned.
        fillActive = active;
        // The tool handles the pointer itself while it is on.
        if (paintInputBlocker != null) paintInputBlocker.fillToolActive = active;
    }
}
