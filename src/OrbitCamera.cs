using UnityEngine;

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

    float fromYaw, fromPitch, toYaw, toPitch, animTime, animDuration;

    void Start() { Apply(); }

    void Update()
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

    // No screen region is reserved for navigation.
    public bool IsInMagicArea(Vector2 screenPos) { return false; }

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
        if (duration <= 0f) Update();
    }

    void Apply()
    {
        Quaternion rot = Quaternion.Euler(pitch, yaw, 0f);
        transform.rotation = rot;
        transform.position = interiorMode ? target : target - rot * Vector3.forward * distance;
    }
}
