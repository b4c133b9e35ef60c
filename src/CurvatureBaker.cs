/*
 * Holds references to the app, paint, layer and rasterizer components.
 */
using UnityEngine;

public class CurvatureBaker : MonoBehaviour
{
    public AppManager appManager;
    public PaintEngine paintEngine;
    public LayerManager layerManager;
    public MeshBakeRasterizer rasterizer;
}
