/*
 * Holds a shader reference for alpha-over compositing.
 */
using UnityEngine;

public class DecalCompositor : MonoBehaviour
{
    public Shader alphaOverShader;
}
