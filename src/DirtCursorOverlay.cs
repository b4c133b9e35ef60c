/*
 * Holds references to the view camera, paint input blocker, dirt tool and brush settings.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class DirtCursorOverlay : MonoBehaviour
{
    public Camera viewCamera;
    public PaintInputBlocker paintInputBlocker;
    public DirtToolController dirtTool;
    public DecalSettings brushSettings;

    public void Initialize(UIDocument doc) { }
}
