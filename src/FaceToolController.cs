/*
 * Holds references to the orbit camera, app manager, paint engine, paint input blocker and submesh
 * visibility controller.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class FaceToolController : MonoBehaviour
{
    public OrbitCamera orbitCamera;
    public AppManager appManager;
    public PaintEngine paintEngine;
    public PaintInputBlocker paintInputBlocker;
    public SubmeshVisibilityController submeshVisibility;

    public void Initialize(UIDocument doc, OrbitCamera orbitCamera) { }
}
