/*
 * Holds references to the photo mesh builder, folder navigator, auto PBR, solidifier, face saver,
 * both photo windows and the status bar, and takes the UI document in Initialize.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class PhotoMeshSettingsPanel : MonoBehaviour
{
    public MechaPaint.PBR.PhotoMeshBuilder meshBuilder;
    public PhotoMeshFolderNavigator folderNavigator;
    public PhotoMeshAutoPbr autoPbr;
    public MechaPaint.PBR.PhotoMeshSolidifier solidifier;
    public MechaPaint.PBR.PhotoMeshFaceSaver faceSaver;
    public PhotoMaterialWindowController photoMaterialWindow;
    public PhotoMeshWindowController photoMeshWindow;
    public StatusBarController statusBar;

    public void Initialize(UIDocument doc) { }
}
