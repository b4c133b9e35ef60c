/*
 * A scene component holding references to the paint engine, the submesh visibility controller and
 * the model importer.
 */
using UnityEngine;

public class MeshDiagnostics : MonoBehaviour
{
    public PaintEngine paintEngine;
    public SubmeshVisibilityController submeshVisibility;
    public ModelImporter modelImporter;
}
