using UnityEngine;
using UnityEngine.UIElements;

public class UVPreviewController : MonoBehaviour
{
    public class PreviewPanel
    {
        public int currentSubmeshIndex;
    }

    public PreviewPanel previewPanel = new PreviewPanel();
    public CopyImageController copyImage;
    public PaintOpacityController paintOpacity;

    public void Initialize(UIDocument doc, PaintEngine paintEngine, AppManager appManager) { }
}
