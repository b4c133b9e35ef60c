/*
 * A component with public PaintEngine and LayerManager references and no methods.
 */
using UnityEngine;

public class WireframeBaker : MonoBehaviour
{
    public PaintEngine paintEngine;
    public LayerManager layerManager;
}
