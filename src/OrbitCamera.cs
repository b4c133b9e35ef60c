using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UIElements;

public class OrbitCamera : MonoBehaviour
{
    public PaintEngine paintEngine;
    public SubmeshVisibilityController submeshVisibility;
    public ViewportKeyboardNavigation keyboardNav;
    public Vector3 target;
    public float distance = 5f;
    public float yaw;
    public float pitch = 20f;
    public float degreesPerPixel = 0.3f;
    public bool isRotating;
    public bool isRecentering;
    public bool paintSuppressedByNav;
    public bool interiorMode;

    public float panPerPixel = 0.002f;
    public float zoomPerPixel = 0.005f;
    bool rightDragging;
    Vector2 lastPointer;

    float fromYaw, fromPitch, toYaw, toPitch, animTime, animDuration;

    void Start() { Apply(); }

    void Update()
    {
        Navigate();
        StepRecenter();
    }

    void StepRecenter()
    {
        if (!isRecentering) return;
        animTime += Time.deltaTime;
        float t = animDuration > 0f ? Mathf.Clamp01(animTime / animDuration) : 1f;
        t = t * t * (3f - 2f * t);
        yaw = Mathf.LerpAngle(fromYaw, toYaw, t);
        pitch = Mathf.Lerp(fromPitch, toPitch, t);
        Apply();
        if (t >= 1f) isRecentering = false;
    }

    // Left drag from empty space or with Alt/Cmd orbits; right drag pans, or zooms with Alt/Cmd.
    // A press over the UI starts nothing.
    void Navigate()
    {
        var mouse = Mouse.current;
        if (mouse == null) return;
        var kb = Keyboard.current;
        bool mod = kb != null && (kb[Key.LeftAlt].isPressed || kb[Key.RightAlt].isPressed
            || kb[Key.LeftCommand].isPressed || kb[Key.RightCommand].isPressed);
        Vector2 pos = mouse.position.ReadValue();
        Vector2 d = pos - lastPointer;
        lastPointer = pos;
        if (mouse.leftButton.wasPressedThisFrame && !OverUI(pos) && (mod || IsInMagicArea(pos))) isRotating = true;
        if (mouse.rightButton.wasPressedThisFrame && !OverUI(pos)) rightDragging = true;
        if (!mouse.leftButton.isPressed) isRotating = false;
        if (!mouse.rightButton.isPressed) rightDragging = false;
        paintSuppressedByNav = rightDragging || (mod && mouse.leftButton.isPressed);

        if (d == Vector2.zero) return;
        if (isRotating) RotateByPixels(d.x, d.y);
        else if (rightDragging && mod) { distance = Mathf.Max(0.01f, distance * (1f - d.y * zoomPerPixel)); Apply(); }
        else if (rightDragging) { target -= (transform.right * d.x + transform.up * d.y) * distance * panPerPixel; Apply(); }
    }

    bool HitsModel(Vector2 pos)
    {
        Camera cam = GetComponent<Camera>();
        RaycastHit hit;
        return cam != null && (paintEngine != null ? paintEngine.PaintRaycast(cam.ScreenPointToRay(pos), Mathf.Infinity, Physics.DefaultRaycastLayers, out hit)
            : Physics.Raycast(cam.ScreenPointToRay(pos)));
    }

    public static bool OverUI(Vector2 pos)
    {
        var doc = FindObjectOfType<UIDocument>();
        IPanel panel = doc != null && doc.rootVisualElement != null ? doc.rootVisualElement.panel : null;
        return panel != null && panel.Pick(RuntimePanelUtils.ScreenToPanel(panel, new Vector2(pos.x, Screen.height - pos.y))) != null;
    }

    // Empty space around the model: a press there navigates instead of painting.
    public bool IsInMagicArea(Vector2 screenPos) { return !HitsModel(screenPos); }

    public void RotateByPixels(float dx, float dy)
    {
        isRecentering = false;
        yaw += dx * degreesPerPixel;
        pitch = Mathf.Clamp(pitch - dy * degreesPerPixel, -89f, 89f);
        Apply();
    }

    // Looks along the axis and pulls back until the model's bounds fill the view.
    public void FrameAxisView(float yawDeg, float pitchDeg, float duration)
    {
        var importer = FindObjectOfType<ModelImporter>();
        if (importer != null && importer.currentModel != null)
        {
            var rends = importer.currentModel.GetComponentsInChildren<Renderer>();
            if (rends.Length > 0)
            {
                Bounds b = rends[0].bounds;
                foreach (var rend in rends) b.Encapsulate(rend.bounds);
                target = b.center;
                distance = Mathf.Max(0.01f, b.extents.magnitude * 2.2f);
            }
        }
        AnimateToYawPitch(yawDeg, pitchDeg, duration);
    }

    public void AnimateToYawPitch(float yawDeg, float pitchDeg, float duration)
    {
        fromYaw = yaw; fromPitch = pitch;
        toYaw = yawDeg; toPitch = Mathf.Clamp(pitchDeg, -89f, 89f);
        animTime = 0f;
        animDuration = duration;
        isRecentering = true;
        if (duration <= 0f) StepRecenter();
    }

    void Apply()
    {
        Quaternion rot = Quaternion.Euler(pitch, yaw, 0f);
        transform.rotation = rot;
        transform.position = interiorMode ? target : target - rot * Vector3.forward * distance;
    }
}
