/*
 * Initialize receives a UI document and a SkyboxViewportGuide; its body is empty, so nothing is
 * stored.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class ViewportGuideSettingsPanel : MonoBehaviour
{
    public void Initialize(UIDocument doc, SkyboxViewportGuide skyboxViewportGuide) { }
}
