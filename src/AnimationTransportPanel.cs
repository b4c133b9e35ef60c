using UnityEngine;
using UnityEngine.UIElements;

public class AnimationTransportPanel : MonoBehaviour
{
    public void Initialize(UIDocument doc, ModelAnimationController modelAnimationController, AnimationPoseLocker animationPoseLocker, AnimationFileLoader animationFileLoader) { }
}
