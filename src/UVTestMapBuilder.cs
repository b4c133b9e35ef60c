/*
 * Holds paint engine and texture library references, with EnsureBuilt and Subscribe entry points.
 */
using UnityEngine;

public class UVTestMapBuilder : MonoBehaviour
{
    public PaintEngine paintEngine;
    public TextureLibraryManager textureLibrary;

    public void EnsureBuilt() { }
    public void Subscribe() { }
}
