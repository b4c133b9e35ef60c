/*
 * Holds references to the app, paint engine, orbit camera, submesh visibility and status bar, and
 * takes a UI document.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class PickBottomToolController : MonoBehaviour
{
    public AppManager appManager;
    public PaintEngine paintEngine;
    public OrbitCamera orbitCamera;
    public SubmeshVisibilityController submeshVisibility;
    public StatusBarController statusBar;

    public void Initialize(UIDocument doc, OrbitCamera orbitCamera) { }
}
