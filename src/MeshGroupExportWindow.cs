/*
 * A component holding the status bar. Its Initialize receives the UI document with the app
 * manager, the paint engine, the mesh-group assignment, exporter, viewport picker and highlight,
 * the paint input blocker and submesh visibility.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class MeshGroupExportWindow : MonoBehaviour
{
    public StatusBarController statusBar;

    public void Initialize(UIDocument doc, AppManager appManager, PaintEngine paintEngine, MeshGroupAssignment meshGroupAssignment, MeshGroupExporter meshGroupExporter, MeshGroupViewportPicker meshGroupViewportPicker, MeshGroupViewportHighlight meshGroupViewportHighlight, PaintInputBlocker paintInputBlocker, SubmeshVisibilityController submeshVisibilityController) { }
}
