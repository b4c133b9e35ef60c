/*
 * Holds scene references to the photo material, paint engine, status bar, submesh base material
 * and submesh selection, and takes the UI document in Initialize.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class PbrSettingsPanel : MonoBehaviour
{
    public MechaPaint.PBR.PhotoMaterialController photoMaterial;
    public PaintEngine paintEngine;
    public StatusBarController statusBar;
    public MechaPaint.PBR.SubmeshBaseMaterialController baseMaterial;
    public SubmeshSelectionController submeshSelection;

    public void Initialize(UIDocument doc) { }
}
