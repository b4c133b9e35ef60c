/*
 * A MonoBehaviour with no methods, holding only public references to the app manager, paint
 * engine, layer manager and baking helpers.
 */
using UnityEngine;

public class WearMaskBaker : MonoBehaviour
{
    public AppManager appManager;
    public PaintEngine paintEngine;
    public LayerManager layerManager;
    public CurvatureBaker curvatureBaker;
    public AOSeamDilator seamDilator;
    public BakeBreakupNoise breakup;
    public MeshBakeRasterizer rasterizer;
}
