/*
 * A MonoBehaviour whose Initialize takes a UI document and a ScreenshotCapture.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class ScreenshotFrameGuide : MonoBehaviour
{
    public void Initialize(UIDocument doc, ScreenshotCapture screenshotCapture) { }
}
