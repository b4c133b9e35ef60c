using UnityEngine;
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
        if (toolsPanel == null) toolsPanel = FindObjectOfType<ToolsPanel>(true);
        return toolsPanel;
    }

    public void Undo()
    {
        if (Tools() != null) toolsPanel.OnUndo();
    }

    public void Redo()
    {
        if (Tools() != null) toolsPanel.OnRedo();
    }
}
