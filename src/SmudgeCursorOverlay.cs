/*
 * Holds public references to the view camera, input blocker, smudge brush and brush settings.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class SmudgeCursorOverlay : MonoBehaviour
{
    public Camera viewCamera;
    public PaintInputBlocker paintInputBlocker;
    public SmudgeBrushController smudgeBrush;
    public DecalSettings brushSettings;

    public void Initialize(UIDocument doc) { }
}
