using UnityEngine;
using UnityEngine.UIElements;

public class PhotoMeshWindowController : ToggledWindow
{
    public MechaPaint.PBR.PhotoMeshBuilder meshBuilder;
    public StatusBarController statusBar;
    public ImageCacheManager imageCache;

    // The window's element sits over the app, hidden until opened (also by the settings launch button).
    public void Initialize(UIDocument doc)
    {
        if (doc == null || window != null) return;
        AddOverApp(doc, "photomesh-window");
        var launch = doc.rootVisualElement.Q<Button>("photo-mesh-launch-btn");
        if (launch != null) launch.clicked += () => SetOpen(true);
    }
}
