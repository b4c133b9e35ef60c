/*
 * Initialize receives the UI document and the symmetry settings.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class SymmetrySettingsPanel : MonoBehaviour
{
    public void Initialize(UIDocument doc, SymmetrySettings symmetrySettings) { }
}
