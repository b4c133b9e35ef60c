/*
 * Holds public references to a screenshot capture, reference controller and status bar.
 */
using UnityEngine;

public class RegionReferenceCapture : MonoBehaviour
{
    public ScreenshotCapture screenshotCapture;
    public ReferenceImageController referenceController;
    public StatusBarController statusBar;
}
