/*
 * Holds a tools panel reference. Its Initialize ignores the three brush controllers it is given.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class BlurSmudgeSharpenSettingsPanel : MonoBehaviour
{
    public ToolsPanel toolsPanel;

    public void Initialize(UIDocument doc, BlurBrushController blurBrushController, SmudgeBrushController smudgeBrushController, SharpenBrushController sharpenBrushController) { }
}
