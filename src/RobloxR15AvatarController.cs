using UnityEngine;

public class RobloxR15AvatarController : MonoBehaviour
{
    public AppManager appManager;
    public PaintEngine paintEngine;
    public LayerManager layerManager;
    public SubmeshVisibilityController submeshVisibility;
    public StatusBarController statusBar;
    public RobloxR15RigBuilder rigBuilder;
    public RobloxR15Guide r15Guide;
    public RobloxR15AnimationBuilder animationBuilder;
    public RobloxDynamicHeadController dynamicHead;
    // No Roblox R15 avatar template ships with this build.
    public void OpenAvatar()
    {
        if (statusBar != null) statusBar.SetStatus("The Roblox R15 avatar template is not available.");
    }
}
