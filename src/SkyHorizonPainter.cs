/*
 * Holds public references to the layer manager and status bar.
 */
using UnityEngine;

public class SkyHorizonPainter : MonoBehaviour
{
    public LayerManager layerManager;
    public StatusBarController statusBar;
}
