using UnityEngine;

public class PolytoriaAvatarController : MonoBehaviour
{
    public AppManager appManager;
    public PaintEngine paintEngine;
    public LayerManager layerManager;
    public SubmeshVisibilityController submeshVisibility;
    public StatusBarController statusBar;
    static readonly string[] Parts = { "Head", "Torso", "LeftArm", "RightArm", "LeftLeg", "RightLeg" };

    // A blocky avatar on the R6 part boxes, each body part its own paintable submesh.
    public void OpenAvatar()
    {
        RobloxAvatarController.LoadBlockAvatar(appManager, "Polytoria Avatar", Parts, RobloxAvatarController.Boxes);
    }
}
