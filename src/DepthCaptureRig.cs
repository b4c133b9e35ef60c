/*
 * A MonoBehaviour that declares no fields or methods.
 */
using UnityEngine;

public class DepthCaptureRig : MonoBehaviour
{
}
