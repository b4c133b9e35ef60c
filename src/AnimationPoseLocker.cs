/*
 * A component holding an animation controller and a skinned mesh snapshot reference.
 */
using UnityEngine;

public class AnimationPoseLocker : MonoBehaviour
{
    public ModelAnimationController modelAnimation;
    public SkinnedMeshSnapshot skinnedSnapshot;
}
