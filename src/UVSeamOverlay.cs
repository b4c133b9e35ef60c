/*
 * Initialize receives the paint engine; HandlePoseRebuilt is a second entry point.
 */
using UnityEngine;

public class UVSeamOverlay : MonoBehaviour
{
    public void Initialize(PaintEngine paintEngine) { }
    public void HandlePoseRebuilt() { }
}
