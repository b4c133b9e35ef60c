using UnityEngine;
using UnityEngine.UIElements;

public class BrushSettingsPanel : MonoBehaviour
{
    public OrbitCamera orbitCamera;
    public EyedropperController eyedropper;
    public ViewportBrushSliders viewportSliders;
    public LayerManager layerManager;
    public DecalBrushController decalBrush;

    public void Initialize(UIDocument doc, PaintEngine paintEngine, DecalSettings decalSettings) { }
}
