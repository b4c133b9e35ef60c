/*
 * Holds references to the paint engine, layer manager, app manager and breakup noise.
 */
using UnityEngine;

public class EdgeWearBaker : MonoBehaviour
{
    public PaintEngine paintEngine;
    public LayerManager layerManager;
    public AppManager appManager;
    public BakeBreakupNoise breakup;
}
