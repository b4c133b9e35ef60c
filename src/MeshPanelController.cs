/*
 * Holds the mesh panel's collaborators; ClearFromMenu hands the clear to the New Project window
 * when one is set.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class MeshPanelController : MonoBehaviour
{
    public AppManager appManager;
    public ModelImporter modelImporter;
    public LODResolver lodResolver;
    public NewProjectWindowController newProjectWindow;
    public UVPreviewController uvPreview;
    // Clears through the New Project window's clear, which asks first.
    public void ClearFromMenu()
    {
        // The app manager clears directly only when no window is assigned; with neither reference
        // set, the call does nothing.
        if (newProjectWindow != null) newProjectWindow.OnClear();
        else if (appManager != null) appManager.ClearScene();
    }
    public void Initialize(UIDocument doc, AppManager appManager) { }
}
