/*
 * An empty component with no members declared in it.
 */
using UnityEngine;

public class GhostOverlayMarker : MonoBehaviour
{
}
