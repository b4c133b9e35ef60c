/*
 * Holds public references to a paint engine, layer manager and BakeBreakupNoise component.
 */
using UnityEngine;

public class SandpaperBaker : MonoBehaviour
{
    public PaintEngine paintEngine;
    public LayerManager layerManager;
    public BakeBreakupNoise breakup;
}
