/*
 * Holds the app manager, paint engine, mesh-group assignment, highlight and orbit camera, and
 * declares an Initialize that receives the UI document.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class MeshGroupViewportPicker : MonoBehaviour
{
    public AppManager appManager;
    public PaintEngine paintEngine;
    public MeshGroupAssignment assignment;
    public MeshGroupViewportHighlight highlight;
    public OrbitCamera orbitCamera;

    public void Initialize(UIDocument doc) { }
}
