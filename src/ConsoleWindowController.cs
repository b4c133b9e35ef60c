using UnityEngine;
using UnityEngine.UIElements;

public class ConsoleWindowController : MonoBehaviour
{
    public enum Filter { All, Warnings, Errors }

    public ConsoleLogBuffer logBuffer;
    public bool isOpen;
    public Filter filter;

    public void Initialize(UIDocument doc, ConsoleLogBuffer buffer) { }

    public void Open() { isOpen = true; }

    public void OpenShowingErrors()
    {
        SetFilter(Filter.Errors);
        Open();
    }

    public void SetFilter(Filter value) { filter = value; }
}
