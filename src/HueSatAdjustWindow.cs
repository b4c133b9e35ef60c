/*
 * Holds a status bar; Initialize receives the document, adjuster and managers and has an empty
 * body.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class HueSatAdjustWindow : MonoBehaviour
{
    public StatusBarController statusBar;

    public void Initialize(UIDocument doc, LayerColorAdjuster layerColorAdjuster, PaintEngine paintEngine, LayerManager layerManager, PaintInputBlocker paintInputBlocker) { }
}
