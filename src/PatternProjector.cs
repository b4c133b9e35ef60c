/*
 * Holds scene references to a pattern shader and a brush angle cutoff.
 */
using UnityEngine;

public class PatternProjector : MonoBehaviour
{
    public Shader patternShader;
    public BrushAngleCutoff brushAngle;
}
