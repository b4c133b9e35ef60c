using UnityEngine;

public class RobloxDynamicHeadController : MonoBehaviour
{
    public AppManager appManager;
    public PaintEngine paintEngine;
    public LayerManager layerManager;
    public StatusBarController statusBar;
    public RobloxDynamicHeadBuilder headBuilder;
    // No Roblox dynamic head template ships with this build.
    public void OpenDynamicHead()
    {
        if (statusBar != null) statusBar.SetStatus("The Roblox dynamic head template is not available.");
    }
}
