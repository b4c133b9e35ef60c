using UnityEngine;
using UnityEngine.UIElements;

public class LayersPanel : MonoBehaviour
{
    public SliderStyler sliderStyler;
    public PaintEngine paintEngine;
    public AmbientOcclusionBaker aoBaker;
    public LightingBaker lightingBaker;
    public BakeQualityDialogController bakeQualityDialog;
    public WireframeBaker wireframeBaker;
    public EdgeWearBaker edgeWearBaker;
    public SandpaperBaker sandpaperBaker;
    public BakeProgressDialogController bakeProgress;
    public StatusBarController statusBar;
    public UVPreviewController uvPreview;
    public ModelOpacityController modelOpacity;
    public SubmeshSelectionController submeshSelection;
    public SymmetrizeController symmetrizer;
    public DecalSettings brushSettings;
    public CopyImageController copyImage;
    public HueSatAdjustWindow adjustWindow;

    public void Initialize(UIDocument doc, LayerManager layerManager) { }
}
