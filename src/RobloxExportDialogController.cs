/*
 * Holds exporter, avatar and status-bar references; Show only sets the public isOpen flag to true.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class RobloxExportDialogController : MonoBehaviour
{
    public RobloxClothingExporter exporter;
    public RobloxAvatarController avatar;
    public StatusBarController statusBar;
    public bool isOpen;

    public void Initialize(UIDocument doc) { }
    public void Show() { isOpen = true; }
}
