/*
 * Holds one public StrokeDepthLock reference and exposes SetTool, which takes a string.
 */
using UnityEngine;

public class ShiftStrokeModifier : MonoBehaviour
{
    public StrokeDepthLock depthLock;

    public void SetTool(string value) { }
}
