using UnityEngine;
using UnityEngine.UIElements;

public class StampsWindowController : ToggledWindow
{
    public StampsPanel stampsPanel;

    // The window's element sits over the app, hidden until opened.
    public void Initialize(UIDocument doc)
    {
        if (doc == null || window != null) return;
        AddOverApp(doc, "stamps-window");
    }
}
