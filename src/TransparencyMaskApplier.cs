/*
 * Initialize receives the paint engine and the transparency mask.
 */
using UnityEngine;

public class TransparencyMaskApplier : MonoBehaviour
{
    public void Initialize(PaintEngine paintEngine, TransparencyMask transparencyMask) { }
}
