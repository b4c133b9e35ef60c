using UnityEngine;

/// <summary>
/// Carries references to the paint engine, mask and view camera.
/// </summary>
public class PaintMaskOverlay : MonoBehaviour
{
    public PaintEngine paintEngine;
    public PaintMask paintMask;
    public Camera viewCamera;
}
