/*
 * Holds references to the view camera, paint input blocker, decal brush and brush settings.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class EraseCursorOverlay : MonoBehaviour
{
    public Camera viewCamera;
    public PaintInputBlocker paintInputBlocker;
    public DecalBrushController decalBrush;
    public DecalSettings brushSettings;

    public void Initialize(UIDocument doc) { }
}
