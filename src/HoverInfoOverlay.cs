using UnityEngine;
using UnityEngine.UIElements;

public class HoverInfoOverlay : MonoBehaviour
{
    public HoverInfoProbe probe;
    public PaintInputBlocker paintInputBlocker;
    public OrbitCamera orbitCamera;
    public StatusBarController statusBar;
    public SubmeshSelectionController submeshSelection;
    public ModeController modeController;

    public void Initialize(UIDocument doc) { }
}
