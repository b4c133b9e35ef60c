using UnityEngine;
using UnityEngine.UIElements;

public class MeshToolsWindowController : MonoBehaviour
{
    public MeshDiagnosisWindowController diagnosisWindow;
    public bool isOpen;

    public void Initialize(UIDocument doc, AppManager appManager, BevelNormalBakerController bevelNormalBakerController, UVTransferController uvTransferController, UVUnwrapController uvUnwrapController, UVCombineController uvCombineController, MeshGroupExportWindow meshGroupExportWindow, ModelReloadController modelReloadController) { }
    public void SetOpen(bool open) { isOpen = open; }
}
