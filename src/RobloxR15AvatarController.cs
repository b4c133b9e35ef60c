/*
 * Loads a blocky R15 avatar through RobloxAvatarController.LoadBlockAvatar, which turns each
 * triple of Boxes into one box per name in Parts and hands them to the app manager.
 */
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
    /// <summary>
    /// Parallel to Boxes: part i reads Boxes[3i], Boxes[3i+1] and Boxes[3i+2], so the order of the
    /// two arrays must match.
    /// </summary>
    static readonly string[] Parts = { "Head", "UpperTorso", "LowerTorso",
        "LeftUpperArm", "LeftLowerArm", "LeftHand", "RightUpperArm", "RightLowerArm", "RightHand",
        "LeftUpperLeg", "LeftLowerLeg", "LeftFoot", "RightUpperLeg", "RightLowerLeg", "RightFoot" };
    /// <summary>
    /// 45 floats for the 15 parts, as x centre, bottom, top; e.g. LeftUpperArm (-1.5, 3.15, 4)
    /// gives a 1-wide box 0.85 tall centred at y 3.575, since only x = 0 parts are 2 wide.
    /// </summary>
    static readonly float[] Boxes = { 0f, 4f, 5f, 0f, 2.4f, 4f, 0f, 2f, 2.4f,
        -1.5f, 3.15f, 4f, -1.5f, 2.3f, 3.15f, -1.5f, 2f, 2.3f, 1.5f, 3.15f, 4f, 1.5f, 2.3f, 3.15f, 1.5f, 2f, 2.3f,
        -0.5f, 1.15f, 2f, -0.5f, 0.3f, 1.15f, -0.5f, 0f, 0.3f, 0.5f, 1.15f, 2f, 0.5f, 0.3f, 1.15f, 0.5f, 0f, 0.3f };

    // A blocky R15 avatar, each of the 15 body parts its own paintable submesh.
    public void OpenAvatar()
    {
        // Nothing is loaded when appManager is null, because LoadBlockAvatar returns at once.
        RobloxAvatarController.LoadBlockAvatar(appManager, "Roblox R15 Avatar", Parts, Boxes);
    }
}
