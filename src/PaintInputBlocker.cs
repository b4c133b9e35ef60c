using UnityEngine;
using UnityEngine.UIElements;
using XDPaint.Controllers;
using XDPaint.Utils;

/// <summary>
/// Switches XDPaint's InputController on and off every frame. It is forced off while
/// the camera rotates, recenters or navigation suppresses paint, and while any tool
/// that owns the pointer is active. With no button held it follows whether the pointer
/// is over the UI; a press that starts over the UI, over a blocked submesh or inside the
/// camera's magic area keeps it off for the rest of that stroke.
/// </summary>
public class PaintInputBlocker : MonoBehaviour
{
    public AppManager appManager;
    public OrbitCamera orbitCamera;
    public SubmeshVisibilityController submeshVisibility;
    public bool blockingSuppressed = false;

    /// <summary>
    /// True while blocking is suppressed or a tool that owns the pointer is active,
    /// including the hover info tool.
    /// </summary>
    public bool ToolsDormant => ToolsDormantExceptHoverInfo || hoverInfoActive;
    /// <summary>
    /// Same as <see cref="ToolsDormant"/> but without the hover info tool.
    /// </summary>
    public bool ToolsDormantExceptHoverInfo => blockingSuppressed
        || faceToolActive || focusMeshToolActive || focusToolGroupActive || meshGroupExportActive || colorAdjustActive;
    public bool lineToolActive = false;
    public bool decalBrushActive = false;
    public bool fillToolActive = false;
    public bool regionFillToolActive = false;
    public bool seedFillToolActive = false;
    public bool connectedSelectToolActive = false;
    public bool stampToolActive = false;
    public bool mirrorBrushActive = false;
    public bool blurBrushActive = false;
    public bool smudgeToolActive = false;
    public bool sharpenBrushActive = false;
    public bool dirtToolActive = false;
    public bool sprayToolActive = false;
    public bool meshGroupExportActive = false;
    public bool colorAdjustActive = false;
    public bool lassoToolActive = false;
    public bool ghostToolActive = false;
    public bool faceToolActive = false;
    public bool focusMeshToolActive = false;
    public bool focusToolGroupActive = false;
    public bool hoverInfoActive = false;
    private UIDocument uiDocument;

    public void Initialize(UIDocument doc, AppManager app)
    {
        uiDocument = doc;
        appManager = app;
    }

    private bool strokeInProgress = false;

    void Update()
    {
        // When blocking is suppressed, the input controller is left exactly as it is.
        if (blockingSuppressed) return;

        var inputCtrl = Singleton<InputController>.Instance;
        if (inputCtrl == null) return;

        // No painting while the camera is rotating, recentering or navigating.
        if (orbitCamera != null)
        {
            if (orbitCamera.isRotating || orbitCamera.isRecentering || orbitCamera.paintSuppressedByNav)
            {
                // Clear any stroke latch so the stroke is re-evaluated once the camera stops.
                strokeInProgress = false;
                // Only written when its value changes, so the component is not toggled every
                // frame.
                if (inputCtrl.enabled) inputCtrl.enabled = false;
                return;
            }
        }

        if (appManager == null || appManager.currentState != AppManager.AppState.Painting)
        {
            // Outside painting state the controller's enabled flag is not touched.
            strokeInProgress = false;
            return;
        }

        // When a dedicated tool is on, force the input engine off every frame so the
        // engine can never start a stroke; the tool handles the pointer itself.
        if (lineToolActive || decalBrushActive || fillToolActive || regionFillToolActive
            || seedFillToolActive || connectedSelectToolActive || stampToolActive
            || mirrorBrushActive || blurBrushActive || smudgeToolActive || sharpenBrushActive
            || dirtToolActive || sprayToolActive || meshGroupExportActive || colorAdjustActive
            || lassoToolActive || ghostToolActive || faceToolActive
            || focusMeshToolActive || focusToolGroupActive || hoverInfoActive)
        {
            strokeInProgress = false;
            if (inputCtrl.enabled) inputCtrl.enabled = false;
            return;
        }

        if (!PointerInput.HasDevice()) return;
        Vector2 pointerPosition = PointerInput.Position();

        // With no button held the latch is cleared, so the next press is judged again.
        if (!PointerInput.IsPressed())
        {
            strokeInProgress = false;

            bool overUI = IsPointerOverUI(pointerPosition);
            // Toggle only when the state actually changes, not every frame.
            if (inputCtrl.enabled == overUI)
                inputCtrl.enabled = !overUI;
        }
        else if (!strokeInProgress)
        {
            bool overUI = IsPointerOverUI(pointerPosition);
            // The submesh check is skipped over UI, where the result would not matter.
            bool hitsRearSubmesh = !overUI && submeshVisibility != null
                && submeshVisibility.IsScreenPointBlocked(PaintCamera(), pointerPosition);
            bool inMagicArea = orbitCamera != null && orbitCamera.IsInMagicArea(pointerPosition);
            inputCtrl.enabled = !overUI && !hitsRearSubmesh && !inMagicArea;
            strokeInProgress = true;
        }
    }

    /// <summary>Camera used for the submesh check: the orbit camera's own Camera,
    /// falling back to Camera.main.</summary>
    private Camera PaintCamera()
    {
        if (orbitCamera != null)
        {
            Camera cam = orbitCamera.GetComponent<Camera>();
            if (cam != null) return cam;
        }
        return Camera.main;
    }

    private bool IsPointerOverUI(Vector2 screenPos)
    {
        if (uiDocument == null || uiDocument.rootVisualElement == null) return false;
        IPanel panel = uiDocument.rootVisualElement.panel;
        if (panel == null) return false;

        Vector2 panelPos = RuntimePanelUtils.ScreenToPanel(panel, new Vector2(screenPos.x, Screen.height - screenPos.y));
        return panel.Pick(panelPos) != null;
    }
}
