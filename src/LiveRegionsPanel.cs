using UnityEngine;
using UnityEngine.UIElements;

public class LiveRegionsPanel : MonoBehaviour
{
    public LiveRegionsStore store;
    public RegionFillController regionFill;
    public ToolsPanel toolsPanel;

    public void Initialize(UIDocument doc) { }
}
