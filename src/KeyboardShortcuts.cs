/*
 * Polls the keyboard each frame for the feature-search shortcuts, and routes Undo and Redo to the
 * tool dock, which it finds on first use. Most fields are references that this code does not use.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UIElements;

public class KeyboardShortcuts : MonoBehaviour
{
    public PaintEngine paintEngine;
    public TransparencyMaskHistory transparencyHistory;
    public AppManager appManager;
    public ReferenceImageController referenceImages;
    public UIDocument uiDocument;
    public GhostToolController ghostTool;
    public PaintMask paintMask;
    public MeshOrientationController meshOrientation;
    public ProjectSaveButton saveButton;
    public ProjectsPanelController projectsPanel;
    public NewProjectWindowController newProjectWindow;
    public ExportWindowController exportWindow;
    public StatusBarController statusBar;
    public FeatureSearchWindow featureSearch;

    ToolsPanel toolsPanel;

    // The tool dock's undo/redo, so both keep one order: mask, ghost, orientation, then paint.
    ToolsPanel Tools()
    {
        // Passing true includes inactive objects. The result is cached, and a lookup that found
        // nothing is tried again on the next call.
        if (toolsPanel == null) toolsPanel = FindObjectOfType<ToolsPanel>(true);
        return toolsPanel;
    }

    // Ctrl/Cmd+F opens the feature search; Escape closes it.
    void Update()
    {
        var kb = Keyboard.current;
        if (kb == null || featureSearch == null) return;
        // Either Ctrl key or either Command key counts as the modifier.
        bool cmd = kb.leftCtrlKey.isPressed || kb.rightCtrlKey.isPressed || kb.leftCommandKey.isPressed || kb.rightCommandKey.isPressed;
        // Ctrl+F with the window already open just opens and focuses it again. Escape is checked
        // only when that shortcut did not fire this frame.
        if (cmd && kb.fKey.wasPressedThisFrame) featureSearch.Open();
        else if (featureSearch.isOpen && kb.escapeKey.wasPressedThisFrame) featureSearch.Close();
    }

    public void Undo()
    {
        // Tools() fills toolsPanel, so the field is set whenever this check passes.
        if (Tools() != null) toolsPanel.OnUndo();
    }

    public void Redo()
    {
        if (Tools() != null) toolsPanel.OnRedo();
    }
}
