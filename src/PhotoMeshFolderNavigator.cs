/*
 * Holds references to the photo mesh window, camera hold and status bar.
 */
using UnityEngine;

public class PhotoMeshFolderNavigator : MonoBehaviour
{
    public PhotoMeshWindowController photoMeshWindow;
    public PhotoMeshCameraHold cameraHold;
    public StatusBarController statusBar;
}
