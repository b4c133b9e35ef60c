/*
 * Opens the spherical painter by asking the app manager to LoadSphere, and holds references to the
 * fit dialog, paint, layer, status, builder and camera components.
 */
using UnityEngine;

namespace MechaPaint.SpherePainter
{
    public class SphericalPainterController : MonoBehaviour
    {
        public PanoramaFitDialog fitDialog;
        public AppManager appManager;
        public PaintEngine paintEngine;
        public LayerManager layerManager;
        public StatusBarController statusBar;
        public SphereCanvasBuilder builder;
        public OrbitCamera orbitCamera;
        public void OpenSphericalPainter()
        {
            // Nothing happens without an AppManager.
            if (appManager != null) appManager.LoadSphere();
        }
    }
}
