/*
 * A component holding the app, paint, layer and status references.
 */
using UnityEngine;

public class BevelNormalBaker : MonoBehaviour
{
    public AppManager appManager;
    public PaintEngine paintEngine;
    public LayerManager layerManager;
    public StatusBarController statusBar;
}
