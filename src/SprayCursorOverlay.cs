/*
 * Holds the camera, input blocker, spray component and both settings objects; Initialize receives
 * the UI document.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class SprayCursorOverlay : MonoBehaviour
{
    public Camera viewCamera;
    public PaintInputBlocker paintInputBlocker;
    public SprayCanController sprayTool;
    public SpraySettings settings;
    public DecalSettings brushSettings;

    public void Initialize(UIDocument doc) { }
}
