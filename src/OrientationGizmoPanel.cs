/*
 * Shows the orientation gizmo's render texture in a UI element and turns pointer input on it into
 * orbit camera moves. A press captures the pointer and starts a drag, and each move rotates the
 * camera by the pixel delta. A release within the click threshold of the press point counts as a
 * click: it is mapped to UV, passed to the gizmo to pick a face, and that face's normal becomes a
 * yaw/pitch snap. Initialize must run first, since it finds the display and registers every
 * callback.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class OrientationGizmoPanel : MonoBehaviour
{
    public OrientationGizmo gizmo;
    public OrbitCamera orbitCamera;
    public float snapDuration = 0.25f;
    public float clickThresholdPixels = 10f;

    public VisualElement display;
    /// <summary>
    /// -1 means no pointer is tracked; move and up events from any other pointer id are ignored.
    /// </summary>
    public int activePointerId = -1;
    public bool dragging = false;
    public Vector2 pressLocalPos = Vector2.zero;
    /// <summary>
    /// Kept from the press so that a double-click, judged on release, frames the view.
    /// </summary>
    public int pressClickCount = 0;

    public void Initialize(UIDocument uiDoc)
    {
        if (uiDoc == null)
        {
            Debug.LogWarning("[OrientationGizmoPanel] uiDoc is null.");
            return;
        }

        if (gizmo == null)
        {
            Debug.LogWarning("[OrientationGizmoPanel] gizmo is not assigned.");
            return;
        }

        display = uiDoc.rootVisualElement.Q<VisualElement>("gizmo-display");
        if (display == null)
        {
            Debug.LogWarning("[OrientationGizmoPanel] 'gizmo-display' element not found in UXML.");
            return;
        }

        RenderTexture tex = gizmo.GetTexture();
        if (tex != null)
        {
            display.style.backgroundImage = new StyleBackground(Background.FromRenderTexture(tex));
        }

        display.pickingMode = PickingMode.Position;
        display.RegisterCallback<PointerDownEvent>(OnPointerDown);
        display.RegisterCallback<PointerMoveEvent>(OnPointerMove);
        display.RegisterCallback<PointerUpEvent>(OnPointerUp);
        // A drag whose capture is lost never sees its pointer-up, so it ends here.
        display.RegisterCallback<PointerCaptureOutEvent>(_ => { dragging = false; activePointerId = -1; });
    }

    private void OnPointerDown(PointerDownEvent evt)
    {
        dragging = true;
        activePointerId = evt.pointerId;
        pressLocalPos = evt.localPosition;
        pressClickCount = evt.clickCount;
        PointerCaptureHelper.CapturePointer(display, evt.pointerId);
        evt.StopPropagation();
    }

    private void OnPointerMove(PointerMoveEvent evt)
    {
        if (!dragging || evt.pointerId != activePointerId)
            return;

        if (orbitCamera != null)
        {
            Vector2 delta = evt.deltaPosition;
            // UI Toolkit panel y grows downward, so the vertical delta is negated before it
            // reaches the camera.
            orbitCamera.RotateByPixels(delta.x, -delta.y);
        }

        evt.StopPropagation();
    }

    private void OnPointerUp(PointerUpEvent evt)
    {
        if (!dragging || evt.pointerId != activePointerId)
            return;

        dragging = false;
        activePointerId = -1;

        if (PointerCaptureHelper.HasPointerCapture(display, evt.pointerId))
        {
            PointerCaptureHelper.ReleasePointer(display, evt.pointerId);
        }

        // Press at (10,10) and release at (16,18) are exactly 10 apart, so with the default
        // threshold this still counts as a click.
        if (Vector2.Distance(pressLocalPos, evt.localPosition) <= clickThresholdPixels)
        {
            TryClickFace(evt.localPosition, pressClickCount >= 2);
        }

        evt.StopPropagation();
    }

    private void TryClickFace(Vector2 localPos, bool frameView)
    {
        Rect rect = display.contentRect;
        if (rect.width <= 0f || rect.height <= 0f)
            return;

        float u = localPos.x / rect.width;
        // v is flipped so the bottom edge is v=0; y=0 on a 100-high rect gives v=1.
        float v = 1f - (localPos.y / rect.height);

        if (u < 0f || u > 1f || v < 0f || v > 1f)
            return;

        Vector2 uv = new Vector2(u, v);

        if (gizmo.TryPickFace(uv, out Vector3 worldNormal))
        {
            ApplyFaceOrientation(worldNormal, frameView);
        }
    }

    public void ApplyFaceOrientation(Vector3 worldNormal)
    {
        ApplyFaceOrientation(worldNormal, false);
    }

    public void ApplyFaceOrientation(Vector3 worldNormal, bool frameView)
    {
        if (orbitCamera == null)
            return;

        bool interior = orbitCamera.interiorMode;
        // Outside the model the camera looks along the negated normal, toward the face; in
        // interior mode it looks along the normal itself.
        Vector3 dir = (interior ? worldNormal : -worldNormal).normalized;

        float yaw = Mathf.Atan2(dir.x, dir.z) * Mathf.Rad2Deg;
        // dir.y is clamped so float drift past ±1 can't make Asin return NaN.
        float pitch = -Mathf.Asin(Mathf.Clamp(dir.y, -1f, 1f)) * Mathf.Rad2Deg;
        // Top face, exterior: dir is (0,-1,0), so pitch is 90 and is clamped to 89, while yaw is
        // Atan2(0,0) = 0.
        pitch = Mathf.Clamp(pitch, -89f, 89f);

        // Framing is used only outside interior mode; every other case is a plain animated turn.
        if (frameView && !interior)
        {
            orbitCamera.FrameAxisView(yaw, pitch, snapDuration);
        }
        else
        {
            orbitCamera.AnimateToYawPitch(yaw, pitch, snapDuration);
        }
    }
}
