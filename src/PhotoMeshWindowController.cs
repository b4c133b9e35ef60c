using UnityEngine;
using UnityEngine.UIElements;

public class PhotoMeshWindowController : MonoBehaviour
{
    public MechaPaint.PBR.PhotoMeshBuilder meshBuilder;
    public StatusBarController statusBar;
    public ImageCacheManager imageCache;
    public bool isOpen;
    VisualElement window;

    // The window's element sits over the app, hidden until opened (also by the settings launch button).
    public void Initialize(UIDocument doc)
    {
        if (doc == null || window != null) return;
        window = new VisualElement { name = "photomesh-window" };
        (doc.rootVisualElement.Q(null, "app") ?? doc.rootVisualElement).Add(window);
        var launch = doc.rootVisualElement.Q<Button>("photo-mesh-launch-btn");
        if (launch != null) launch.clicked += () => SetOpen(true);
        SetOpen(isOpen);
    }

    public void SetOpen(bool open)
    {
        isOpen = open;
        if (window != null) window.style.display = open ? DisplayStyle.Flex : DisplayStyle.None;
    }
}
