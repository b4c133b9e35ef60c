/*
 * A component that only holds references to the app, paint engine, exporter, rasterizer, seam
 * dilator, layers and breakup noise.
 */
using UnityEngine;

public class AmbientOcclusionBaker : MonoBehaviour
{
    public AppManager appManager;
    public PaintEngine paintEngine;
    public TextureExporter textureExporter;
    public MeshBakeRasterizer rasterizer;
    public AOSeamDilator seamDilator;
    public LayerManager layerManager;
    public BakeBreakupNoise breakup;
}
