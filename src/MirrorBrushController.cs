/*
 * Holds the mirror brush's state and collaborators. SetActive records whether the tool is on and
 * passes the same flag to the paint input blocker.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class MirrorBrushController : MonoBehaviour
{
    public bool mirrorActive;
    public AppManager appManager;
    public Camera viewCamera;
    public PaintEngine paintEngine;
    public LayerManager layerManager;
    public OrbitCamera orbitCamera;
    public PaintInputBlocker paintInputBlocker;
    public UIDocument uiDocument;
    public DecalSettings brushSettings;
    public DecalBrushController seamFixBrush;
    public SymmetrizeController symmetrize;

    public void SetActive(bool active)
    {
        // mirrorActive is public, so setting it directly skips the blocker update; SetActive keeps
        // the two in step.
        mirrorActive = active;
        // The tool handles the pointer itself while it is on.
        if (paintInputBlocker != null) paintInputBlocker.mirrorBrushActive = active;
    }
}
