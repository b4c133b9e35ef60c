using UnityEngine;
using UnityEngine.UIElements;

public class LassoSelectController : MonoBehaviour
{
    public UIDocument uiDocument;
    public PaintInputBlocker paintInputBlocker;
    public MeshGhoster ghoster;
    public OrbitCamera orbitCamera;
}
