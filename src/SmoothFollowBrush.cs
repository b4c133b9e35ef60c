/*
 * Stores three follow settings, defaulting to off, 20 and 0.5; LoadPreferences reads each from
 * UserPreferences, passing its current value in.
 */
using UnityEngine;

public class SmoothFollowBrush : MonoBehaviour
{
    public bool followEnabled;
    public float followDistance = 20f;
    public float followEase = 0.5f;

    public void LoadPreferences()
    {
        followEnabled = UserPreferences.GetBrushFollow(followEnabled);
        followDistance = UserPreferences.GetBrushFollowDistance(followDistance);
        followEase = UserPreferences.GetBrushFollowEase(followEase);
    }
}
