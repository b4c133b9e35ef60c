/*
 * Its Initialize takes the orbit camera, mesh orientation controller and model importer.
 */
using UnityEngine;

public class ScreenSpinController : MonoBehaviour
{
    public void Initialize(OrbitCamera orbitCamera, MeshOrientationController meshOrientationController, ModelImporter modelImporter) { }
}
