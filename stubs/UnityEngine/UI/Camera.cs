// Engine stand-in: Camera (real projection math from its Transform and the Screen size), GeometryUtility, Screen.
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum ScreenOrientation { Portrait = 1 }

    public class Camera : Behaviour
    {
        // The first enabled camera tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (var c in FindObjectsOfType<Camera>()) if (c.isActiveAndEnabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        float m_Aspect = -1f;

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public RenderTexture targetTexture { get; set; }
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        Vector2 TargetSize { get { return targetTexture != null ? new Vector2(targetTexture.width, targetTexture.height) : new Vector2(Screen.width, Screen.height); } }
        public Rect pixelRect
        {
            get { var s = TargetSize; var r = rect; return new Rect(r.x * s.x, r.y * s.y, r.width * s.x, r.height * s.y); }
            set { var s = TargetSize; rect = new Rect(value.x / s.x, value.y / s.y, value.width / s.x, value.height / s.y); }
        }
        public int pixelWidth { get { return (int)pixelRect.width; } }
        public int pixelHeight { get { return (int)pixelRect.height; } }
        public float aspect
        {
            get { if (m_Aspect > 0f) return m_Aspect; var r = pixelRect; return r.height > 0f ? r.width / r.height : 1f; }
            set { m_Aspect = value; }
        }

        /// <summary>
        /// Draws nothing, unlike Unity, where Render draws the camera's view into its target.
        /// </summary>
        public void Render() { }

        // Half size of the view at distance 1 (perspective) or in world units (orthographic).
        Vector2 HalfExtents(float z)
        {
            float h = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * z;
            return new Vector2(h * aspect, h);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float z = v.z;
            var he = HalfExtents(Mathf.Abs(z) < 1e-6f ? 1e-6f : z);
            return new Vector3((v.x / he.x + 1f) * 0.5f, (v.y / he.y + 1f) * 0.5f, z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            var he = HalfExtents(position.z);
            var v = new Vector3((position.x * 2f - 1f) * he.x, (position.y * 2f - 1f) * he.y, position.z);
            return transform.position + transform.rotation * v;
        }
        public Vector3 ViewportToScreenPoint(Vector3 position) { var r = pixelRect; return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z); }
        public Vector3 ScreenToViewportPoint(Vector3 position) { var r = pixelRect; return new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z); }
        public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }

        // The ray starts on the near plane, as in Unity.
        public Ray ViewportPointToRay(Vector3 position)
        {
            var origin = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            var dir = orthographic ? transform.forward : origin - transform.position;
            return new Ray(origin, dir);
        }
        public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }
    }

    public static class GeometryUtility
    {
        // Left, right, bottom, top, near, far; normals point into the frustum.
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            var t = camera.transform;
            Vector3 p = t.position, f = t.forward, r = t.right, u = t.up;
            float n = camera.nearClipPlane, fa = camera.farClipPlane;
            var planes = new Plane[6];
            if (camera.orthographic)
            {
                float h = camera.orthographicSize, w = h * camera.aspect;
                planes[0] = new Plane(r, p - r * w);
                planes[1] = new Plane(-r, p + r * w);
                planes[2] = new Plane(u, p - u * h);
                planes[3] = new Plane(-u, p + u * h);
            }
            else
            {
                float h = Mathf.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad), w = h * camera.aspect;
                planes[0] = new Plane(Vector3.Cross(u, f - r * w), p);
                planes[1] = new Plane(Vector3.Cross(f + r * w, u), p);
                planes[2] = new Plane(Vector3.Cross(f - u * h, r), p);
                planes[3] = new Plane(Vector3.Cross(r, f + u * h), p);
            }
            planes[4] = new Plane(f, p + f * n);
            planes[5] = new Plane(-f, p + f * fa);
            return planes;
        }

        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            Vector3 c = bounds.center, e = bounds.extents;
            foreach (var pl in planes)
            {
                var nrm = pl.normal;
                float radius = e.x * Mathf.Abs(nrm.x) + e.y * Mathf.Abs(nrm.y) + e.z * Mathf.Abs(nrm.z);
                if (Vector3.Dot(nrm, c) + pl.distance + radius < 0f) return false;
            }
            return true;
        }
    }

    // A portrait phone screen, 1080 x 1920; Engine.Reset puts it back.
    public static class Screen
    {
        public static int width { get; set; }
        public static int height { get; set; }
        public static float dpi { get; set; }
        public static ScreenOrientation orientation { get; set; }
        static Screen() { ResetToDefaults(); Engine.OnReset += ResetToDefaults; }
        static void ResetToDefaults() { width = 1080; height = 1920; dpi = 420f; orientation = ScreenOrientation.Portrait; }
        /// <summary>
        /// The size changes at once and fullscreen is ignored, while Unity applies a new resolution
        /// at the end of the frame.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; }
    }
}

namespace UnityEngine.EventSystems
{
    public partial class EventSystem
    {
        public int pixelDragThreshold { get; set; } = 10;
    }
}

namespace UnityEngine
{
    public static class QualitySettings
    {
        /// <summary>
        /// Does nothing, so the quality level never changes, unlike Unity.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { }
    }
}
