using UnityEngine;

public class BrushRotationSolver : MonoBehaviour
{
    public PaintEngine paintEngine;
    public bool hasValidData;
    public Vector3 surfaceUp = Vector3.up;
    public float worldUnitsPerUV;
    public int paintTexWidth;
    public int paintTexHeight;

    public void ClearCache()
    {
        hasValidData = false;
        worldUnitsPerUV = 0f;
        paintTexWidth = paintTexHeight = 0;
    }
}
