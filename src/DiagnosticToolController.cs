using UnityEngine;
using UnityEngine.UIElements;

public class DiagnosticToolController : MonoBehaviour
{
    public HoverInfoOverlay overlay;
    public HoverInfoProbe probe;
    public DiagnosisKeyWindow keyWindow;
    public StatusBarController statusBar;
    public bool isActive;
    public bool pinned;

    public void Initialize(UIDocument doc) { }
    public void SetActive(bool active)
    {
        isActive = active;
        // The Info tool reads and pins with the pointer, so painting is off while it is on.
        if (overlay != null && overlay.paintInputBlocker != null) overlay.paintInputBlocker.hoverInfoActive = active;
        pinned = false;
        if (!active && overlay != null) overlay.Show(null);
    }

    // Each frame the mesh under the pointer is read into the overlay; a click pins the reading, the next lets it go.
    // A click on the UI does neither.
    void Update()
    {
        if (!isActive || overlay == null || probe == null) return;
        bool click = PointerInput.WasPressedThisFrame() && !OrbitCamera.OverUI(PointerInput.Position());
        if (click) pinned = !pinned;
        if (!pinned || click) overlay.Show(probe.Describe(PointerInput.Position()));
    }
}
