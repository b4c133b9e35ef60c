/*
 * Holds a selected index starting at -1, an auto-select flag, and references to the UV preview,
 * visibility, camera, input blocker and status bar components.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class SubmeshSelectionController : MonoBehaviour
{
    public int SelectedIndex = -1;
    public AppManager appManager;
    public PaintEngine paintEngine;
    public UVPreviewController uvPreview;
    public SubmeshVisibilityController submeshVisibility;
    public OrbitCamera orbitCamera;
    public PaintInputBlocker inputBlocker;
    public StatusBarController statusBar;
    public bool autoSelect;

    public void Initialize(UIDocument doc) { }
}
