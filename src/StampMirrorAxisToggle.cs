/*
 * Holds the stamp tool and symmetry settings; Initialize receives the UI document and symmetry
 * settings.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class StampMirrorAxisToggle : MonoBehaviour
{
    public StampToolController stampTool;
    public SymmetrySettings symmetry;

    public void Initialize(UIDocument doc, SymmetrySettings symmetrySettings) { }
}
