/// <summary>
/// Names the drag-and-drop native backends, with None as the default value.
/// </summary>
public enum CWDragDropBackend
{
    None = 0,
    MacBundle,
    WindowsDLL
}
