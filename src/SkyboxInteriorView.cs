/*
 * Holds public references to the orbit camera, UI document, grid renderer, projection controller,
 * radial grid, overlay toggles and view camera.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class SkyboxInteriorView : MonoBehaviour
{
    public OrbitCamera orbitCamera;
    public UIDocument uiDocument;
    public Renderer gridRenderer;
    public ProjectionController projectionController;
    public SkyboxRadialGrid radialGrid;
    public ViewportOverlayToggles overlayToggles;
    public Camera viewCamera;
}
