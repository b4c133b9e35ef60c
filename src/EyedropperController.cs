using UnityEngine;
using UnityEngine.UIElements;

public class EyedropperController : MonoBehaviour
{
    public OrbitCamera orbitCamera;
    public Camera viewCamera;
    public PaintInputBlocker paintInputBlocker;
    public ToolsPanel toolsPanel;
    public DecalBrushController decalBrush;
    public DecalSettings brushSettings;

    public void Initialize(UIDocument doc, PaintEngine paintEngine) { }
}
