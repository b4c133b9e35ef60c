/*
 * Holds public references to the layer manager, skybox controller and status bar.
 */
using UnityEngine;

public class SkyboxLayerImporter : MonoBehaviour
{
    public LayerManager layerManager;
    public SkyboxController skybox;
    public StatusBarController statusBar;
}
