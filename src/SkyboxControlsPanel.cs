/*
 * Holds public references to the skybox controller, horizon painter, viewport guide, view camera,
 * exporter, layer importer and reference cube.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class SkyboxControlsPanel : MonoBehaviour
{
    public SkyboxController skybox;
    public SkyHorizonPainter horizonPainter;
    public SkyboxViewportGuide viewportGuide;
    public Camera viewCamera;
    public SkyboxExporter exporter;
    public SkyboxLayerImporter layerImporter;
    public SkyboxReferenceCube referenceCube;

    public void Initialize(UIDocument doc) { }
}
