using UnityEngine;

public class SubmeshVisibilityController : MonoBehaviour
{
    public ModelImporter modelImporter;
    public AppManager appManager;
    public PaintEngine paintEngine;
    public StatusBarController statusBar;
    public SubmeshSelectionController submeshSelection;

    public void Initialize() { }

    public void RefreshCollidersForPose() { }

    // True when the first surface under the point belongs to a hidden part (renderer off, as LayerManager counts it).
    public bool IsScreenPointBlocked(Camera cam, Vector2 screenPos)
    {
        if (cam == null) return false;
        RaycastHit hit;
        if (!Physics.Raycast(cam.ScreenPointToRay(screenPos), out hit, Mathf.Infinity, OrientationGizmo.PaintRaycastMask())) return false;
        var rend = hit.collider != null ? hit.collider.GetComponent<Renderer>() : null;
        return rend != null && (!rend.enabled || !rend.gameObject.activeInHierarchy);
    }
}
