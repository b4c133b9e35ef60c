/// <summary>
/// A plain class, not a MonoBehaviour, that declares no members.
/// </summary>
public class VertexColorPanel
{
}
