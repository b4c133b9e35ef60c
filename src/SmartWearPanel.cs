/*
 * Holds public references to the wear mask baker, layer manager, status bar, normal debug baker,
 * bake progress dialog and two region windows; Initialize takes the document, baker and layer
 * manager.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class SmartWearPanel : MonoBehaviour
{
    public WearMaskBaker wearBaker;
    public LayerManager layerManager;
    public StatusBarController statusBar;
    public NormalDebugBaker normalDebugBaker;
    public BakeProgressDialogController bakeProgress;
    public SmartWearRegionWindow bakeRegionWindow;
    public GrimeRegionWindow grimeRegionWindow;

    public void Initialize(UIDocument doc, WearMaskBaker wearMaskBaker, LayerManager layerManager) { }
}
