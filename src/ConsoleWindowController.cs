/*
 * A console window built on ToggledWindow and added over the app. It keeps a log buffer and a
 * Filter value. OpenShowingErrors switches to errors before opening.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class ConsoleWindowController : ToggledWindow
{
    public enum Filter { All, Warnings, Errors }

    public ConsoleLogBuffer logBuffer;
    public Filter filter;

    // The window's element sits over the app, hidden until opened.
    public void Initialize(UIDocument doc, ConsoleLogBuffer buffer)
    {
        logBuffer = buffer;
        // The buffer is replaced on every call, but the window is built only on the first call
        // that has a document.
        if (doc == null || window != null) return;
        AddOverApp(doc, "console-window");
    }

    public void Open() { SetOpen(true); }

    public void OpenShowingErrors()
    {
        SetFilter(Filter.Errors);
        Open();
    }

    public void SetFilter(Filter value) { filter = value; }
}
