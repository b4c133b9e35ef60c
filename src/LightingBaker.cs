using UnityEngine;

public class LightingBaker : MonoBehaviour
{
    public AppManager appManager;
    public PaintEngine paintEngine;
    public MeshBakeRasterizer rasterizer;
    public LayerManager layerManager;
}
