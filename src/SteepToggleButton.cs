/*
 * Holds an angle cutoff reference; Initialize receives the UI document.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class SteepToggleButton : MonoBehaviour
{
    public BrushAngleCutoff cutoff;

    public void Initialize(UIDocument doc) { }
}
