/*
 * A panel component tied to the normal smoother, app manager and importer, with an Initialize that
 * receives the document.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class NormalSmoothPanelController : MonoBehaviour
{
    public MeshNormalSmoother smoother;
    public AppManager appManager;
    public ModelImporter modelImporter;

    public void Initialize(UIDocument doc) { }
}
