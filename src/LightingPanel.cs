using UnityEngine;
using UnityEngine.UIElements;

public class LightingPanel : MonoBehaviour
{
    public SkyboxBackgroundController skyboxBackground;
    public ClayPreviewController clayPreview;

    public void Initialize(UIDocument doc) { }
}
