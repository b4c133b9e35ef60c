/*
 * Holds public references to the view camera, input blocker, sharpen brush and brush settings.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class SharpenCursorOverlay : MonoBehaviour
{
    public Camera viewCamera;
    public PaintInputBlocker paintInputBlocker;
    public SharpenBrushController sharpenBrush;
    public DecalSettings brushSettings;

    public void Initialize(UIDocument doc) { }
}
