/*
 * Holds references to the app, camera, paint engine, layers, reference controller, input blocker,
 * ghoster, mask, brush settings, seam brush and angle cutoff.
 */
using UnityEngine;

public class ReferenceDecalStamp : MonoBehaviour
{
    public AppManager appManager;
    public Camera viewCamera;
    public PaintEngine paintEngine;
    public LayerManager layerManager;
    public ReferenceImageController controller;
    public PaintInputBlocker paintInputBlocker;
    public MeshGhoster meshGhoster;
    public PaintMask paintMask;
    public DecalSettings brushSettings;
    public DecalBrushController seamFixBrush;
    public BrushAngleCutoff brushAngle;
}
