/*
 * Holds opacity controller and history references; Initialize receives the paint engine and layer
 * manager.
 */
using UnityEngine;

public class TransparencyMask : MonoBehaviour
{
    public ModelOpacityController opacityController;
    public TransparencyMaskHistory history;

    public void Initialize(PaintEngine paintEngine, LayerManager layerManager) { }
}
