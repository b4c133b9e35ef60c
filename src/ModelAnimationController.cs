/*
 * A component that declares OnPoseChanged, an event whose handlers take no arguments.
 */
using System;
using UnityEngine;

public class ModelAnimationController : MonoBehaviour
{
    public event Action OnPoseChanged;
}
