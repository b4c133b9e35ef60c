/*
 * Holds references to the tools panel, eyedropper controller, paint engine, paint input blocker
 * and orbit camera.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class EyedropperCursorOverlay : MonoBehaviour
{
    public ToolsPanel toolsPanel;
    public EyedropperController eyedropper;
    public PaintEngine paintEngine;
    public PaintInputBlocker paintInputBlocker;
    public OrbitCamera orbitCamera;

    public void Initialize(UIDocument doc) { }
}
