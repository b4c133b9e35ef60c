/// <summary>
/// Names the native clipboard backends: none, a macOS bundle or a Windows DLL.
/// </summary>
public enum CWClipboardBackend
{
    None = 0,
    MacBundle,
    WindowsDLL
}
