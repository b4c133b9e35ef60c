/*
 * Holds an enabled flag, a tolerance measured in radii, and camera and symmetry references.
 */
using UnityEngine;

public class StrokeDepthLock : MonoBehaviour
{
    public Camera viewCamera;
    public SymmetrySettings symmetry;
    public bool featureEnabled;
    public float toleranceRadii = 1f;

    public void SetEnabled(bool on) { featureEnabled = on; }
    /// <summary>
    /// Clamps at zero: -2 stores 0, while 1.5 stores 1.5.
    /// </summary>
    public void SetToleranceRadii(float radii) { toleranceRadii = Mathf.Max(0f, radii); }
}
