using UnityEngine;

public class PolytoriaAvatarController : MonoBehaviour
{
    public AppManager appManager;
    public PaintEngine paintEngine;
    public LayerManager layerManager;
    public SubmeshVisibilityController submeshVisibility;
    public StatusBarController statusBar;
    // No Polytoria avatar template ships with this build.
    public void OpenAvatar()
    {
        if (statusBar != null) statusBar.SetStatus("The Polytoria avatar template is not available.");
    }
}
