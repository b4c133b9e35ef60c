/*
 * Keeps a tools panel reference; Initialize ignores its arguments.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class ColorSwatchController : MonoBehaviour
{
    public ToolsPanel toolsPanel;

    public void Initialize(UIDocument doc, PaintEngine paintEngine, StampManager stampManager) { }
}
