using UnityEngine;
using XDPaint;

/// <summary>
/// Renders a small quad at the brush hit position so the user can see where
/// the brush will paint. Uses the active brush texture as the cursor sprite, tinted by the
/// current brush color. Hidden while other tools are active and whenever
/// the mouse isn't over the mesh (e.g. over UI or empty screen space).
/// The quad is created at runtime.
/// </summary>
public class BrushCursor : MonoBehaviour
{
    /// <summary>Surface normal offset to keep cursor z-fighting-free with the painted decal.</summary>
    public float normalOffset = 0.001f;

    /// <summary>Default world-space scale of the cursor quad.</summary>
    public float cursorScale = 0.1f;

    /// <summary>Active paint engine reference.</summary>
    public PaintEngine paintEngine;

    /// <summary>Provides live UV→world density + surface up, refreshed every frame on mouse
    /// hover. Used when rotationSolver has no valid data.</summary>
    public BrushAngleCorrector angleCorrector;

    /// <summary>Preferred source. Solver caches surface up + UV scale at last paint event.</summary>
    public BrushRotationSolver rotationSolver;

    /// <summary>While a camera-capture export is in flight, fully suppress this
    /// preview so the brush cursor doesn't appear in the captured output.</summary>
    public bool captureHidden = false;

    /// <summary>
    /// The quad is destroyed on disable and rebuilt on enable, so these are null while disabled.
    /// </summary>
    GameObject cursorQuad;
    MeshRenderer cursorRenderer;
    Material cursorMaterial;
    Texture lastBrushTexture;
    bool isVisible;

    // Tool references, resolved lazily on first use.
    DecalManager decalManager;
    PolygonFillController fillController;
    DecalSettings decalSettings;
    StampToolController stampTool;
    MirrorBrushController mirrorBrush;
    GhostToolController ghostTool;
    PaintBucketController bucketTool;
    DirtToolController dirtTool;
    bool decalLookupDone;

    /// <summary>
    /// Runs the scene searches once only; tools created later are never found.
    /// </summary>
    void EnsureDecalRefs()
    {
        if (decalLookupDone) return;
        decalLookupDone = true;
        decalManager = FindObjectOfType<DecalManager>(true);
        fillController = FindObjectOfType<PolygonFillController>(true);
        decalSettings = FindObjectOfType<DecalSettings>(true);
        stampTool = FindObjectOfType<StampToolController>(true);
        mirrorBrush = FindObjectOfType<MirrorBrushController>(true);
        ghostTool = FindObjectOfType<GhostToolController>(true);
        bucketTool = FindObjectOfType<PaintBucketController>(true);
        dirtTool = FindObjectOfType<DirtToolController>(true);
    }

    /// <summary>
    /// When a DecalManager is in brush mode the eraser is considered inactive even if the paint
    /// tool is Erase.
    /// </summary>
    bool NativeEraserActive()
    {
        if (decalManager != null && decalManager.IsBrushMode()) return false;
        if (paintEngine == null || paintEngine.activePaintManagers.Count == 0) return false;
        var pm = paintEngine.activePaintManagers[0];
        return pm != null && pm.Initialized && pm.Tool == XDPaint.Core.PaintTool.Erase;
    }

    // World-metre cursor radius for tools that paint with a fixed world radius.
    bool WorldRadiusToolActive()
    {
        // These tools paint with decalSettings.radius in world units, so the cursor uses that
        // radius instead of the texture-density formula.
        if ((stampTool != null && stampTool.stampActive) ||
            (mirrorBrush != null && mirrorBrush.mirrorActive) ||
            (ghostTool != null && ghostTool.ghostActive)) return true;
        return false;
    }

    // -----------------------------------------------------------------------
    // Lifecycle
    // -----------------------------------------------------------------------

    void OnEnable()
    {
        CreateCursorQuad();
    }

    void OnDisable()
    {
        DestroyCursorQuad();
    }

    /// <summary>
    /// Public entry used around the camera-capture phase.
    /// While hidden is true: hides the cursor quad and short-circuits Update so it stays
    /// hidden until capture releases it.
    /// </summary>
    public void SetCaptureHidden(bool hidden)
    {
        captureHidden = hidden;
        if (hidden)
        {
            if (cursorQuad != null) { cursorQuad.SetActive(false); isVisible = false; }
        }
    }

    // -----------------------------------------------------------------------
    // Per-frame update
    // -----------------------------------------------------------------------

    void Update()
    {
        // Checked before anything else so nothing can re-show the quad mid-capture.
        if (captureHidden) return;

        if (cursorQuad == null) return;

        EnsureDecalRefs();
        // With a DecalManager the decal tools draw their own preview, so this cursor only shows
        // the eraser radius.
        if (decalManager != null)
        {
            // With a DecalManager present, the cursor is only shown for the native eraser.
            if (!NativeEraserActive()) { SetVisible(false); return; }
        }
        else
        {
            // Hide while a tool that doesn't use the brush cursor is active.
            if (fillController != null && fillController.fillActive) { SetVisible(false); return; }
            if (bucketTool != null && bucketTool.bucketActive) { SetVisible(false); return; }
            if (ghostTool != null && ghostTool.ghostActive) { SetVisible(false); return; }
            if (stampTool != null && stampTool.stampActive) { SetVisible(false); return; }
            if (dirtTool != null && dirtTool.dirtActive) { SetVisible(false); return; }
        }

        var mouse = UnityEngine.InputSystem.Mouse.current;
        if (mouse == null) { SetVisible(false); return; }

        // Hide while any mouse button is held (painting, mouse-look or orbit drag).
        if (mouse.leftButton.isPressed || mouse.rightButton.isPressed || mouse.middleButton.isPressed)
        {
            SetVisible(false);
            return;
        }

        // Hide while hovering over UGUI.
        if (UnityEngine.EventSystems.EventSystem.current != null &&
            UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
        {
            SetVisible(false);
            return;
        }

        Camera cam = Camera.main;
        if (cam == null) { SetVisible(false); return; }

        Vector2 screenPos = mouse.position.ReadValue();
        Ray ray = cam.ScreenPointToRay(screenPos);

        if (Physics.Raycast(ray, out RaycastHit hit,
            Mathf.Infinity, OrientationGizmo.PaintRaycastMask()))
        {
            // Position the quad slightly off the surface along the normal
            cursorQuad.transform.position = hit.point + hit.normal * normalOffset;

            // Align the cursor's local +Y with the surface up. Priority:
            //   1. rotationSolver (when it has valid data)
            //   2. angleCorrector
            //   3. fallback       — camera.up
            Vector3 surfaceUp = cam.transform.up;
            if (rotationSolver != null && rotationSolver.hasValidData)
            {
                surfaceUp = rotationSolver.surfaceUp;
            }
            else if (angleCorrector != null)
            {
                surfaceUp = angleCorrector.lastSurfaceUp;
            }
            // The quad faces into the surface with its +Y along surfaceUp; the camera up fallback
            // is used only when neither source is assigned.
            cursorQuad.transform.rotation = Quaternion.LookRotation(-hit.normal, surfaceUp);

            // Native eraser — match its size to the decal world radius.
            SyncEraserSizeToWorldRadius();

            // Scale by brush size so the cursor reflects mesh densities correctly.
            float cursorScaleValue = ComputeCursorScale();
            cursorQuad.transform.localScale = Vector3.one * cursorScaleValue;
            SyncBrushTexture();
            SetVisible(true);
        }
        else
        {
            SetVisible(false);
        }
    }

    /// <summary>
    /// World-space cursor width, clamped to 0.001–10.
    /// </summary>
    float ComputeCursorScale()
    {
        if (paintEngine == null || paintEngine.activePaintManagers.Count == 0)
            return cursorScale;

        if (decalSettings != null && WorldRadiusToolActive())
        {
            return Mathf.Clamp(decalSettings.radius * 2f, 0.001f, 10f);
        }

        float wuPerUV = 1f;
        float projPaintTexSize = 1024f;
        bool projHave = false;

        if (rotationSolver != null && rotationSolver.hasValidData)
        {
            wuPerUV = rotationSolver.worldUnitsPerUV;
            projPaintTexSize = Mathf.Max(rotationSolver.paintTexWidth, rotationSolver.paintTexHeight);
            projHave = true;
        }
        else if (angleCorrector != null)
        {
            wuPerUV = angleCorrector.lastWorldUnitsPerUV;
            projPaintTexSize = Mathf.Max(angleCorrector.lastPaintTexWidth, angleCorrector.lastPaintTexHeight);
            projHave = true;
        }

        if (!projHave) return cursorScale;

        var pm = paintEngine.activePaintManagers[0];
        if (pm == null || !pm.Initialized || pm.Brush == null) return cursorScale;

        float brushSize = pm.Brush.Size;
        var brushRT = pm.Brush.RenderTexture;
        if (brushRT == null) return cursorScale;

        // Brush pixels over paint texture pixels gives the UV span. Example: a 256-pixel brush at
        // size 1 on a 1024 texture covers 0.25 UV, and at 0.4 world units per UV that is 0.1 world
        // units.
        float gridMax = Mathf.Max(brushRT.width, brushRT.height);
        float raw = (gridMax * brushSize / projPaintTexSize) * wuPerUV;

        float hard = pm.Brush.Hardness;
        // Softer brushes shrink the visible cursor by sqrt(hardness), e.g. hardness 0.25 halves
        // it.
        if (hard < 1f && hard > 0f)
            raw *= Mathf.Sqrt(hard);

        return Mathf.Clamp(raw, 0.001f, 10f);
    }

    /// <summary>
    /// Sync the eraser's Brush.Size to the same world-radius formula the DecalManager uses for
    /// decal drops. Density compensation via paintTexSize/worldUnitsPerUV turns the world radius
    /// into Brush.Size so the erased hole matches at any mesh density. The size is also divided
    /// by sqrt(Hardness) for hardness between 0 and 1.
    /// </summary>
    void SyncEraserSizeToWorldRadius()
    {
        if (decalSettings == null || paintEngine == null) return;
        if (paintEngine.activePaintManagers.Count == 0) return;
        var pm = paintEngine.activePaintManagers[0];
        if (pm == null || !pm.Initialized || pm.Brush == null) return;
        if (pm.Tool != XDPaint.Core.PaintTool.Erase) return;

        if (!TryGetUVDensity(out float wuPerUV, out float paintTexSize)) return;
        if (wuPerUV <= 0.0001f) return;

        var brushRT = pm.Brush.RenderTexture;
        if (brushRT == null) return;
        float gridMax = Mathf.Max(brushRT.width, brushRT.height);                // 1024 typical
        if (gridMax < 1f) return;
        float hard = pm.Brush.Hardness;
        float hardSquish = (hard > 0f && hard < 1f) ? Mathf.Sqrt(hard) : 1f;

        // Inverse of ComputeCursorScale's formula, so a cursor sized by the decal radius matches
        // the erased area. Example: radius 0.05, texture 1024, grid 1024, 0.5 world units per UV,
        // hardness 1 gives size 0.2.
        float targetSize = 2f * decalSettings.radius * paintTexSize
                           / (gridMax * wuPerUV * hardSquish);
        // Clamped to 1e-4–64 so tiny UV densities can't push the size out of range.
        targetSize = Mathf.Clamp(targetSize, 1e-4f, 64f);

        // All managers get the size, not only the first one used for measuring.
        foreach (var m in paintEngine.activePaintManagers)
        {
            if (m != null && m.Initialized && m.Brush != null)
                m.Brush.Size = targetSize;
        }
    }

    /// <summary>World-units per UV-unit + active paint texture size (rotationSolver
    /// preferred when it has valid data, else angleCorrector). Same source order as
    /// ComputeCursorScale.</summary>
    bool TryGetUVDensity(out float wuPerUV, out float paintTexSize)
    {
        // Defaults are only meaningful when true is returned; angleCorrector values may be from an
        // earlier frame.
        wuPerUV = 1f;
        paintTexSize = 1024f;
        if (rotationSolver != null && rotationSolver.hasValidData)
        {
            wuPerUV = rotationSolver.worldUnitsPerUV;
            paintTexSize = Mathf.Max(rotationSolver.paintTexWidth, rotationSolver.paintTexHeight);
            return true;
        }
        else if (angleCorrector != null)
        {
            wuPerUV = angleCorrector.lastWorldUnitsPerUV;
            paintTexSize = Mathf.Max(angleCorrector.lastPaintTexWidth,
                                     angleCorrector.lastPaintTexHeight);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Pulls the current brush texture and applies it to the cursor material. Also tints by
    /// brushColor. Cached against last texture reference.
    /// </summary>
    void SyncBrushTexture()
    {
        if (paintEngine == null || cursorMaterial == null) return;
        // The texture is reassigned only when the reference changes, to avoid touching the
        // material every frame.
        var brushTex = paintEngine.GetActiveBrushTexture();
        if (brushTex != lastBrushTexture)
        {
            cursorMaterial.mainTexture = brushTex;
            lastBrushTexture = brushTex;
        }
        // For erase mode use white (the eraser has no meaningful color; the user just needs
        // to see the radius).
        Color c = (NativeEraserActive()) ? Color.white : paintEngine.brushColor;
        // Alpha forced to 1 so a transparent brush colour never hides the cursor.
        c.a = 1f;
        if (cursorMaterial.color != c) cursorMaterial.color = c;
    }

    void SetVisible(bool visible)
    {
        // The cached flag avoids calling SetActive every frame; it must be kept in step with the
        // quad's actual active state.
        if (isVisible == visible) return;
        isVisible = visible;
        cursorQuad.SetActive(visible);
    }

    // -----------------------------------------------------------------------
    // Cursor mesh + material setup
    // -----------------------------------------------------------------------

    void CreateCursorQuad()
    {
        if (cursorQuad != null) return;

        cursorQuad = GameObject.CreatePrimitive(PrimitiveType.Quad);
        cursorQuad.name = "BrushCursor_Quad";
        cursorQuad.transform.SetParent(this.transform, false);
        cursorQuad.transform.localScale = Vector3.one * cursorScale;

        // No collider needed; quad is cosmetic
        var col = cursorQuad.GetComponent<Collider>();
        // Removed so the quad cannot be hit by the paint raycast and catch the cursor on itself.
        if (col != null) Destroy(col);

        cursorRenderer = cursorQuad.GetComponent<MeshRenderer>();

        // Tried in order; if none exists the cursor stays disabled and Update returns early
        // because cursorQuad is null.
        Shader shader = Shader.Find("Hidden/SMP/CursorOverlay");
        if (shader == null) shader = Shader.Find("Unlit/Transparent");
        if (shader == null) shader = Shader.Find("Sprites/Default");
        if (shader == null)
        {
            Debug.LogWarning("BrushCursor: no cursor shader available; cursor quad disabled.");
            Destroy(cursorQuad); cursorQuad = null; cursorRenderer = null;
            return;
        }

        cursorMaterial = new Material(shader);
        cursorMaterial.color = Color.white;
        cursorRenderer.material = cursorMaterial;

        // Starts hidden; Update shows it only on a valid hit.
        cursorQuad.SetActive(false);
        isVisible = false;
    }

    void DestroyCursorQuad()
    {
        if (cursorQuad != null)
        {
            if (cursorMaterial != null) Destroy(cursorMaterial);
            Destroy(cursorQuad);
            cursorQuad = null;
            cursorRenderer = null;
            cursorMaterial = null;
            lastBrushTexture = null;
        }
    }
}
