using UnityEngine;
using UnityEngine.UIElements;

public class BrushSettingsPanel : MonoBehaviour
{
    public OrbitCamera orbitCamera;
    public EyedropperController eyedropper;
    public ViewportBrushSliders viewportSliders;
    public LayerManager layerManager;
    public DecalBrushController decalBrush;

    PaintEngine paintEngine;
    DecalSettings decalSettings;

    public void Initialize(UIDocument doc, PaintEngine paintEngine, DecalSettings decalSettings)
    {
        this.paintEngine = paintEngine;
        this.decalSettings = decalSettings;
        if (decalSettings != null) SetBrushRadius(UserPreferences.GetBrushRadius(decalSettings.radius));
    }

    // The viewport's plain wheel: one notch scales the brush by a tenth, and the size is kept.
    public void ScaleBrushRadius(float notches)
    {
        if (decalSettings == null) return;
        SetBrushRadius(decalSettings.radius * Mathf.Pow(1.1f, notches));
        UserPreferences.SaveBrushRadius(decalSettings.radius);
    }

    // The world radius of the decal tools and the eraser; XDPaint's brush paints the same width.
    void SetBrushRadius(float radius)
    {
        decalSettings.radius = Mathf.Clamp(radius, 0.001f, 10f);
        if (paintEngine != null) paintEngine.SetBrushSize(2f * decalSettings.radius);
    }
}
