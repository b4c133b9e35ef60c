/*
 * A MonoBehaviour holding nineteen public references for others to assign: the view camera, app
 * manager, status bar, texture exporter, trial watermark, model importer, depth rig, brand footer,
 * origin grid renderer, painting rig, ghost cursor, and the symmetry plane, wireframe, UV seam,
 * paint mask, ghost mark and diagnosis overlays plus the two highlights.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class ScreenshotCapture : MonoBehaviour
{
    public Camera viewCamera;
    public AppManager appManager;
    public StatusBarController statusBar;
    public TextureExporter textureExporter;
    public TrialWatermark trialWatermark;
    public SymmetryPlaneOverlay symmetryPlaneOverlay;
    public WireframeOverlay wireframeOverlay;
    public UVSeamOverlay uvSeamOverlay;
    public PaintingRigController paintingRig;
    public GhostCursor ghostCursor;
    public PaintMaskOverlay paintMaskOverlay;
    public GhostMarkOverlay ghostMarkOverlay;
    public DiagnosisMeshOverlay diagnosisMeshOverlay;
    public SelectedSubmeshHighlight selectedSubmeshHighlight;
    public MeshGroupViewportHighlight meshGroupHighlight;
    public Renderer originGridRenderer;
    public DepthCaptureRig depthRig;
    public ModelImporter modelImporter;
    public BrandFooterStamp brandFooter;

    public void Initialize(UIDocument doc) { }
}
