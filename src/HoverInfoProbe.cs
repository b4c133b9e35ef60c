using UnityEngine;

public class HoverInfoProbe : MonoBehaviour
{
    public Camera viewCamera;
    public PaintEngine paintEngine;
    public AppManager appManager;
    public LayerManager layerManager;
    public MeshGhoster meshGhoster;
    public PaintInputBlocker inputBlocker;
    public SubmeshUvCoverage uvCoverage;
    public UvOverlapDetector uvOverlap;
    public SubmeshVisibilityController submeshVisibility;
    public SubmeshSelectionController submeshSelection;
    public ModelOpacityController modelOpacity;
    public DecalSettings brushSettings;
    public BrushAngleCutoff brushAngle;
}
