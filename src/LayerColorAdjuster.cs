using UnityEngine;

public class LayerColorAdjuster : MonoBehaviour
{
    public PaintEngine paintEngine;
    public LayerManager layerManager;
    public PaintMask paintMask;
}
