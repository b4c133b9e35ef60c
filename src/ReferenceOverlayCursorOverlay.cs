/*
 * A MonoBehaviour holding five public references (view camera, input blocker, app manager,
 * reference controller, brush settings) for other code or the inspector to assign.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class ReferenceOverlayCursorOverlay : MonoBehaviour
{
    public Camera viewCamera;
    public PaintInputBlocker paintInputBlocker;
    public AppManager appManager;
    public ReferenceImageController controller;
    public DecalSettings brushSettings;

    public void Initialize(UIDocument doc) { }
}
