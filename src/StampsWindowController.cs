using UnityEngine;
using UnityEngine.UIElements;

public class StampsWindowController : MonoBehaviour
{
    public StampsPanel stampsPanel;
    public bool isOpen;
    VisualElement window;

    // The window's element sits over the app, hidden until opened.
    public void Initialize(UIDocument doc)
    {
        if (doc == null || window != null) return;
        window = new VisualElement { name = "stamps-window" };
        (doc.rootVisualElement.Q(null, "app") ?? doc.rootVisualElement).Add(window);
        SetOpen(isOpen);
    }

    public void SetOpen(bool open)
    {
        isOpen = open;
        if (window != null) window.style.display = open ? DisplayStyle.Flex : DisplayStyle.None;
    }
}
