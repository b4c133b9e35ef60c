/*
 * A MonoBehaviour holding one public reference to a RobloxDynamicHeadBuilder component.
 */
using UnityEngine;

public class RobloxR15RigBuilder : MonoBehaviour
{
    public RobloxDynamicHeadBuilder headBuilder;
}
