/*
 * Initialize receives a document and an OrbitCamera; its body is empty, so it does not set the
 * orbitCamera field.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class ViewportRotationController : MonoBehaviour
{
    public OrbitCamera orbitCamera;

    public void Initialize(UIDocument doc, OrbitCamera orbitCamera) { }
}
