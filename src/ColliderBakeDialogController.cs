/*
 * Keeps a status bar reference; its Initialize ignores both arguments.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class ColliderBakeDialogController : MonoBehaviour
{
    public StatusBarController statusBar;

    public void Initialize(UIDocument doc, StatusBarController statusBarController) { }
}
