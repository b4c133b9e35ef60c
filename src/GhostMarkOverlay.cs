/*
 * Initialize takes a mesh ghoster and does nothing with it.
 */
using UnityEngine;

public class GhostMarkOverlay : MonoBehaviour
{
    public void Initialize(MeshGhoster meshGhoster) { }
}
