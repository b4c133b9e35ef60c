using UnityEngine;
using UnityEngine.UIElements;

public class LineToolController : MonoBehaviour
{
    public OrbitCamera orbitCamera;
    public DecalBrushController decalBrush;
    public bool isActive;
    PaintInputBlocker paintInputBlocker;

    public void Initialize(UIDocument doc, PaintEngine paintEngine, AppManager appManager, PaintInputBlocker paintInputBlocker)
    {
        this.paintInputBlocker = paintInputBlocker;
    }
    public void SetActive(bool active)
    {
        isActive = active;
        // The tool handles the pointer itself while it is on.
        if (paintInputBlocker != null) paintInputBlocker.lineToolActive = active;
    }
}
