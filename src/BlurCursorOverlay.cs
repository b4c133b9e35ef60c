/*
 * Holds references for the blur brush cursor. Its Initialize has an empty body.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class BlurCursorOverlay : MonoBehaviour
{
    public Camera viewCamera;
    public PaintInputBlocker paintInputBlocker;
    public BlurBrushController blurBrush;
    public DecalSettings brushSettings;

    public void Initialize(UIDocument doc) { }
}
