/*
 * Holds references to the photo mesh builder, photo material, both photo windows and the status
 * bar.
 */
using UnityEngine;

public class PhotoMeshAutoPbr : MonoBehaviour
{
    public MechaPaint.PBR.PhotoMeshBuilder meshBuilder;
    public MechaPaint.PBR.PhotoMaterialController photoMaterial;
    public PhotoMaterialWindowController photoMaterialWindow;
    public PhotoMeshWindowController photoMeshWindow;
    public StatusBarController statusBar;
}
