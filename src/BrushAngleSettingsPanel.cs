/*
 * A component whose Initialize has an empty body.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class BrushAngleSettingsPanel : MonoBehaviour
{
    public void Initialize(UIDocument doc, BrushAngleCutoff brushAngleCutoff) { }
}
