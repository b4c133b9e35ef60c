/*
 * Opens a skybox by asking the app manager to LoadBox, and holds references to the skybox builder,
 * views, painters and dialogs.
 */
using UnityEngine;

public class SkyboxController : MonoBehaviour
{
    public AppManager appManager;
    public PaintEngine paintEngine;
    public LayerManager layerManager;
    public StatusBarController statusBar;
    public SkyboxCubeBuilder builder;
    public SkyboxInteriorView interiorView;
    public SkyHorizonPainter horizonPainter;
    public SkyboxPlatformDialog platformDialog;
    public SkyboxReferenceCube referenceCube;
    // A skybox is painted on a cube seen from inside.
    public void OpenSkybox()
    {
        // Does nothing if no AppManager is assigned.
        if (appManager != null) appManager.LoadBox();
    }
}
