/*
 * A MonoBehaviour whose Initialize method takes a UI document and paint engine.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class ResolutionPanel : MonoBehaviour
{
    public void Initialize(UIDocument doc, PaintEngine paintEngine) { }
}
