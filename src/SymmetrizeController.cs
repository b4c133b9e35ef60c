/*
 * Holds paint engine, layer manager, symmetry settings and rasterizer references.
 */
using UnityEngine;

public class SymmetrizeController : MonoBehaviour
{
    public PaintEngine paintEngine;
    public LayerManager layerManager;
    public SymmetrySettings symmetry;
    public MeshBakeRasterizer rasterizer;
}
