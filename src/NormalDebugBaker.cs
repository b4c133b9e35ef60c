/*
 * Holds references to the app manager, paint engine, layer manager, curvature baker and seam
 * dilator.
 */
using UnityEngine;

public class NormalDebugBaker : MonoBehaviour
{
    public AppManager appManager;
    public PaintEngine paintEngine;
    public LayerManager layerManager;
    public CurvatureBaker curvatureBaker;
    public AOSeamDilator seamDilator;
}
