using UnityEngine;
using UnityEngine.UIElements;

public class SeedFillController : MonoBehaviour
{
    public bool seedFillActive;
    public AppManager appManager;
    public Camera viewCamera;
    public PaintEngine paintEngine;
    public LayerManager layerManager;
    public OrbitCamera orbitCamera;
    public PaintInputBlocker paintInputBlocker;
    public UIDocument uiDocument;
    public DecalSettings settings;
    public ModelOpacityController modelOpacity;
    public GradientManager gradientManager;
    public PaintMask paintMask;
    public BrushAngleCutoff brushAngle;
    public ConnectedSelectController connectedSelect;
    public MeshComponentResolver components;
    public SymmetrySettings symmetry;
    public PolygonFillController polygonFill;
    public SubmeshSelectionController submeshSelection;
    public PaintBucketController bucket;

    // The Fill tool fills as the bucket does: turning it on turns on the PaintBucketController
    // (taps, pattern and gradient fills); every other tool's Select turns the bucket off.
    public void SetActive(bool active)
    {
        seedFillActive = active;
        // The tool handles the pointer itself while it is on.
        if (paintInputBlocker != null) paintInputBlocker.seedFillToolActive = active;
        if (bucket == null) bucket = FindObjectOfType<PaintBucketController>(true);
        if (active && bucket != null) bucket.SetActive(true);
    }
}
