using UnityEngine;
using UnityEngine.UIElements;

public class ProjectSaveButton : MonoBehaviour
{
    public ProjectManager projectManager;
    public ProjectsPanelController projectsPanel;
    public PaintEngine paintEngine;
    public ProjectSaveMenu saveMenu;

    // Saves the open project in place, or asks where the first time.
    public void Initialize(UIDocument doc)
    {
        var save = doc != null ? doc.rootVisualElement.Q<Button>("project-save-btn") : null;
        if (save != null && projectsPanel != null) save.clicked += projectsPanel.SaveCurrentOrOpen;
    }
}
