using UnityEngine;
using UnityEngine.UIElements;

// The docked UV map and texture panel, toggled by the UV button.
public class UVPreviewController : ToggledWindow
{
    public class PreviewPanel
    {
        public int currentSubmeshIndex;
    }

    public PreviewPanel previewPanel = new PreviewPanel();
    public CopyImageController copyImage;
    public PaintOpacityController paintOpacity;

    public void Initialize(UIDocument doc, PaintEngine paintEngine, AppManager appManager) { Bind(doc, "uvmap-btn", "uv-panel"); }
}
