using UnityEngine;
using UnityEngine.UIElements;

public class LineToolController : MonoBehaviour
{
    public OrbitCamera orbitCamera;
    public DecalBrushController decalBrush;
    public bool isActive;

    public void Initialize(UIDocument doc, PaintEngine paintEngine, AppManager appManager, PaintInputBlocker paintInputBlocker) { }
    public void SetActive(bool active) { isActive = active; }
}
