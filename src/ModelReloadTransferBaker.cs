/*
 * A component referencing the paint engine, the layer manager and the status bar.
 */
using UnityEngine;

public class ModelReloadTransferBaker : MonoBehaviour
{
    public PaintEngine paintEngine;
    public LayerManager layerManager;
    public StatusBarController statusBar;
}
