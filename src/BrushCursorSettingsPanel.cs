/*
 * Holds a reference to each tool's cursor overlay. Its Initialize ignores the brush cursor overlay
 * it is given.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class BrushCursorSettingsPanel : MonoBehaviour
{
    public EraseCursorOverlay eraseCursorOverlay;
    public MirrorCursorOverlay mirrorCursorOverlay;
    public BlurCursorOverlay blurCursorOverlay;
    public SmudgeCursorOverlay smudgeCursorOverlay;
    public SharpenCursorOverlay sharpenCursorOverlay;
    public ReferenceOverlayCursorOverlay referenceOverlayCursorOverlay;

    public void Initialize(UIDocument doc, BrushCursorOverlay brushCursorOverlay) { }
}
