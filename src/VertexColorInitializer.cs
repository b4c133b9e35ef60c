/*
 * A component whose Initialize receives a ModelImporter; the method body is empty.
 */
using UnityEngine;

public class VertexColorInitializer : MonoBehaviour
{
    public void Initialize(ModelImporter modelImporter) { }
}
