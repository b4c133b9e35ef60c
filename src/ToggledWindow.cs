using UnityEngine;
using UnityEngine.UIElements;

// A window or popover whose element shows while it is open; its button, if any, toggles it.
public abstract class ToggledWindow : MonoBehaviour
{
    public bool isOpen;
    protected VisualElement window;

    // The document's window element and the button that toggles it.
    protected void Bind(UIDocument doc, string buttonName, string windowName)
    {
        if (doc == null || doc.rootVisualElement == null || window != null) return;
        var button = doc.rootVisualElement.Q<Button>(buttonName);
        if (button != null) button.clicked += Toggle;
        window = doc.rootVisualElement.Q(windowName);
        SetOpen(isOpen);
    }

    // A new window element over the app, hidden until opened.
    protected void AddOverApp(UIDocument doc, string windowName)
    {
        window = new VisualElement { name = windowName };
        ModalBox.AppRoot(doc).Add(window);
        SetOpen(isOpen);
    }

    public void Toggle() { SetOpen(!isOpen); }

    public void SetOpen(bool open)
    {
        isOpen = open;
        if (window != null) window.style.display = open ? DisplayStyle.Flex : DisplayStyle.None;
    }
}
