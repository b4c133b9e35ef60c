/*
 * Keeps an on/off flag with references to the paint, camera, settings and gradient components;
 * SetActive writes the flag and copies it to the input blocker's sprayToolActive, skipping that
 * step when no blocker is assigned.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class SprayCanController : MonoBehaviour
{
    public PaintEngine paintEngine;
    public AppManager appManager;
    public PaintInputBlocker paintInputBlocker;
    public OrbitCamera orbitCamera;
    public Camera viewCamera;
    public SpraySettings settings;
    public GradientManager gradientManager;
    public bool isActive;

    public void Initialize(UIDocument doc, PaintEngine paintEngine, AppManager appManager, PaintInputBlocker paintInputBlocker) { }
    public void SetActive(bool active)
    {
        isActive = active;
        // The tool handles the pointer itself while it is on.
        if (paintInputBlocker != null) paintInputBlocker.sprayToolActive = active;
    }
}
