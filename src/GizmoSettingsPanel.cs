/*
 * Initialize takes the document and orientation gizmo panel; its body is empty.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class GizmoSettingsPanel : MonoBehaviour
{
    public void Initialize(UIDocument doc, OrientationGizmoPanel orientationGizmoPanel) { }
}
