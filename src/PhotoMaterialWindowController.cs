using UnityEngine;
using UnityEngine.UIElements;

public class PhotoMaterialWindowController : MonoBehaviour
{
    public MechaPaint.PBR.PhotoMaterialController photoMaterial;
    public PaintEngine paintEngine;
    public StatusBarController statusBar;
    public MechaPaint.PBR.PhotoDepthModel depthModel;
    public PhotoParamSidebarController paramSidebar;
    public bool isOpen;
    VisualElement window;

    // The window's element sits over the app, hidden until shown (also by the settings launch button).
    public void Initialize(UIDocument doc)
    {
        if (doc == null || window != null) return;
        window = new VisualElement { name = "photo-material-window" };
        window.style.display = isOpen ? DisplayStyle.Flex : DisplayStyle.None;
        (doc.rootVisualElement.Q(null, "app") ?? doc.rootVisualElement).Add(window);
        var launch = doc.rootVisualElement.Q<Button>("photo-material-launch-btn");
        if (launch != null) launch.clicked += Show;
    }

    public void Show()
    {
        isOpen = true;
        if (window != null) window.style.display = DisplayStyle.Flex;
    }
}
