public enum CWMenuBarBackend
{
    /// <summary>
    /// None is 0, so an unset field means no menu bar backend.
    /// </summary>
    None = 0,
    MacBundle
}
