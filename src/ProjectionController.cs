/*
 * Holds a reference to the orbit camera, and Initialize takes the document and a camera.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class ProjectionController : MonoBehaviour
{
    public OrbitCamera orbitCamera;

    public void Initialize(UIDocument doc, OrbitCamera orbitCamera) { }
}
