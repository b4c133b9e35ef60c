/*
 * Initialize receives a UI document and a Camera; its body is empty.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class ViewportRectController : MonoBehaviour
{
    public void Initialize(UIDocument doc, Camera camera) { }
}
