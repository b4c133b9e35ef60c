using UnityEngine;
using UnityEngine.UIElements;

public class PhotoMaterialWindowController : ToggledWindow
{
    public MechaPaint.PBR.PhotoMaterialController photoMaterial;
    public PaintEngine paintEngine;
    public StatusBarController statusBar;
    public MechaPaint.PBR.PhotoDepthModel depthModel;
    public PhotoParamSidebarController paramSidebar;

    // The window's element sits over the app, hidden until shown (also by the settings launch button).
    public void Initialize(UIDocument doc)
    {
        if (doc == null || window != null) return;
        AddOverApp(doc, "photo-material-window");
        var launch = doc.rootVisualElement.Q<Button>("photo-material-launch-btn");
        if (launch != null) launch.clicked += Show;
    }

    public void Show() { SetOpen(true); }
}
