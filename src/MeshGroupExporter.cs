/*
 * Holds what a mesh-group export draws on: the app manager, the paint engine, both bakers, the
 * layered exporter and the status bar.
 */
using UnityEngine;

public class MeshGroupExporter : MonoBehaviour
{
    public AppManager appManager;
    public PaintEngine paintEngine;
    public MeshGroupExportBaker baker;
    public MeshGroupKeepUVBaker keepUVBaker;
    public LayeredTextureExporter layeredExporter;
    public StatusBarController statusBar;
}
