/*
 * Holds references to the photo material, mode controller, panel header, status bar and photo
 * material window, and takes the UI document.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class PhotoParamSidebarController : MonoBehaviour
{
    public MechaPaint.PBR.PhotoMaterialController photoMaterial;
    public ModeController modeController;
    public PanelHeaderController panelHeader;
    public StatusBarController statusBar;
    public PhotoMaterialWindowController photoMaterialWindow;

    public void Initialize(UIDocument doc) { }
}
