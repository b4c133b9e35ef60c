using UnityEngine;

public class RobloxDynamicHeadController : MonoBehaviour
{
    public AppManager appManager;
    public PaintEngine paintEngine;
    public LayerManager layerManager;
    public StatusBarController statusBar;
    public RobloxDynamicHeadBuilder headBuilder;
    // The avatar's head block alone, to paint the face on.
    public void OpenDynamicHead()
    {
        RobloxAvatarController.LoadBlockAvatar(appManager, "Roblox Dynamic Head", new[] { "Head" }, new[] { 0f, 0f, 1f });
    }
}
