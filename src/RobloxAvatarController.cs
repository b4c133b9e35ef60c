using UnityEngine;

public class RobloxAvatarController : MonoBehaviour
{
    public AppManager appManager;
    public PaintEngine paintEngine;
    public LayerManager layerManager;
    public SubmeshVisibilityController submeshVisibility;
    public StatusBarController statusBar;
    public RobloxRigBuilder rigBuilder;
    public RobloxTemplateGuide templateGuide;
    public RobloxAnimationBuilder animationBuilder;
    // No Roblox R6 avatar template ships with this build.
    public void OpenAvatar()
    {
        if (statusBar != null) statusBar.SetStatus("The Roblox R6 avatar template is not available.");
    }
}
