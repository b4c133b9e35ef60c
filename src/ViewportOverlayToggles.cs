/*
 * Initialize receives a UI document, both overlays and a renderer; its body is empty.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class ViewportOverlayToggles : MonoBehaviour
{
    public void Initialize(UIDocument doc, WireframeOverlay wireframeOverlay, UVSeamOverlay uvSeamOverlay, Renderer renderer) { }
}
