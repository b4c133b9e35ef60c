using UnityEngine;

/// <summary>
/// Attach this Script to any GameObject you want to exclude from the paint system.
/// </summary>
public class PaintSurfaceExclude : MonoBehaviour
{
}
