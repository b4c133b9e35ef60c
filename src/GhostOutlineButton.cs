/*
 * Keeps the decal brush and symmetry settings; Initialize has an empty body.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class GhostOutlineButton : MonoBehaviour
{
    public DecalBrushController decalBrush;
    public SymmetrySettings symmetry;

    public void Initialize(UIDocument doc) { }
}
