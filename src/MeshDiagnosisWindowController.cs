/*
 * A component whose Initialize receives the UI document, the app manager and the mesh diagnostics.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class MeshDiagnosisWindowController : MonoBehaviour
{
    public void Initialize(UIDocument doc, AppManager appManager, MeshDiagnostics meshDiagnostics) { }
}
