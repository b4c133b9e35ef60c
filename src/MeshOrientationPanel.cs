/*
 * A panel component tied to the orientation controller, app manager and importer, with an
 * Initialize that receives the document.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class MeshOrientationPanel : MonoBehaviour
{
    public MeshOrientationController controller;
    public AppManager appManager;
    public ModelImporter modelImporter;

    public void Initialize(UIDocument doc) { }
}
