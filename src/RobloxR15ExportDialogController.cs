/*
 * Holds exporter, R15 avatar and status-bar references; Show only sets the public isOpen flag to
 * true.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class RobloxR15ExportDialogController : MonoBehaviour
{
    public RobloxR15Exporter exporter;
    public RobloxR15AvatarController avatar;
    public StatusBarController statusBar;
    public bool isOpen;

    public void Initialize(UIDocument doc) { }
    public void Show() { isOpen = true; }
}
