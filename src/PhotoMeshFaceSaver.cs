/*
 * Holds references to the mesh builder, layered exporter, photo mesh window and status bar.
 */
using UnityEngine;

namespace MechaPaint.PBR
{
    public class PhotoMeshFaceSaver : MonoBehaviour
    {
        public PhotoMeshBuilder meshBuilder;
        public LayeredTextureExporter layeredExporter;
        public PhotoMeshWindowController photoMeshWindow;
        public StatusBarController statusBar;
    }
}
