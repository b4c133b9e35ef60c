using UnityEngine;
using UnityEngine.UIElements;

public class WelcomeWindowController : MonoBehaviour
{
    public UpdateChecker updateChecker;
    public string documentationUrl;
    public string youtubeUrl;
    public bool isOpen;

    VisualElement window;

    // The window's element sits over the app, hidden until opened.
    public void Initialize(UIDocument doc, UIScaleSettingsPanel uiScalePanel)
    {
        if (doc == null || window != null) return;
        window = new VisualElement { name = "welcome-window" };
        (doc.rootVisualElement.Q(null, "app") ?? doc.rootVisualElement).Add(window);
        SetOpen(isOpen);
    }

    public void SetOpen(bool open)
    {
        isOpen = open;
        if (window != null) window.style.display = open ? DisplayStyle.Flex : DisplayStyle.None;
    }
    public void Toggle() { SetOpen(!isOpen); }
}
