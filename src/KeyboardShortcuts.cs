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

    // Same order as the tool dock's undo button: mask, ghost, orientation, then paint.
    public void Undo()
    {
        if (paintMask != null && paintMask.TryUndo()) return;
        if (ghostTool != null && ghostTool.TryUndo()) return;
        if (meshOrientation != null && meshOrientation.TryUndo()) return;
        if (transparencyHistory != null) transparencyHistory.StepUndoWithPaint();
        if (paintEngine != null) paintEngine.Undo();
    }

    public void Redo()
    {
        if (paintMask != null && paintMask.TryRedo()) return;
        if (ghostTool != null && ghostTool.TryRedo()) return;
        if (meshOrientation != null && meshOrientation.TryRedo()) return;
        if (paintEngine != null) paintEngine.Redo();
        if (transparencyHistory != null) transparencyHistory.StepRedoWithPaint();
    }
}
