/*
 * Holds references to the tools panel, layer manager, stamp manager, stamps window and submesh
 * selection controller.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class EraserOptionBar : MonoBehaviour
{
    public ToolsPanel toolsPanel;
    public LayerManager layerManager;
    public StampManager stampManager;
    public StampsWindowController stampsWindow;
    public SubmeshSelectionController submeshSelection;

    public void Initialize(UIDocument doc) { }
}
