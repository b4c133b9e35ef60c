using UnityEngine;
using UnityEngine.UIElements;

/// <summary>
/// PhotoParamSidebarController keeps a reference; Initialize takes the document and stores nothing.
/// </summary>
public class PanelHeaderController : MonoBehaviour
{
    public void Initialize(UIDocument doc) { }
}
