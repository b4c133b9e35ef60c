/*
 * A component referencing the app manager, paint engine and layered texture exporter; the
 * mesh-group exporter holds it as keepUVBaker.
 */
using UnityEngine;

public class MeshGroupKeepUVBaker : MonoBehaviour
{
    public AppManager appManager;
    public PaintEngine paintEngine;
    public LayeredTextureExporter layeredExporter;
}
