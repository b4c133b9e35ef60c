using UnityEngine;
using UnityEngine.UIElements;

public class ProjectSaveMenu : MonoBehaviour
{
    public ProjectsPanelController projectsPanel;
    public ProjectManager projectManager;

    // The save button's caret: Save As, to a .mpaint folder or a .mpaintz file.
    public void Initialize(UIDocument doc)
    {
        var caret = doc != null ? doc.rootVisualElement.Q<Button>("project-save-caret-btn") : null;
        if (caret != null && projectsPanel != null) caret.clicked += projectsPanel.SaveAs;
    }
}
