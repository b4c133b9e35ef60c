/*
 * A component holding references for the ambient occlusion bake region window. Its Initialize has
 * an empty body.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class BakeRegionWindow : MonoBehaviour
{
    public AmbientOcclusionBaker aoBaker;
    public LayerManager layerManager;
    public StatusBarController statusBar;
    public BakeProgressDialogController bakeProgress;
    public AppManager appManager;
    public OrbitCamera orbitCamera;
    public Camera viewCamera;

    public void Initialize(UIDocument doc) { }
}
