/*
 * References the decal brush, symmetry, submesh visibility, ghoster, paint engine and camera, with
 * no behaviour of its own.
 */
using UnityEngine;

public class GhostMirrorDebug : MonoBehaviour
{
    public DecalBrushController decalBrush;
    public SymmetrySettings symmetry;
    public SubmeshVisibilityController submeshVisibility;
    public MeshGhoster meshGhoster;
    public PaintEngine paintEngine;
    public Camera viewCamera;
}
