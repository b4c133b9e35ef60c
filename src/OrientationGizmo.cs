/*
 * Holds a square render texture for an orientation gizmo and turns clicks on it into world axes.
 * Setup stores the gizmo's layer in a static, so PaintRaycastMask can drop that layer from paint
 * rays. Setup also creates the texture once.
 */
using UnityEngine;

public class OrientationGizmo : MonoBehaviour
{
    public Camera mainCamera;
    public OrbitCamera orbitCamera;
    public Mesh gizmoMesh;
    public Material gizmoMaterial;
    public int gizmoLayer;
    public int textureSize = 128;
    /// <summary>
    /// -1 until Setup runs. The field is shared by all instances, so the latest Setup decides the
    /// mask.
    /// </summary>
    static int excludedLayer = -1;
    RenderTexture texture;

    // Paint rays ignore the gizmo's own layer.
    public static int PaintRaycastMask()
    {
        int mask = Physics.DefaultRaycastLayers;
        return excludedLayer >= 0 ? mask & ~(1 << excludedLayer) : mask;
    }

    public void Setup()
    {
        excludedLayer = gizmoLayer;
        if (texture == null) texture = new RenderTexture(textureSize, textureSize, 16);
    }

    public RenderTexture GetTexture() { return texture; }

    // The gizmo reads as a ball facing the viewer: a click picks the world axis nearest the point under it.
    public bool TryPickFace(Vector2 uv, out Vector3 worldNormal)
    {
        worldNormal = Vector3.zero;
        // Maps uv 0..1 to -1..1 about the centre; uv (0.5,0.5) gives x=y=0 and r2=0, the sphere's
        // front point.
        float x = uv.x * 2f - 1f, y = uv.y * 2f - 1f, r2 = x * x + y * y;
        if (r2 > 1f || mainCamera == null) return false;
        Vector3 local = new Vector3(x, y, -Mathf.Sqrt(1f - r2));
        Vector3 d = mainCamera.transform.rotation * local;
        Vector3 a = new Vector3(Mathf.Abs(d.x), Mathf.Abs(d.y), Mathf.Abs(d.z));
        // The largest absolute component picks the axis, with ties going to x and then y. For
        // example, d=(0.2,-0.9,0.3) gives (0,-1,0).
        if (a.x >= a.y && a.x >= a.z) worldNormal = new Vector3(Mathf.Sign(d.x), 0f, 0f);
        else if (a.y >= a.z) worldNormal = new Vector3(0f, Mathf.Sign(d.y), 0f);
        else worldNormal = new Vector3(0f, 0f, Mathf.Sign(d.z));
        return true;
    }
}
