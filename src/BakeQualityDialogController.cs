/*
 * Holds a lighting baker and a status bar reference. Its Initialize has an empty body.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class BakeQualityDialogController : MonoBehaviour
{
    public LightingBaker lightingBaker;
    public StatusBarController statusBar;

    public void Initialize(UIDocument doc, LightingBaker lightingBaker, StatusBarController statusBarController) { }
}
