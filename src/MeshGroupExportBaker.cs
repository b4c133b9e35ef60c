/*
 * A component referencing the app manager, paint engine and layered texture exporter; the
 * mesh-group exporter holds it as its baker.
 */
using UnityEngine;

public class MeshGroupExportBaker : MonoBehaviour
{
    public AppManager appManager;
    public PaintEngine paintEngine;
    public LayeredTextureExporter layeredExporter;
}
