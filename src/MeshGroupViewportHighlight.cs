/*
 * A component linking the paint engine to the mesh-group assignment; the viewport picker refers to
 * it as highlight.
 */
using UnityEngine;

public class MeshGroupViewportHighlight : MonoBehaviour
{
    public PaintEngine paintEngine;
    public MeshGroupAssignment assignment;
}
