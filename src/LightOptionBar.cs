using UnityEngine;
using UnityEngine.UIElements;

public class LightOptionBar : MonoBehaviour
{
    public void Initialize(UIDocument doc, ToolsPanel toolsPanel, PaintEngine paintEngine, LightingPanel lightingPanel) { }
}
