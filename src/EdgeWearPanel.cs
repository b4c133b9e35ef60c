/*
 * Holds references to the edge wear baker, layer manager, status bar, bake progress dialog and
 * bake region window.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class EdgeWearPanel : MonoBehaviour
{
    public EdgeWearBaker edgeWearBaker;
    public LayerManager layerManager;
    public StatusBarController statusBar;
    public BakeProgressDialogController bakeProgress;
    public BakeEdgeWearRegionWindow bakeRegionWindow;

    public void Initialize(UIDocument doc, EdgeWearBaker edgeWearBaker, LayerManager layerManager) { }
}
