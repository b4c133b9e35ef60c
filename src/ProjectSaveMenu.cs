using UnityEngine;
using UnityEngine.UIElements;

public class ProjectSaveMenu : MonoBehaviour
{
    public ProjectsPanelController projectsPanel;
    public ProjectManager projectManager;

    public void Initialize(UIDocument doc) { }
}
