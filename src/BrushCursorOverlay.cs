/*
 * Holds references for the decal brush cursor. Its Initialize has an empty body.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class BrushCursorOverlay : MonoBehaviour
{
    public Camera viewCamera;
    public PaintInputBlocker paintInputBlocker;
    public DecalBrushController decalBrush;
    public DecalSettings brushSettings;

    public void Initialize(UIDocument doc) { }
}
