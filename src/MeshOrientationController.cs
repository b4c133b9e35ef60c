/*
 * Holds the app manager, importer and paint engine; TryUndo and TryRedo each return false.
 */
using UnityEngine;

public class MeshOrientationController : MonoBehaviour
{
    public AppManager appManager;
    public ModelImporter modelImporter;
    public PaintEngine paintEngine;

    public bool TryUndo() { return false; }
    public bool TryRedo() { return false; }
}
