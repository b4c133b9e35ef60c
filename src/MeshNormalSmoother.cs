/*
 * A component holding the model importer and app manager; the normal-smooth panel refers to it as
 * smoother.
 */
using UnityEngine;

public class MeshNormalSmoother : MonoBehaviour
{
    public ModelImporter modelImporter;
    public AppManager appManager;
}
