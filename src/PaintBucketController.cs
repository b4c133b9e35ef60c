using UnityEngine;
using UnityEngine.UIElements;
using System.Collections.Generic;

/// <summary>
/// Paint bucket. Hitting a painting fills the whole mesh component under the cursor
/// with the pen color at the selected target alpha, or, when tiling is on and a pattern
/// texture is picked, with that pattern projected triplanar at the tile size.
/// With the gradient on, a tap fills a radial gradient; in bucket fill mode a drag
/// fills a linear gradient. The auto seam fix preference (default on) is passed to the fill.
/// </summary>
public class PaintBucketController : MonoBehaviour
{
    public AppManager appManager;
    public PaintEngine paintEngine;
    public LayerManager layerManager;

    public MeshComponentResolver components;
    public DecalSettings settings;
    public ModelOpacityController opacity;
    public OrbitCamera orbitCamera;
    public Camera viewCamera;
    public UIDocument uiDocument;
    /// <summary>While its tools are dormant the bucket does nothing.</summary>
    public PaintInputBlocker paintInputBlocker;

    /// <summary>Gradient state (on/off, fill mode, start and end colors).</summary>
    public GradientManager gradientManager;
    public UIThemeController theme;

    /// <summary>
    /// Toggled through SetActive. Turning it off also cancels any gradient drag.
    /// </summary>
    public bool bucketActive = false;
    private bool dragging = false;
    private Vector2 dragStart;
    private MeshComponentResolver.HitComponent dragComponent = null;
    private VisualElement preview;

    public void Initialize(UIDocument doc)
    {
        uiDocument = doc;
        if (viewCamera == null) viewCamera = Camera.main;
        if (theme == null) theme = Object.FindObjectOfType<UIThemeController>(true);
        CreatePreview();
    }

    public void SetActive(bool active)
    {
        bucketActive = active;
        if (paintInputBlocker != null) paintInputBlocker.fillToolActive = active;
        if (!active)
        {
            CancelDrag();
        }
    }

    void Update()
    {
        if (!bucketActive) return;
        // Each early exit that cancels the drag also hides the preview, so no stale line remains
        // when the bucket stops being usable.
        if (paintInputBlocker != null && paintInputBlocker.ToolsDormant) { CancelDrag(); return; }

        if (appManager == null || appManager.currentState != AppManager.AppState.Painting) { CancelDrag(); return; }
        if (paintEngine == null || !paintEngine.isPainting) { CancelDrag(); return; }
        // This exit leaves the drag state as it is.
        if (components == null || layerManager == null) return;

        if (viewCamera == null) viewCamera = Camera.main;
        if (viewCamera == null) return;
        if (!PointerInput.HasDevice()) return;

        Vector2 pos = PointerInput.Position();

        // In bucket gradient mode every frame goes to the drag handler, and taps never fill.
        if (gradientManager != null && gradientManager.gradientOn &&
            gradientManager.fillMode == GradientManager.FillMode.Bucket)
        {
            UpdateGradientDrag(pos);
            return;
        }

        if (!PointerInput.WasPressedThisFrame()) return;
        // The press is ignored during camera motion, inside the magic area, or over UI, so that
        // navigating or clicking a control never fills.
        if ((orbitCamera != null && (orbitCamera.isRotating || orbitCamera.isRecentering
            || orbitCamera.paintSuppressedByNav || orbitCamera.IsInMagicArea(pos))) || IsPointerOverUI(pos))
            return;

        FillComponentAt(pos);
    }

    /// <summary>
    /// Bucket-gradient drag: press resolves the target component under the press point,
    /// drag shows a line-shaped preview, release fills the component with a linear
    /// gradient from the press point to the release point.
    /// Cancels when the camera starts orbiting mid-drag.
    /// </summary>
    private void UpdateGradientDrag(Vector2 pos)
    {
        bool isOrbiting = orbitCamera != null && (orbitCamera.isRotating || orbitCamera.isRecentering
            || orbitCamera.paintSuppressedByNav);

        if (isOrbiting)
        {
            CancelDrag();
            return;
        }

        bool pressed = PointerInput.IsPressed();

        if (pressed && !dragging)
        {
            // Stops a press that started before this mode turned on from starting a drag partway
            // through.
            if (!PointerInput.WasPressedThisFrame()) return; // press began before gradient mode on
            if (IsPointerOverUI(pos)) return;
            if (orbitCamera != null && orbitCamera.IsInMagicArea(pos)) return;

            // The component is fixed at press time, so the release point may lie off the mesh.
            MeshComponentResolver.HitComponent hc = ResolveComponentAt(pos);
            if (hc == null) return;

            dragging = true;
            dragStart = pos;
            dragComponent = hc;
            UpdatePreview(pos, pos);
        }
        else if (pressed && dragging)
        {
            UpdatePreview(dragStart, pos);
        }
        else if (!pressed && dragging)
        {
            dragging = false;
            HidePreview();
            MeshComponentResolver.HitComponent hc = dragComponent;
            dragComponent = null;
            // Mode 0 is the linear fill from press to release. The radius is unused here and
            // passed as 0.
            if (hc != null) FillGradient(hc, 0, dragStart, pos, 0f);
        }
    }

    /// <summary>Same resolution the tap path uses: the triangle under the cursor, resolved
    /// through the model's component index. Null if nothing paintable is hit.</summary>
    public MeshComponentResolver.HitComponent ResolveComponentAt(Vector2 screenPos)
    {
        Ray ray = viewCamera.ScreenPointToRay(screenPos);
        RaycastHit hit;
        // Uses the paint engine's raycast when present, otherwise physics, with the same mask in
        // both cases.
        if (paintEngine != null
            ? !paintEngine.PaintRaycast(ray, Mathf.Infinity, OrientationGizmo.PaintRaycastMask(), out hit)
            : !Physics.Raycast(ray, out hit, Mathf.Infinity, OrientationGizmo.PaintRaycastMask()))
            return null;

        MeshComponentResolver.HitComponent hc = components.Resolve(hit);
        // Components with no triangles are treated as a miss, so nothing is filled.
        if (hc == null || hc.TriangleCount == 0) return null;
        return hc;
    }

    /// <summary>Public fill hook: resolve the hit to its component and fill it once.</summary>
    public void FillComponentAt(Vector2 screenPos)
    {
        MeshComponentResolver.HitComponent hc = ResolveComponentAt(screenPos);
        if (hc == null) return;

        // The auto seam fix preference defaults to on.
        bool autoSeamFix = UserPreferences.GetAutoSeamFix(true);

        if (gradientManager != null && gradientManager.gradientOn)
        {
            float radiusPx = ComputeScreenRadius(hc, screenPos);
            // Mode 1 is the radial fill centred on the tap, sized to reach the component's
            // farthest visible vertex.
            FillGradient(hc, 1, screenPos, screenPos, radiusPx);
            return;
        }

        if (settings != null && settings.tiling && settings.patternTexture != null)
        {
            Color pen = paintEngine != null ? paintEngine.brushColor : settings.color;
            // The pattern colour is forced fully opaque. Transparency comes only from the opacity
            // argument.
            Color patternColor = new Color(pen.r, pen.g, pen.b, 1f);
            // Kept positive so a zero tile size can never reach the fill.
            float tileSize = Mathf.Max(0.0001f, settings.tileSize);
            // A fresh tile offset is rolled for each fill.
            settings.RollTileOffset();
            float patternOpacity = Mathf.Clamp01(settings.opacity);

            layerManager.FillComponentTriplanar(
                hc.renderer, hc.mesh, hc.triangleIndicesPerSubmesh,
                settings.patternTexture, patternColor, tileSize,
                LayerManager.TextureFillMode.Triplanar, Vector3.up,
                settings.tileOffset, patternOpacity, autoSeamFix);
            return;
        }

        // The solid fill reads paintEngine without a null check. Update has already required it to
        // be non-null.
        Color c = paintEngine.brushColor;
        float alpha = settings != null ? Mathf.Clamp01(settings.targetAlpha) : 1f;

        layerManager.FillComponentSolid(
            hc.renderer, hc.mesh, hc.triangleIndicesPerSubmesh,
            c, opacity, alpha, autoSeamFix);
    }

    private void FillGradient(MeshComponentResolver.HitComponent hc, int mode,
        Vector2 p0, Vector2 p1, float radiusPx)
    {
        if (hc == null || gradientManager == null) return;

        bool autoSeamFix = UserPreferences.GetAutoSeamFix(true);
        float pickAlpha = settings != null ? Mathf.Clamp01(settings.targetAlpha) : 1f;
        // The view-projection matrix and pixel rect let the fill map vertices to the same screen
        // pixels as p0 and p1.
        Matrix4x4 viewProj = viewCamera.projectionMatrix * viewCamera.worldToCameraMatrix;

        layerManager.FillComponentGradient(
            hc.renderer, hc.mesh, hc.triangleIndicesPerSubmesh,
            gradientManager.startColor, gradientManager.endColor,
            mode, viewProj, viewCamera.pixelRect, p0, p1, radiusPx,
            opacity, pickAlpha, autoSeamFix);
    }

    /// <summary>Screen-space radius of the component about a screen point: the screen
    /// distance from the point to the farthest component vertex in front of the camera,
    /// so the component's projected extent is fully covered by the gradient.</summary>
    private float ComputeScreenRadius(MeshComponentResolver.HitComponent hc, Vector2 center)
    {
        if (hc == null || hc.mesh == null || hc.renderer == null) return 1f;
        Vector3[] verts = hc.mesh.vertices;
        if (verts == null || verts.Length == 0) return 1f;

        Matrix4x4 l2w = hc.renderer.transform.localToWorldMatrix;
        // Starts at 1, so the result is at least 1 pixel even when every vertex is behind the
        // camera.
        float maxSq = 1f;
        List<int>[] buckets = hc.triangleIndicesPerSubmesh;
        if (buckets != null)
        {
            for (int bi = 0; bi < buckets.Length; bi++)
            {
                List<int> bucket = buckets[bi];
                if (bucket == null) continue;
                for (int k = 0; k < bucket.Count; k++)
                {
                    // Each entry is used as a vertex index. Out-of-range entries are skipped.
                    int vi = bucket[k];
                    if (vi < 0 || vi >= verts.Length) continue;
                    Vector3 s = viewCamera.WorldToScreenPoint(l2w.MultiplyPoint3x4(verts[vi]));
                    // Vertices behind the camera project to meaningless points and are left out.
                    if (s.z <= 0f) continue;
                    float dx = s.x - center.x, dy = s.y - center.y;
                    float d = dx * dx + dy * dy;
                    // Squared distances are compared so only one square root is taken. A vertex 30
                    // px right and 40 px up gives 2500, which is 50 px.
                    if (d > maxSq) maxSq = d;
                }
            }
        }
        return Mathf.Sqrt(maxSq);
    }

    private void CancelDrag()
    {
        dragging = false;
        dragComponent = null;
        HidePreview();
    }

    private bool IsPointerOverUI(Vector2 screenPos)
    {
        if (uiDocument == null || uiDocument.rootVisualElement == null) return false;
        IPanel panel = uiDocument.rootVisualElement.panel;
        if (panel == null) return false;
        // Screen Y grows upward while panel Y grows downward, so Y is flipped before conversion.
        Vector2 panelPos = RuntimePanelUtils.ScreenToPanel(panel, new Vector2(screenPos.x, Screen.height - screenPos.y));
        // Any picked element counts as UI, including containers that cover the whole screen.
        return panel.Pick(panelPos) != null;
    }

    /// <summary>Thin rotated rect from press to the current drag position. Built but left
    /// in display:none until a gradient drag is in progress.</summary>
    private void CreatePreview()
    {
        if (uiDocument == null || uiDocument.rootVisualElement == null) return;
        preview = new VisualElement();
        preview.name = "bucket-gradient-preview";
        // Ignore picking keeps the preview line out of the over-UI test and from taking clicks.
        preview.pickingMode = PickingMode.Ignore;
        preview.style.position = Position.Absolute;
        preview.style.height = 2f;
        preview.style.borderTopLeftRadius = 1f;
        preview.style.borderTopRightRadius = 1f;
        preview.style.borderBottomLeftRadius = 1f;
        preview.style.borderBottomRightRadius = 1f;
        preview.style.display = DisplayStyle.None;
        uiDocument.rootVisualElement.Add(preview);
    }

    private void UpdatePreview(Vector2 startScreenPos, Vector2 endScreenPos)
    {
        if (preview == null) return;
        var panel = uiDocument.rootVisualElement.panel;
        if (panel == null) return;

        Vector2 panelStart = RuntimePanelUtils.ScreenToPanel(panel,
            new Vector2(startScreenPos.x, Screen.height - startScreenPos.y));
        Vector2 panelEnd = RuntimePanelUtils.ScreenToPanel(panel,
            new Vector2(endScreenPos.x, Screen.height - endScreenPos.y));

        float length = Vector2.Distance(panelStart, panelEnd);
        Vector2 mid = (panelStart + panelEnd) * 0.5f;
        float angle = Mathf.Atan2(panelEnd.y - panelStart.y, panelEnd.x - panelStart.x) * Mathf.Rad2Deg;

        if (theme == null) theme = Object.FindObjectOfType<UIThemeController>(true);
        if (theme != null) preview.style.backgroundColor = theme.GetAccent();
        // The width is at least 1 so a zero-length drag still gives a visible element.
        preview.style.width = Mathf.Max(1f, length);
        // The rect is centred on the midpoint and rotates about its centre, so its ends land on
        // the two points.
        preview.style.left = mid.x - length * 0.5f;
        // Offset by half the 2-pixel height to centre the line vertically.
        preview.style.top = mid.y - 1f;
        preview.style.rotate = new Rotate(new Angle(angle, AngleUnit.Degree));
        preview.style.display = DisplayStyle.Flex;
    }

    private void HidePreview()
    {
        if (preview != null) preview.style.display = DisplayStyle.None;
    }
}
