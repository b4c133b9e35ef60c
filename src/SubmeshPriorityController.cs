/*
 * Initialize receives the paint engine; UVUnwrapBaker holds a reference to this component.
 */
using UnityEngine;

public class SubmeshPriorityController : MonoBehaviour
{
    public void Initialize(PaintEngine paintEngine) { }
}
