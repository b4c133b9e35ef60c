/*
 * A component holding the app manager and model importer, with an Initialize that receives the UI
 * document.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class MeshFileSectionController : MonoBehaviour
{
    public AppManager appManager;
    public ModelImporter modelImporter;

    public void Initialize(UIDocument doc) { }
}
