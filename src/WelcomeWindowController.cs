using UnityEngine;
using UnityEngine.UIElements;

public class WelcomeWindowController : MonoBehaviour
{
    public UpdateChecker updateChecker;
    public string documentationUrl;
    public string youtubeUrl;
    public bool isOpen;

    public void Initialize(UIDocument doc, UIScaleSettingsPanel uiScalePanel) { }
    public void SetOpen(bool open) { isOpen = open; }
    public void Toggle() { SetOpen(!isOpen); }
}
