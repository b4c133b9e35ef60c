/*
 * A component whose Initialize receives the orbit camera and the viewport brush sliders.
 */
using UnityEngine;

public class MiddleDragBrushController : MonoBehaviour
{
    public void Initialize(OrbitCamera orbitCamera, ViewportBrushSliders viewportBrushSliders) { }
}
