using UnityEngine;
using UnityEngine.UIElements;

// The masking tape toolbar, toggled by the tape button.
public class TapeToolbarController : ToggledWindow
{
    public void Initialize(UIDocument doc, PaintMask paintMask, MaskPanel maskPanel) { Bind(doc, "tape-btn", "tape-toolbar"); }
}
