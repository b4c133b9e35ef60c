/*
 * Holds references to the app's paint, layer, camera and reset components; Initialize does
 * nothing.
 */
using UnityEngine;

public class ClayPreviewController : MonoBehaviour
{
    public AppManager appManager;
    public PaintEngine paintEngine;
    public LayerManager layerManager;
    public SkyboxBackgroundController skyboxBackground;
    public Camera viewCamera;
    public MaterialSmoothnessReset smoothnessReset;
    public MeshBaseColorReset baseColorReset;

    public void Initialize() { }
}
