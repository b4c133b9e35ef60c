using UnityEngine;
using UnityEngine.UIElements;

public class DiagnosticToolController : MonoBehaviour
{
    public HoverInfoOverlay overlay;
    public HoverInfoProbe probe;
    public DiagnosisKeyWindow keyWindow;
    public StatusBarController statusBar;
    public bool isActive;

    public void Initialize(UIDocument doc) { }
    public void SetActive(bool active)
    {
        isActive = active;
        // The Info tool reads and pins with the pointer, so painting is off while it is on.
        if (overlay != null && overlay.paintInputBlocker != null) overlay.paintInputBlocker.hoverInfoActive = active;
    }
}
