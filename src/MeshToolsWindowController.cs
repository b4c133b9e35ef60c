/*
 * Builds the mesh tools window once. The reload button's parent becomes the window, or a new
 * element when that button is missing. The window goes onto the app root if it has no parent, and
 * the rebuild-UVs button starts the unwrap flow.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class MeshToolsWindowController : ToggledWindow
{
    public MeshDiagnosisWindowController diagnosisWindow;

    // The window's element sits over the app, hidden until opened; the top-bar flask button toggles it.
    public void Initialize(UIDocument doc, AppManager appManager, BevelNormalBakerController bevelNormalBakerController, UVTransferController uvTransferController, UVUnwrapController uvUnwrapController, UVCombineController uvCombineController, MeshGroupExportWindow meshGroupExportWindow, ModelReloadController modelReloadController)
    {
        // A second call returns at once because window is already set, so no click handler is
        // attached twice.
        if (doc == null || window != null) return;
        var root = doc.rootVisualElement;
        var reload = root.Q<Button>("mesh-tools-reload-btn");
        window = reload != null && reload.parent != null ? reload.parent : new VisualElement();
        window.name = "mesh-tools-window";
        if (window.parent == null) ModalBox.AppRoot(doc).Add(window);
        var rebuild = root.Q<Button>("mesh-tools-rebuild-uvs-btn");
        if (rebuild != null && uvUnwrapController != null) rebuild.clicked += uvUnwrapController.BeginFlow;
        var open = root.Q<Button>("mesh-tools-btn");
        if (open != null) open.clicked += Toggle;
        SetOpen(isOpen);
    }
}
