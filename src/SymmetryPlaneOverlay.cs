/*
 * Holds a skinned mesh snapshot; Initialize receives symmetry settings and the paint engine.
 */
using UnityEngine;

public class SymmetryPlaneOverlay : MonoBehaviour
{
    public SkinnedMeshSnapshot skinnedSnapshot;

    public void Initialize(SymmetrySettings symmetrySettings, PaintEngine paintEngine) { }
}
