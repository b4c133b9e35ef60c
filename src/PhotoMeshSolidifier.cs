/*
 * Holds references to the mesh builder, app, paint engine, layers, status bar and UV unwrap
 * controller.
 */
using UnityEngine;

namespace MechaPaint.PBR
{
    public class PhotoMeshSolidifier : MonoBehaviour
    {
        public PhotoMeshBuilder meshBuilder;
        public AppManager appManager;
        public PaintEngine paintEngine;
        public LayerManager layerManager;
        public StatusBarController statusBar;
        public UVUnwrapController uvUnwrapController;
    }
}
