/*
 * Keeps references to the app, paint engine, camera, input blocker and submesh visibility.
 * Initialize takes a document and camera, but its body is empty.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class FocusMeshToolController : MonoBehaviour
{
    public AppManager appManager;
    public PaintEngine paintEngine;
    public OrbitCamera orbitCamera;
    public PaintInputBlocker paintInputBlocker;
    public SubmeshVisibilityController submeshVisibility;

    public void Initialize(UIDocument doc, OrbitCamera orbitCamera) { }
}
