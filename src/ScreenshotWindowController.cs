using UnityEngine;
using UnityEngine.UIElements;

public class ScreenshotWindowController : MonoBehaviour
{
    public StatusBarController statusBar;

    public void Initialize(UIDocument doc, ScreenshotCapture screenshotCapture, ScreenshotFrameGuide screenshotFrameGuide) { }
}
