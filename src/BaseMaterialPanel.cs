/*
 * A component holding the base material, submesh selection, paint engine and status bar
 * references. Its Initialize has an empty body.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class BaseMaterialPanel : MonoBehaviour
{
    public MechaPaint.PBR.SubmeshBaseMaterialController baseMaterial;
    public SubmeshSelectionController submeshSelection;
    public PaintEngine paintEngine;
    public StatusBarController statusBar;

    public void Initialize(UIDocument doc, MechaPaint.PBR.SubmeshBaseMaterialController submeshBaseMaterialController, SubmeshSelectionController submeshSelectionController) { }
}
