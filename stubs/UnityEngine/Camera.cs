// Stand-in for the Unity engine (UnityEngine): Camera projection maths, Light, RenderSettings, DynamicGI.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2 }
    public enum LightType { Spot = 0, Directional = 1, Point = 2 }

    public sealed class Camera : Behaviour
    {
        static readonly List<Camera> cameras = new List<Camera>();
        public delegate void CameraCallback(Camera cam);
        // Raised around Render(); nothing is drawn here, but stand-ins may paint into the target.
        public static CameraCallback onPreRender, onPostRender;

        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public int cullingMask = -1;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public Color backgroundColor = new Color(0.192156866f, 0.3019608f, 0.4745098f, 0f);
        public RenderTexture targetTexture;
        public bool allowMSAA = true;
        public Rect rect = new Rect(0f, 0f, 1f, 1f);
        float aspectOverride = -1f;

        internal override void OnAttach() { cameras.Add(this); }
        internal override void OnDetach() { cameras.Remove(this); }

        // First enabled camera on an active object tagged "MainCamera"; null when none.
        public static Camera main
        {
            get
            {
                foreach (var c in cameras) if (c.isActiveAndEnabled && !c.destroyPending && c.gameObject.tag == "MainCamera") return c;
                return null;
            }
        }

        public int pixelWidth => Mathf.Max(1, Mathf.RoundToInt((targetTexture != null ? targetTexture.width : Screen.width) * rect.width));
        public int pixelHeight => Mathf.Max(1, Mathf.RoundToInt((targetTexture != null ? targetTexture.height : Screen.height) * rect.height));
        public Rect pixelRect
        {
            get
            {
                float w = targetTexture != null ? targetTexture.width : Screen.width, h = targetTexture != null ? targetTexture.height : Screen.height;
                return new Rect(rect.x * w, rect.y * h, pixelWidth, pixelHeight);
            }
        }
        public float aspect { get { return aspectOverride > 0f ? aspectOverride : (float)pixelWidth / pixelHeight; } set { aspectOverride = value; } }

        public Matrix4x4 worldToCameraMatrix => Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse;
        public Matrix4x4 cameraToWorldMatrix => worldToCameraMatrix.inverse;
        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (orthographic)
                    return Matrix4x4.Ortho(-orthographicSize * aspect, orthographicSize * aspect, -orthographicSize, orthographicSize, nearClipPlane, farClipPlane);
                return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
            }
        }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 cam = worldToCameraMatrix.MultiplyPoint3x4(p);
            Vector4 clip = projectionMatrix * new Vector4(cam.x, cam.y, cam.z, 1f);
            float w = clip.w == 0f ? 1e-7f : clip.w;
            return new Vector3((clip.x / w + 1f) * 0.5f, (clip.y / w + 1f) * 0.5f, -cam.z);
        }
        public Vector3 ViewportToScreenPoint(Vector3 v) { Rect r = pixelRect; return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z); }
        public Vector3 ScreenToViewportPoint(Vector3 s) { Rect r = pixelRect; return new Vector3((s.x - r.x) / r.width, (s.y - r.y) / r.height, s.z); }
        public Vector3 WorldToScreenPoint(Vector3 p) { return ViewportToScreenPoint(WorldToViewportPoint(p)); }

        // Camera-space point on the viewport ray at clip depth ndcZ (-1 near, 1 far).
        Vector3 Unproject(Vector3 v, float ndcZ)
        {
            return projectionMatrix.inverse.MultiplyPoint(new Vector3(v.x * 2f - 1f, v.y * 2f - 1f, ndcZ));
        }
        public Ray ViewportPointToRay(Vector3 v)
        {
            Matrix4x4 c2w = cameraToWorldMatrix;
            Vector3 n = c2w.MultiplyPoint3x4(Unproject(v, -1f)), f = c2w.MultiplyPoint3x4(Unproject(v, 1f));
            return new Ray(n, f - n);
        }
        public Ray ScreenPointToRay(Vector3 pos) { return ViewportPointToRay(ScreenToViewportPoint(pos)); }

        // No scene is drawn: the target is cleared to the background colour, then the callbacks run.
        public void Render()
        {
            onPreRender?.Invoke(this);
            if (targetTexture != null && (clearFlags == CameraClearFlags.SolidColor || clearFlags == CameraClearFlags.Skybox))
                targetTexture.Clear(backgroundColor);
            onPostRender?.Invoke(this);
        }
    }

    /// <summary>
    /// Only type and intensity exist here, and nothing reads them to light anything.
    /// </summary>
    public sealed class Light : Behaviour
    {
        public LightType type = LightType.Point;
        public float intensity = 1f;
    }

    public static class RenderSettings
    {
        public static Rendering.AmbientMode ambientMode { get; set; } = Rendering.AmbientMode.Skybox;
        public static Color ambientLight { get; set; } = new Color(0.212f, 0.227f, 0.259f, 1f);
    }

    public static class DynamicGI
    {
        /// <summary>
        /// Empty here, while Unity recomputes the environment lighting when this is called.
        /// </summary>
        public static void UpdateEnvironment() { }
    }
}
