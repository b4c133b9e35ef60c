/*
 * Holds the references the connected-select tool needs. SetActive records whether the tool is on
 * and passes that to the paint input blocker.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class ConnectedSelectController : MonoBehaviour
{
    public AppManager appManager;
    public Camera viewCamera;
    public PaintEngine paintEngine;
    public MeshComponentResolver components;
    public PaintMask paintMask;
    public OrbitCamera orbitCamera;
    public PaintInputBlocker paintInputBlocker;
    public UIDocument uiDocument;
    /// <summary>
    /// Written only by SetActive, which keeps it and the blocker's flag the same.
    /// </summary>
    public bool isActive;

    public void Initialize() { }
    public void SetActive(bool active)
    {
        isActive = active;
        // The tool handles the pointer itself while it is on.
        if (paintInputBlocker != null) paintInputBlocker.connectedSelectToolActive = active;
    }
}
