/*
 * Holds the mask and paint engine, with separate undo and redo step entry points.
 */
using UnityEngine;

public class TransparencyMaskHistory : MonoBehaviour
{
    public TransparencyMask transparencyMask;
    public PaintEngine paintEngine;

    public void StepUndoWithPaint() { }
    public void StepRedoWithPaint() { }
}
