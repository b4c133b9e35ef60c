/*
 * Holds the ghost tool's on flag and its many collaborators. SetActive copies the flag into the
 * input blocker's ghostToolActive field, and none of the other references are used here.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class GhostToolController : MonoBehaviour
{
    public bool ghostActive;
    public AppManager appManager;
    public Camera viewCamera;
    public MeshGhoster ghoster;
    public OrbitCamera orbitCamera;
    public PaintInputBlocker paintInputBlocker;
    public UIDocument uiDocument;
    public ToolsPanel toolsPanel;
    public GhostMarkOverlay markOverlay;
    public GhostSaveController saveDialog;
    public LassoSelectController lassoSelect;
    public ReferenceImageController referenceImages;
    public DecalSettings brushSettings;

    public void SetActive(bool active)
    {
        ghostActive = active;
        // The tool handles the pointer itself while it is on.
        if (paintInputBlocker != null) paintInputBlocker.ghostToolActive = active;
    }
    /// <summary>
    /// TryUndo and TryRedo both return false on every call.
    /// </summary>
    public bool TryUndo() { return false; }
    public bool TryRedo() { return false; }
}
