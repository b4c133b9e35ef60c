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
    public void SetActive(bool active) { isActive = active; }
}
