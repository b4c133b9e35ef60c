/*
 * Works out, at the spot being painted, how the surface relates to UV space. Each frame while the
 * left button is down and XDPaint's input controller is enabled, it raycasts the mouse through the
 * paint engine. It keeps the hit triangle's world units per UV unit, an up direction lying in the
 * surface, and the paint texture's size. Results stay in public fields with hasValidData set,
 * until ClearCache resets them. Mesh arrays are re-read only when the hit mesh changes, since
 * Unity's mesh getters return new copies.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using XDPaint.Controllers;
using XDPaint.Utils;

public class BrushRotationSolver : MonoBehaviour
{
    public PaintEngine paintEngine;
    public bool hasValidData;
    public Vector3 surfaceUp = Vector3.up;
    public float worldUnitsPerUV;
    public int paintTexWidth;
    public int paintTexHeight;
    Mesh cachedMesh;
    int[] tris;
    Vector3[] v;
    Vector2[] uv;

    // At each paint event (left button held while XDPaint's input paints, over the painted model)
    // caches the hit triangle's surface up, world units per UV unit and paint texture size.
    void Update()
    {
        var mouse = Mouse.current;
        var input = Singleton<InputController>.Instance;
        Camera cam = Camera.main;
        if (paintEngine == null || mouse == null || cam == null || input == null || !input.enabled || !mouse.leftButton.isPressed) return;
        RaycastHit hit;
        if (!paintEngine.PaintRaycast(cam.ScreenPointToRay(mouse.position.ReadValue()), Mathf.Infinity, Physics.DefaultRaycastLayers, out hit)) return;
        var mf = hit.collider.GetComponent<MeshFilter>();
        Mesh mesh = mf != null ? mf.sharedMesh : null;
        // A miss, or a collider without a mesh, leaves the previous results in place.
        if (mesh == null) return;
        if (mesh != cachedMesh)
        {
            cachedMesh = mesh;
            tris = mesh.triangles;
            v = mesh.vertices;
            uv = mesh.uv;
        }
        int t = hit.triangleIndex * 3;
        // Skips hits whose triangle index falls outside the list, and meshes whose UV count
        // differs from the vertex count, e.g. a mesh with no UVs.
        if (t < 0 || t + 2 >= tris.Length || uv.Length != v.Length) return;
        Transform tr = hit.collider.transform;
        // Corners are moved to world space, so object scale counts in the result.
        Vector3 p0 = tr.TransformPoint(v[tris[t]]);
        Vector3 e1 = tr.TransformPoint(v[tris[t + 1]]) - p0, e2 = tr.TransformPoint(v[tris[t + 2]]) - p0;
        Vector2 d1 = uv[tris[t + 1]] - uv[tris[t]], d2 = uv[tris[t + 2]] - uv[tris[t]];
        float det = d1.x * d2.y - d2.x * d1.y;
        // det is twice the signed area of the triangle in UV space. Triangles with near-zero UV
        // area are skipped, and the previous results stay.
        if (Mathf.Abs(det) < 1e-6f) return;
        // Inverts the 2x2 UV matrix to get the world change per unit of u and per unit of v. With
        // d1=(0.1,0), d2=(0,0.1), e1=(1,0,0) and e2=(0,1,0), det is 0.01 and both vectors have
        // length 10, so worldUnitsPerUV is 10.
        Vector3 dWdU = (d2.y * e1 - d1.y * e2) / det, dWdV = (-d2.x * e1 + d1.x * e2) / det;
        worldUnitsPerUV = (dWdU.magnitude + dWdV.magnitude) * 0.5f;
        Vector3 n = hit.normal.normalized;
        // World up is projected onto the surface plane.
        Vector3 up = Vector3.up - Vector3.Dot(Vector3.up, n) * n;
        // On a surface facing almost straight up or down that projection vanishes, so world
        // forward is projected instead.
        if (up.sqrMagnitude < 1e-4f) up = Vector3.forward - Vector3.Dot(Vector3.forward, n) * n;
        surfaceUp = up.normalized;
        var pm = paintEngine.GetPaintManagerByIndex(paintEngine.FindManagerIndex(hit.collider.gameObject, -1, true));
        // If no paint manager with a source texture is found, the texture size from an earlier hit
        // is kept.
        if (pm != null && pm.Material.SourceTexture != null)
        {
            paintTexWidth = pm.Material.SourceTexture.width;
            paintTexHeight = pm.Material.SourceTexture.height;
        }
        hasValidData = true;
    }

    /// <summary>
    /// surfaceUp is left as it was. Only the validity flag, the scale and the texture size are
    /// reset.
    /// </summary>
    public void ClearCache()
    {
        hasValidData = false;
        worldUnitsPerUV = 0f;
        paintTexWidth = paintTexHeight = 0;
    }
}
