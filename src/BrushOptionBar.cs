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

    public void Initialize(UIDocument doc, ToolsPanel toolsPanel, PaintEngine paintEngine, DecalSettings decalSettings) { }
}
