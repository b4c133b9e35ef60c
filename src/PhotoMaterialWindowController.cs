using UnityEngine;
using UnityEngine.UIElements;

public class PhotoMaterialWindowController : MonoBehaviour
{
    public MechaPaint.PBR.PhotoMaterialController photoMaterial;
    public PaintEngine paintEngine;
    public StatusBarController statusBar;
    public MechaPaint.PBR.PhotoDepthModel depthModel;
    public PhotoParamSidebarController paramSidebar;
    public bool isOpen;

    public void Initialize(UIDocument doc) { }
    public void Show() { isOpen = true; }
}
