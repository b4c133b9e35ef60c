using UnityEngine;
using UnityEngine.UIElements;

// The screenshot window, toggled by the camera button.
public class ScreenshotWindowController : ToggledWindow
{
    public StatusBarController statusBar;

    public void Initialize(UIDocument doc, ScreenshotCapture screenshotCapture, ScreenshotFrameGuide screenshotFrameGuide)
    {
        Bind(doc, "screenshot-btn", "screenshot-window");
    }
}
