public enum CWFastOBJBackend
{
    /// <summary>
    /// None is 0, so an unset field means no fast OBJ backend.
    /// </summary>
    None = 0,
    MacBundle,
    WindowsDLL
}
