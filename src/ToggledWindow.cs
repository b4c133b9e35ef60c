using UnityEngine;
using UnityEngine.UIElements;

// A window or popover whose element shows while it is open; its button toggles it.
public abstract class ToggledWindow : MonoBehaviour
{
    public bool isOpen;
    VisualElement window;

    protected void Bind(UIDocument doc, string buttonName, string windowName)
    {
        if (doc == null || doc.rootVisualElement == null || window != null) return;
        window = doc.rootVisualElement.Q(windowName);
        var button = doc.rootVisualElement.Q<Button>(buttonName);
        if (button != null) button.clicked += Toggle;
        SetOpen(isOpen);
    }

    public void Toggle() { SetOpen(!isOpen); }

    public void SetOpen(bool open)
    {
        isOpen = open;
        if (window != null) window.style.display = open ? DisplayStyle.Flex : DisplayStyle.None;
    }
}
