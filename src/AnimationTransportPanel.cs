using UnityEngine;
using UnityEngine.UIElements;

// The animation transport, toggled by the animation button.
public class AnimationTransportPanel : ToggledWindow
{
    public void Initialize(UIDocument doc, ModelAnimationController modelAnimationController, AnimationPoseLocker animationPoseLocker, AnimationFileLoader animationFileLoader)
    {
        Bind(doc, "anim-btn", "anim-transport");
    }
}
