/*
 * Gathers references to the camera, input blocker, stroke renderers and smoothing, masks, symmetry
 * and the other modifiers the decal brush uses. OnUndoRedo is public and does nothing.
 */
using UnityEngine;

public class DecalBrushController : MonoBehaviour
{
    public Camera viewCamera;
    public PaintInputBlocker paintInputBlocker;
    public OrbitCamera orbitCamera;
    public GradientManager gradientManager;
    public CapsuleBrushRenderer capsuleRenderer;
    public StrokeBufferRenderer strokeRenderer;
    public StrokePathSmoother pathSmoother;
    public BrushPresetLibrary brushLibrary;
    public PaintMask paintMask;
    public WearToolController wearTool;
    public TransparencyMask transparencyMask;
    public SmoothFollowBrush followBrush;
    public ShiftStrokeModifier shiftStroke;
    public StrokeDepthLock depthLock;
    public SymmetrySettings symmetry;
    public GhostMirrorDebug ghostMirrorDebug;
    public BrushAngleCutoff brushAngle;

    public void OnUndoRedo() { }
}
