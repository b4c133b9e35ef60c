/*
 * Holds references to the app, paint engine, layers, status bar and depth model.
 */
using UnityEngine;

namespace MechaPaint.PBR
{
    public class PhotoMeshBuilder : MonoBehaviour
    {
        public AppManager appManager;
        public PaintEngine paintEngine;
        public LayerManager layerManager;
        public StatusBarController statusBar;
        public PhotoDepthModel depthModel;
    }
}
