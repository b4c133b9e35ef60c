/*
 * A MonoBehaviour that only holds fourteen public references: app manager, view camera, paint
 * engine, layer manager, reference controller, input blocker, meshGhoster, depth lock, paint mask,
 * ghostMirrorDebug, brush settings, seamFixBrush, brush angle and symmetry.
 */
using UnityEngine;

public class ReferenceProjectionPainter : MonoBehaviour
{
    public AppManager appManager;
    public Camera viewCamera;
    public PaintEngine paintEngine;
    public LayerManager layerManager;
    public ReferenceImageController controller;
    public PaintInputBlocker paintInputBlocker;
    public MeshGhoster meshGhoster;
    public StrokeDepthLock depthLock;
    public PaintMask paintMask;
    public GhostMirrorDebug ghostMirrorDebug;
    public DecalSettings brushSettings;
    public DecalBrushController seamFixBrush;
    public BrushAngleCutoff brushAngle;
    public SymmetrySettings symmetry;
}
