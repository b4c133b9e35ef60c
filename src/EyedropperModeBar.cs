/*
 * Holds references to the tools panel and the eyedropper controller.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class EyedropperModeBar : MonoBehaviour
{
    public ToolsPanel toolsPanel;
    public EyedropperController eyedropper;

    public void Initialize(UIDocument doc) { }
}
