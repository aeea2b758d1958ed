// Stands in for Unity's Camera and CameraClearFlags: view settings and the view maths (orthographic or perspective); renders nothing.
using System;
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public partial class Camera : Behaviour
    {
        [NonSerialized] Matrix4x4? m_Projection;

        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.192156866f, 0.3019608f, 0.4745098f, 0f);
        public RenderTexture targetTexture { get; set; }

        /// <summary>The part of the screen (or target texture) drawn to, in 0..1 units.</summary>
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        public Rect pixelRect
        {
            get
            {
                float w = targetTexture != null ? targetTexture.width : Screen.width;
                float h = targetTexture != null ? targetTexture.height : Screen.height;
                Rect r = rect;
                return new Rect(r.x * w, r.y * h, r.width * w, r.height * h);
            }
        }

        public int pixelWidth { get { return (int)pixelRect.width; } }
        public int pixelHeight { get { return (int)pixelRect.height; } }
        public float aspect { get { return pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight; } }

        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main { get { return allCameras.FirstOrDefault(c => c.CompareTag("MainCamera")); } }

        /// <summary>The camera rendering right now: none, since nothing renders.</summary>
        public static Camera current { get { return null; } }

        public static Camera[] allCameras { get { return FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray(); } }
        public static int allCamerasCount { get { return allCameras.Length; } }

        public void Render() { RenderInternal(); }

        public Matrix4x4 projectionMatrix
        {
            get { return m_Projection ?? AutoProjection(); }
            set { m_Projection = value; }
        }

        public void ResetProjectionMatrix() { m_Projection = null; }

        // The world-to-camera matrix is never overridden here, so it is always the automatic one.
        public void ResetWorldToCameraMatrix() { }

        Matrix4x4 AutoProjection()
        {
            Matrix4x4 m = new Matrix4x4();
            float n = nearClipPlane, f = farClipPlane;
            if (orthographic)
            {
                m.m00 = 1f / (orthographicSize * aspect);
                m.m11 = 1f / orthographicSize;
                m.m22 = -2f / (f - n);
                m.m23 = -(f + n) / (f - n);
                m.m33 = 1f;
            }
            else
            {
                float c = 1f / (float)Math.Tan(fieldOfView * Math.PI / 360.0);
                m.m00 = c / aspect;
                m.m11 = c;
                m.m22 = -(f + n) / (f - n);
                m.m23 = -2f * f * n / (f - n);
                m.m32 = -1f;
            }
            return m;
        }

        // Half the view's height at a distance in front of the camera.
        float HalfHeight(float distance)
        {
            return orthographic ? orthographicSize : distance * (float)Math.Tan(fieldOfView * Math.PI / 360.0);
        }

        /// <summary>Viewport: (0,0) bottom left to (1,1) top right; z is the distance in front of the camera.</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 d = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float hh = HalfHeight(d.z), hw = hh * aspect;
            return new Vector3(d.x / (2f * hw) + 0.5f, d.y / (2f * hh) + 0.5f, d.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float hh = HalfHeight(position.z), hw = hh * aspect;
            Vector3 d = new Vector3((position.x - 0.5f) * 2f * hw, (position.y - 0.5f) * 2f * hh, position.z);
            return transform.position + transform.rotation * d;
        }

        /// <summary>Screen: pixels from the bottom left of the screen (1280x720 unless a target texture is set).</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            Rect r = pixelRect;
            return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return ViewportToWorldPoint(new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z));
        }
    }
}
