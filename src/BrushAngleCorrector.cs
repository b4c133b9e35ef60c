/*
 * Each frame this casts a ray from the mouse onto the paint mesh. It works out the world-space
 * directions of the hit triangle's UV axes and turns them into a brush rotation, so brush stamps
 * line up with the surface's up direction on screen. The angle goes to RenderAngle on every
 * initialized paint manager. The last* fields expose surface up, the hit normal, world units per
 * UV and the paint texture size, which BrushCursor reads. Triangles, vertices and UV channel 0 are
 * cached per shared mesh until ClearCache is called. A mirroring path swaps brushes to a
 * horizontally flipped copy of the brush texture, which this component creates and destroys.
 */
using System.Collections.Generic;
using UnityEngine;
using XDPaint;

public class BrushAngleCorrector : MonoBehaviour
{
    public PaintEngine paintEngine;
    /// <summary>
    /// Added in degrees after the surface correction and before the angle is wrapped into [0, 360).
    /// </summary>
    public float userRotationOffset = 0f;
    public bool correctionEnabled = true;
    public bool debugLogging = false;

    /// <summary>
    /// Final wrapped angle last sent to the brushes. lastIsMirrored is true when the UV determinant
    /// was negative.
    /// </summary>
    public float lastCorrectionAngle = 0f;
    public bool lastIsMirrored = false;

    // Live density info for brush cursor size sync
    public Vector3 lastSurfaceUp = Vector3.up;
    public Vector3 lastHitNormal = Vector3.up;
    /// <summary>
    /// Average world length of one full UV unit along U and V. When Update returns early, the
    /// previous value stays.
    /// </summary>
    public float lastWorldUnitsPerUV = 1f;
    /// <summary>
    /// Size of the first manager's source texture. These stay at 1024 until a read succeeds.
    /// </summary>
    public int lastPaintTexWidth = 1024;
    public int lastPaintTexHeight = 1024;

    private Camera mainCam;
    /// <summary>
    /// The cache is keyed by mesh reference, so in-place edits to the same mesh are not seen until
    /// ClearCache runs.
    /// </summary>
    private Mesh cachedMesh;
    private int[] cachedTriangles;
    private List<Vector2> cachedUVs = new();
    private Vector3[] cachedVertices;
    private Transform cachedMeshTransform;

    /// <summary>
    /// True while the brushes hold flippedBrushTexture. originalBrushTexture is the texture to
    /// restore.
    /// </summary>
    private bool currentlyFlipped = false;
    private Texture2D originalBrushTexture;
    private Texture2D flippedBrushTexture;

    void Update()
    {
        if (!correctionEnabled) return;
        if (paintEngine == null || paintEngine.activePaintManagers.Count == 0) return;

        mainCam = Camera.main;
        if (mainCam == null) return;

        var mouse = UnityEngine.InputSystem.Mouse.current;
        if (mouse == null) return;
        // Returns while the pointer is over UI, so hovering panels does not rotate the brush.
        if (UnityEngine.EventSystems.EventSystem.current != null &&
            UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject()) return;

        Vector2 screenPos = mouse.position.ReadValue();
        Ray ray = mainCam.ScreenPointToRay(screenPos);

        if (!Physics.Raycast(ray, out RaycastHit hit,
            Mathf.Infinity, OrientationGizmo.PaintRaycastMask())) return;
        // triangleIndex is -1 when the collider is not a MeshCollider, and there is then no
        // triangle to read UVs from.
        if (hit.triangleIndex < 0) return;

        MeshFilter meshFilter = hit.collider.GetComponent<MeshFilter>();
        if (meshFilter == null || meshFilter.sharedMesh == null) return;
        Mesh mesh = meshFilter.sharedMesh;
        Transform meshTransform = meshFilter.transform;

        if (mesh != cachedMesh)
        {
            cachedMesh = mesh;
            cachedTriangles = mesh.triangles;
            cachedVertices = mesh.vertices;
            cachedUVs.Clear();
            mesh.GetUVs(0, cachedUVs);
            cachedMeshTransform = meshTransform;
        }
        // A mesh with no UV channel 0 produces no correction.
        if (cachedUVs.Count == 0) return;

        int triStart = hit.triangleIndex * 3;
        // The triangle index comes from the collider but the data comes from the MeshFilter mesh,
        // so bounds are checked before indexing.
        if (triStart + 2 >= cachedTriangles.Length) return;
        int i0 = cachedTriangles[triStart];
        int i1 = cachedTriangles[triStart + 1];
        int i2 = cachedTriangles[triStart + 2];
        if (i0 >= cachedUVs.Count || i1 >= cachedUVs.Count || i2 >= cachedUVs.Count) return;

        Vector3 wp0 = meshTransform.TransformPoint(cachedVertices[i0]);
        Vector3 wp1 = meshTransform.TransformPoint(cachedVertices[i1]);
        Vector3 wp2 = meshTransform.TransformPoint(cachedVertices[i2]);

        Vector2 uv0 = cachedUVs[i0];
        Vector2 uv1 = cachedUVs[i1];
        Vector2 uv2 = cachedUVs[i2];

        Vector3 edgeU = wp1 - wp0;
        Vector3 edgeV = wp2 - wp0;
        Vector2 duvU = uv1 - uv0;
        Vector2 duvV = uv2 - uv0;

        // Determinant of the two UV edges. For example, duvU=(1,0) and duvV=(0,1) give 1. A
        // zero-area UV triangle cannot be inverted, so the method returns.
        float denom = duvU.x * duvV.y - duvV.x * duvU.y;
        if (Mathf.Abs(denom) < 1e-6f) return;

        float invDenom = 1f / denom;
        // Solves edge = dWdU*du + dWdV*dv for both edges with the inverse 2x2 matrix. With
        // duvU=(1,0) and duvV=(0,1), dWdU is edgeU and dWdV is edgeV.
        Vector3 dWdU = (duvV.y * edgeU - duvU.y * edgeV) * invDenom;
        Vector3 dWdV = (-duvV.x * edgeU + duvU.x * edgeV) * invDenom;

        // Live density info from dWdU/dWdV
        float magU = dWdU.magnitude;
        float magV = dWdV.magnitude;
        // If the UV axes span 0.2 and 0.4 world units, the density is 0.3.
        lastWorldUnitsPerUV = (magU + magV) * 0.5f;
        if (paintEngine.activePaintManagers.Count > 0)
        {
            var pmPickup = paintEngine.activePaintManagers[0];
            if (pmPickup != null && pmPickup.Initialized && pmPickup.Material.SourceTexture != null)
            {
                lastPaintTexWidth = pmPickup.Material.SourceTexture.width;
                lastPaintTexHeight = pmPickup.Material.SourceTexture.height;
            }
        }

        // Normalized only after the magnitudes above are taken, so the density uses the true
        // lengths.
        dWdV.Normalize();

        Vector3 topEdgeWorldDir = dWdV;

        Vector3 hitNormal = hit.normal.normalized;
        lastHitNormal = hitNormal;
        // Removes the normal component from world up. On near-horizontal faces the result is
        // almost zero, so world forward is used instead.
        Vector3 surfaceUp = Vector3.up - Vector3.Dot(Vector3.up, hitNormal) * hitNormal;
        if (surfaceUp.sqrMagnitude < 1e-4f)
            surfaceUp = Vector3.forward - Vector3.Dot(Vector3.forward, hitNormal) * hitNormal;
        surfaceUp.Normalize();
        lastSurfaceUp = surfaceUp;

        Vector3 camFwd = mainCam.transform.forward;
        Vector3 camRight = mainCam.transform.right;
        Vector3 camUp = mainCam.transform.up;

        // Drops the camera-forward component to get the edge as seen on screen. It returns when
        // the V axis points straight along the view.
        Vector3 projectedTopEdge = topEdgeWorldDir - Vector3.Dot(topEdgeWorldDir, camFwd) * camFwd;
        if (projectedTopEdge.sqrMagnitude < 1e-6f) return;
        projectedTopEdge.Normalize();

        float screenX = Vector3.Dot(projectedTopEdge, camRight);
        float screenY = Vector3.Dot(projectedTopEdge, camUp);
        // Atan2(x, y) measures clockwise from screen up: an edge pointing up gives 0 and one
        // pointing right gives 90.
        float rawBrushAngle = Mathf.Atan2(screenX, screenY) * Mathf.Rad2Deg;

        Vector3 projectedSurfaceUp = lastSurfaceUp - Vector3.Dot(lastSurfaceUp, camFwd) * camFwd;
        if (projectedSurfaceUp.sqrMagnitude < 1e-6f) return;
        projectedSurfaceUp.Normalize();

        float surfaceScreenX = Vector3.Dot(projectedSurfaceUp, camRight);
        float surfaceScreenY = Vector3.Dot(projectedSurfaceUp, camUp);
        float surfaceUpAngle = Mathf.Atan2(surfaceScreenX, surfaceScreenY) * Mathf.Rad2Deg;

        // Reference is the surface "up" direction (full vector, not a single axis), so rotation
        // is continuous through every orientation. Mirrored UV layouts (negative determinant)
        // are handled by the sign flip below.
        lastIsMirrored = denom < 0f;

        if (lastIsMirrored)
        {
            rawBrushAngle = -rawBrushAngle;
        }

        // For example, rawBrushAngle 30, surfaceUpAngle 10 and offset 0 give -20, which wraps to
        // 340.
        float angle = -(rawBrushAngle - surfaceUpAngle) + userRotationOffset;

        // C# % keeps the sign of the dividend, so adding 360 and taking % again maps -20 to 340
        // and 380 to 20.
        angle = ((angle % 360f) + 360f) % 360f;
        lastCorrectionAngle = angle;

        if (debugLogging)
        {
            Debug.Log($"[BrushAngle] det={denom:F4} vPlusAngle={rawBrushAngle:F1} surfaceUpAngle={surfaceUpAngle:F1} correction={angle:F1} surfaceUp={lastSurfaceUp.ToString("F3")} tri={hit.triangleIndex}");
        }

        // Every initialized manager gets the same angle, not only the first one.
        foreach (PaintManager pm in paintEngine.activePaintManagers)
        {
            if (pm != null && pm.Initialized)
            {
                pm.Brush.RenderAngle = angle;
            }
        }
    }

    /// <summary>
    /// Forces a reload on the next Update, which is needed when mesh data changes in place under
    /// the same reference.
    /// </summary>
    public void ClearCache()
    {
        cachedMesh = null;
        cachedTriangles = null;
        cachedVertices = null;
        cachedUVs.Clear();
        cachedMeshTransform = null;
    }

    /// <summary>
    /// Swaps every brush between the original texture and a flipped copy to match isMirrored. It
    /// first checks whether something else replaced the brush texture. If so, it drops the flipped
    /// copy and resets state, so the next flip uses the new texture.
    /// </summary>
    void HandleBrushMirroring(bool isMirrored)
    {
        if (paintEngine == null || paintEngine.activePaintManagers.Count == 0)
            return;

        var pm = paintEngine.activePaintManagers[0];
        if (pm == null || !pm.Initialized)
            return;

        Texture currentTexture = pm.Brush.SourceTexture;
        if (currentTexture == null)
            return;

        Texture2D current2D = currentTexture as Texture2D;
        bool textureChanged = false;

        if (!currentlyFlipped)
        {
            // originalBrushTexture can remain after a restore. A different texture now means the
            // brush was replaced.
            if (originalBrushTexture != null && current2D != originalBrushTexture)
                textureChanged = true;
        }
        else
        {
            if (current2D != flippedBrushTexture)
                textureChanged = true;
        }

        if (textureChanged)
        {
            if (flippedBrushTexture != null)
            {
                Destroy(flippedBrushTexture);
                flippedBrushTexture = null;
            }
            originalBrushTexture = null;
            currentlyFlipped = false;
        }

        // Already in the requested state, so nothing is done.
        if (isMirrored == currentlyFlipped)
            return;

        if (isMirrored && !currentlyFlipped)
        {
            // Textures that are not Texture2D, such as a RenderTexture, are not flipped.
            if (current2D == null) return;

            if (originalBrushTexture == null)
                originalBrushTexture = current2D;

            if (flippedBrushTexture == null)
                flippedBrushTexture = CreateFlippedTexture(originalBrushTexture);

            // currentlyFlipped is set only when a flipped copy exists, so a failed flip is retried
            // on the next call.
            if (flippedBrushTexture != null)
            {
                foreach (PaintManager paintManager in paintEngine.activePaintManagers)
                {
                    if (paintManager != null && paintManager.Initialized)
                        paintManager.Brush.SetTexture(flippedBrushTexture, true, true, true);
                }
                currentlyFlipped = true;
            }
        }
        else if (!isMirrored && currentlyFlipped)
        {
            // Without a stored original the brushes stay flipped.
            if (originalBrushTexture != null)
            {
                foreach (PaintManager paintManager in paintEngine.activePaintManagers)
                {
                    if (paintManager != null && paintManager.Initialized)
                        paintManager.Brush.SetTexture(originalBrushTexture, true, true, true);
                }
                currentlyFlipped = false;
            }
        }
    }

    /// <summary>
    /// Returns a new ARGB32 texture mirrored left to right, or null for null input. The caller owns
    /// it and must destroy it.
    /// </summary>
    Texture2D CreateFlippedTexture(Texture2D source)
    {
        if (source == null) return null;

        Texture2D readableSource = source;
        RenderTexture tempRT = null;
        bool needsCleanup = false;

        // A texture that is not readable is copied on the GPU into a temporary RenderTexture, then
        // read back into a CPU texture.
        if (!source.isReadable)
        {
            tempRT = RenderTexture.GetTemporary(
                source.width, source.height, 0, RenderTextureFormat.ARGB32);
            Graphics.Blit(source, tempRT);

            // ReadPixels reads from the active RenderTexture, so it is swapped in and the previous
            // one restored afterwards.
            RenderTexture previous = RenderTexture.active;
            RenderTexture.active = tempRT;

            readableSource = new Texture2D(
                source.width, source.height,
                TextureFormat.ARGB32, false);
            readableSource.ReadPixels(
                new Rect(0, 0, source.width, source.height), 0, 0);
            readableSource.Apply();

            RenderTexture.active = previous;
            RenderTexture.ReleaseTemporary(tempRT);
            needsCleanup = true;
        }

        int width = readableSource.width;
        int height = readableSource.height;
        Color[] srcPixels = readableSource.GetPixels();
        Color[] flippedPixels = new Color[srcPixels.Length];

        for (int y = 0; y < height; y++)
        {
            int rowOffset = y * width;
            for (int x = 0; x < width; x++)
            {
                // With width 4, x=0 reads column 3 and x=3 reads column 0. Rows keep their order,
                // so the flip is only horizontal.
                flippedPixels[rowOffset + x] = srcPixels[rowOffset + (width - 1 - x)];
            }
        }

        Texture2D flipped = new Texture2D(width, height,
            TextureFormat.ARGB32, false);
        flipped.filterMode = source.filterMode;
        flipped.wrapMode = source.wrapMode;
        flipped.SetPixels(flippedPixels);
        flipped.Apply();

        // Destroys only the intermediate copy made here, never the caller's source.
        if (needsCleanup)
            Destroy(readableSource);

        return flipped;
    }

    /// <summary>
    /// Only the flipped copy is destroyed, because the original texture belongs to the brush.
    /// </summary>
    void OnDestroy()
    {
        if (flippedBrushTexture != null)
        {
            Destroy(flippedBrushTexture);
            flippedBrushTexture = null;
        }
    }
}
