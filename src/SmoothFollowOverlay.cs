/*
 * Holds public references to the smooth-follow brush, input blocker and decal brush controller.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class SmoothFollowOverlay : MonoBehaviour
{
    public SmoothFollowBrush followBrush;
    public PaintInputBlocker paintInputBlocker;
    public DecalBrushController decalBrush;

    public void Initialize(UIDocument doc) { }
}
