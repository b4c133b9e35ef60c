/*
 * A component holding references for the ambient occlusion panel. Its Initialize has an empty
 * body.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class AmbientOcclusionPanel : MonoBehaviour
{
    public AmbientOcclusionBaker aoBaker;
    public LayerManager layerManager;
    public StatusBarController statusBar;
    public BakeProgressDialogController bakeProgress;
    public BakeRegionWindow bakeRegionWindow;

    public void Initialize(UIDocument doc, AmbientOcclusionBaker ambientOcclusionBaker, LayerManager layerManager) { }
}
