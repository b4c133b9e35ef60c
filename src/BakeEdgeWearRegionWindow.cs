/*
 * A component holding references for the edge-wear bake region window. Its Initialize has an empty
 * body.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class BakeEdgeWearRegionWindow : MonoBehaviour
{
    public EdgeWearBaker edgeWearBaker;
    public LayerManager layerManager;
    public StatusBarController statusBar;
    public BakeProgressDialogController bakeProgress;
    public AppManager appManager;
    public OrbitCamera orbitCamera;
    public Camera viewCamera;

    public void Initialize(UIDocument doc) { }
}
