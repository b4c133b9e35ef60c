/*
 * Holds public references to the view camera and status bar.
 */
using UnityEngine;

public class SkyboxBackgroundController : MonoBehaviour
{
    public Camera viewCamera;
    public StatusBarController statusBar;
}
