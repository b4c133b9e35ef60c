/*
 * Holds public references to the skybox controller and the status bar.
 */
using UnityEngine;

public class SkyboxReferenceCube : MonoBehaviour
{
    public SkyboxController skybox;
    public StatusBarController statusBar;
}
