/*
 * SetActive only stores its flag in isActive, and Initialize has an empty body, so it keeps none
 * of its arguments in the public fields.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class WearToolController : MonoBehaviour
{
    public PaintEngine paintEngine;
    public AppManager appManager;
    public StatusBarController statusBar;
    public bool isActive;

    public void Initialize(UIDocument doc, PaintEngine paintEngine, AppManager appManager) { }
    public void SetActive(bool active) { isActive = active; }
}
