using UnityEngine;
using UnityEngine.UIElements;

public class ConsoleWindowController : MonoBehaviour
{
    public enum Filter { All, Warnings, Errors }

    public ConsoleLogBuffer logBuffer;
    public bool isOpen;
    public Filter filter;

    VisualElement window;

    // The window's element sits over the app, hidden until opened.
    public void Initialize(UIDocument doc, ConsoleLogBuffer buffer)
    {
        logBuffer = buffer;
        if (doc == null || window != null) return;
        window = new VisualElement { name = "console-window" };
        window.style.display = isOpen ? DisplayStyle.Flex : DisplayStyle.None;
        (doc.rootVisualElement.Q(null, "app") ?? doc.rootVisualElement).Add(window);
    }

    public void Open()
    {
        isOpen = true;
        if (window != null) window.style.display = DisplayStyle.Flex;
    }

    public void OpenShowingErrors()
    {
        SetFilter(Filter.Errors);
        Open();
    }

    public void SetFilter(Filter value) { filter = value; }
}
