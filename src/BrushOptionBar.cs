/*
 * Binds the brush bar's tiling toggle and tile-size slider to the decal settings and to saved
 * preferences. Saved values are loaded once at start, and each later change is applied and saved
 * at once.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class BrushOptionBar : MonoBehaviour
{
    public StampManager stampManager;
    public TextureLibraryManager textureLibrary;
    public StampsWindowController stampsWindow;
    public TexturesWindowController texturesWindow;
    public ColorSwatchController colorSwatch;
    public DecalBrushController decalBrush;
    public SmoothFollowBrush followBrush;

    // The tiling switch and tile size of the pattern the bucket fills with, kept across starts.
    public void Initialize(UIDocument doc, ToolsPanel toolsPanel, PaintEngine paintEngine, DecalSettings decalSettings)
    {
        var tiling = doc.rootVisualElement.Q<Toggle>("brush-tiling-toggle");
        var tileSize = doc.rootVisualElement.Q<Slider>("brush-tile-size-slider");
        // If the settings or either control is missing, nothing is changed, not even the settings'
        // values.
        if (decalSettings == null || tiling == null || tileSize == null) return;
        // Saved preferences replace the current settings. The current values serve only as
        // defaults when nothing was saved.
        decalSettings.tiling = UserPreferences.GetBrushTiling(decalSettings.tiling);
        decalSettings.tileSize = UserPreferences.GetBrushTileSize(decalSettings.tileSize);
        // The controls are set without notifying, so loading does not fire the callbacks below and
        // save the same values again.
        tiling.SetValueWithoutNotify(decalSettings.tiling);
        tileSize.SetValueWithoutNotify(decalSettings.tileSize);
        tiling.RegisterValueChangedCallback(evt =>
        {
            decalSettings.tiling = evt.newValue;
            UserPreferences.SaveBrushTiling(evt.newValue);
        });
        tileSize.RegisterValueChangedCallback(evt =>
        {
            decalSettings.tileSize = evt.newValue;
            UserPreferences.SaveBrushTileSize(evt.newValue);
        });
    }
}
