/*
 * Holds an on/off flag and decal, window, stamp and paint references; unlike the spray and stamp
 * tools, SetActive touches no input blocker.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class TextDecalToolController : MonoBehaviour
{
    public TextDecalManager manager;
    public TextDecalWindowController window;
    public StampManager stampManager;
    public PaintEngine paintEngine;
    public bool isActive;

    public void Initialize(UIDocument doc) { }
    public void SetActive(bool active) { isActive = active; }
}
