/*
 * Initialize receives the model importer; stamp, depth-lock and symmetry components hold
 * references to these settings.
 */
using UnityEngine;

public class SymmetrySettings : MonoBehaviour
{
    public void Initialize(ModelImporter modelImporter) { }
}
