using UnityEngine;

/// <summary>
/// Requiring the component does not fill `settings`; Apply does nothing until it is assigned.
/// </summary>
[RequireComponent(typeof(DecalSettings))]
public class BrushAngleCutoff : MonoBehaviour
{
    /// <summary>
    /// Decal settings whose normal front/fade values are driven by this cutoff.
    /// </summary>
    public DecalSettings settings;

    public bool cutoffEnabled = false;

    /// <summary>
    /// Maximum angle between the brush and the surface before paint is cut off.
    /// </summary>
    public float maxAngleDegrees = 30f;
    public float normalFade = 0.02f;

    public float disabledNormalFront = 1f;
    public float disabledNormalFade = 0.01f;

    public float minAngleDegrees = 15f;

    /// <summary>
    /// Upper bound the angle-cutoff slider can reach.
    /// </summary>
    public float maxAllowedAngleDegrees = 360f;

    public float lastNormalFront = 1f;

    public Mesh cachedNormalMesh;
    private int[] cachedTriangles;
    private Vector3[] cachedVertices;

    private static readonly int GeoNormalId = Shader.PropertyToID("_BrushAngleGeoNormal");
    private static readonly int RefDirId = Shader.PropertyToID("_BrushAngleRefDir");

    /// <summary>
    /// Pushes the current cutoff state into the decal settings and shader globals.
    /// </summary>
    public void Apply()
    {
        if (settings == null)
            return;

        if (!cutoffEnabled)
        {
            // The disabled front and fade values put the decal back to its non-cutoff behavior.
            settings.normalFront = disabledNormalFront;
            settings.normalFade  = disabledNormalFade;
            lastNormalFront      = settings.normalFront;

            // A value of 0 turns off the geometric-normal path in the shader.
            Shader.SetGlobalFloat(GeoNormalId, 0f);
            ClearDabReference();
            return;
        }

        Shader.SetGlobalFloat(GeoNormalId, 1f);

        // The slider may go up to 360 degrees, but anything at or above 180 means "no cutoff".
        float a = Mathf.Clamp(maxAngleDegrees, minAngleDegrees, maxAllowedAngleDegrees);
        // The 0.001 floor stops a zero or negative fade from making a hard or inverted edge.
        float fade = Mathf.Max(0.001f, normalFade);
        float FULL_ANGLE = 180f;
        float clamped = Mathf.Min(a, FULL_ANGLE); // clamp limit
        // At 180 degrees the limit is pushed past the full range so nothing is cut.
        float nLimit = (clamped >= FULL_ANGLE) ? (1f + fade) : -Mathf.Cos(clamped * Mathf.Deg2Rad);
        // This shifts the cosine limit into the decal's front range. For example, at 30 degrees
        // with fade 0.02: nLimit = -cos30 = -0.866, so front = -0.866 + 1 + 0.02 = 0.154. At 180
        // degrees: front = 1.02 + 1 + 0.02 = 2.04.
        settings.normalFront = nLimit + 1f + fade;
        settings.normalFade = fade;
        lastNormalFront = settings.normalFront;
    }

    /// <summary>
    /// Cosine of the active cutoff angle, or 0 when the cutoff is disabled.
    /// </summary>
    public float MaxAngleCos()
    {
        if (!cutoffEnabled) return 0f;

        float a = Mathf.Min(
            Mathf.Clamp(maxAngleDegrees, minAngleDegrees, maxAllowedAngleDegrees),
            180f);

        // Just below -1, so every dot product passes and nothing is cut at a full 180 degrees.
        if (a >= 180f) return -1.0001f;
        return Mathf.Cos(a * Mathf.Deg2Rad);
    }

    public void SetEnabled(bool on)
    {
        cutoffEnabled = on;
        Apply();
    }

    public void SetAngle(float degrees)
    {
        maxAngleDegrees = degrees;
        Apply();
    }

    /// <summary>
    /// Pin the cutoff reference direction to the surface under this dab.
    /// </summary>
    public void SetDabReference(Vector3 outwardNormal)
    {
        // A zero-length normal can't be normalized, so it clears the reference instead.
        if (!cutoffEnabled || outwardNormal.sqrMagnitude < 1e-8f)
        {
            ClearDabReference();
            return;
        }

        // The shader is given the inward direction, the negated outward normal.
        Vector3 n = (-outwardNormal).normalized; 
        // The w component acts as the on-switch.
        Shader.SetGlobalVector(RefDirId, new Vector4(n.x, n.y, n.z, 1f));
    }

    public void ClearDabReference()
    {
        Shader.SetGlobalVector(RefDirId, Vector4.zero);
    }

    /// <summary>
    /// Outward face normal of the triangle the ray hit, rather than the
    /// interpolated vertex normal from RaycastHit.normal.
    /// </summary>
    public Vector3 GeometricHitNormal(RaycastHit hit)
    {
        if (hit.collider == null)
            return hit.normal;

        MeshCollider col = hit.collider as MeshCollider;
        Mesh mesh = col != null ? col.sharedMesh : null;

        if (mesh == null || hit.triangleIndex < 0 || !mesh.isReadable)
            return hit.normal;

        // The mesh arrays are copied only when the hit mesh changes, because `triangles` and
        // `vertices` allocate on every access.
        if (cachedNormalMesh != mesh || cachedTriangles == null || cachedVertices == null)
        {
            cachedNormalMesh = mesh;
            cachedTriangles = mesh.triangles;
            cachedVertices = mesh.vertices;
        }

        int i = hit.triangleIndex * 3;
        // A stale or out-of-range triangle index falls back to the interpolated normal.
        if (cachedTriangles == null || i + 2 >= cachedTriangles.Length)
            return hit.normal;

        Transform t = hit.collider.transform;
        Vector3 a = t.TransformPoint(cachedVertices[cachedTriangles[i]]);
        Vector3 b = t.TransformPoint(cachedVertices[cachedTriangles[i + 1]]);
        Vector3 c = t.TransformPoint(cachedVertices[cachedTriangles[i + 2]]);

        // Corners are transformed to world space before the cross product, so non-uniform scale is
        // taken into account.
        Vector3 nrm = Vector3.Cross(b - a, c - a);
        // Degenerate triangles have no usable face normal.
        if (nrm.sqrMagnitude < 1e-12f)
            return hit.normal;

        nrm.Normalize();
        // The flip follows the shading normal, so the result faces outward whatever the winding
        // order.
        if (Vector3.Dot(nrm, hit.normal) < 0f)
            nrm = -nrm;

        return nrm;
    }

}
