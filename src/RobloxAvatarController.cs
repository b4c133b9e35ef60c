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
    static readonly string[] Parts = { "Head", "Torso", "Left Arm", "Right Arm", "Left Leg", "Right Leg" };
    internal static readonly float[] Boxes = { 0f, 4f, 5f, 0f, 2f, 4f, -1.5f, 2f, 4f, 1.5f, 2f, 4f, -0.5f, 0f, 2f, 0.5f, 0f, 2f };

    // A blocky R6 avatar, each body part its own paintable submesh.
    public void OpenAvatar()
    {
        LoadBlockAvatar(appManager, "Roblox R6 Avatar", Parts, Boxes);
    }

    // boxes: x centre, bottom, top per part in studs; head and torso parts (x = 0) are 2 wide, limbs 1; all 1 deep.
    public static void LoadBlockAvatar(AppManager app, string modelName, string[] parts, float[] boxes)
    {
        if (app == null) return;
        var bounds = new Bounds[parts.Length];
        for (int i = 0; i < parts.Length; i++)
        {
            float x = boxes[i * 3], bottom = boxes[i * 3 + 1], top = boxes[i * 3 + 2];
            bounds[i] = new Bounds(new Vector3(x, (bottom + top) * 0.5f, 0f), new Vector3(x == 0f ? 2f : 1f, top - bottom, 1f));
        }
        app.LoadBlocks(modelName, bounds, parts);
    }
}
