/*
 * Holds the stamp tool; Initialize receives the UI document and symmetry settings.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class SymmetryToolbarToggle : MonoBehaviour
{
    public StampToolController stampTool;

    public void Initialize(UIDocument doc, SymmetrySettings symmetrySettings) { }
}
