using UnityEngine;
using UnityEngine.UIElements;

public class WelcomeWindowController : ToggledWindow
{
    public UpdateChecker updateChecker;
    public string documentationUrl;
    public string youtubeUrl;
    // The window's element sits over the app, hidden until opened.
    public void Initialize(UIDocument doc, UIScaleSettingsPanel uiScalePanel)
    {
        if (doc == null || window != null) return;
        AddOverApp(doc, "welcome-window");
    }
}
