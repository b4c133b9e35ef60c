/*
 * Holds one reference, the mesh ghoster, and has no methods.
 */
using UnityEngine;

public class GhostPaintStore : MonoBehaviour
{
    public MeshGhoster ghoster;
}
