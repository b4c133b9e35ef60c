/*
 * An overlay component holding the camera, input blocker, mirror brush and brush settings, with an
 * Initialize that receives the UI document.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class MirrorCursorOverlay : MonoBehaviour
{
    public Camera viewCamera;
    public PaintInputBlocker paintInputBlocker;
    public MirrorBrushController mirrorBrush;
    public DecalSettings brushSettings;

    public void Initialize(UIDocument doc) { }
}
