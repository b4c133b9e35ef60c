public static class CWMenuBarShortcutGate
{
    /// <summary>
    /// Static, so every reader sees the same single flag.
    /// </summary>
    public static bool SuppressMenuOwnedShortcuts;
}
