/*
 * Holds scene references to the paint engine, submesh selection, UV preview, photo material,
 * layers, status bar and parameter sidebar, and takes the UI document in Initialize.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class PbrChannelsPanel : MonoBehaviour
{
    public PaintEngine paintEngine;
    public SubmeshSelectionController submeshSelection;
    public UVPreviewController uvPreview;
    public MechaPaint.PBR.PhotoMaterialController photoMaterial;
    public LayerManager layerManager;
    public StatusBarController statusBar;
    public PhotoParamSidebarController paramSidebar;

    public void Initialize(UIDocument doc) { }
}
