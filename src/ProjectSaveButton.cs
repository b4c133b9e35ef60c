using UnityEngine;
using UnityEngine.UIElements;

public class ProjectSaveButton : MonoBehaviour
{
    public ProjectManager projectManager;
    public ProjectsPanelController projectsPanel;
    public PaintEngine paintEngine;
    public ProjectSaveMenu saveMenu;

    public void Initialize(UIDocument doc) { }
}
