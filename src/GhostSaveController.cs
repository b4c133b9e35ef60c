/*
 * Initialize receives the document, paint store and ghoster, and ignores them.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class GhostSaveController : MonoBehaviour
{
    public void Initialize(UIDocument doc, GhostPaintStore ghostPaintStore, MeshGhoster meshGhoster) { }
}
