// Part of the Camera stand-in: the render pass at the end of each frame. Nothing is drawn; the scripts on a
// rendering camera's object get the messages the engine sends (OnPreCull, OnPreRender, OnPostRender, then
// OnRenderImage with a screen-sized source and the camera's target, null for the screen). A renderer is seen
// when it is enabled on an active object whose position lies in the view of a camera that rendered this frame
// and whose layer the camera draws; its object gets OnBecameVisible and OnBecameInvisible when that changes.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public partial class Camera
    {
        static readonly List<Camera> s_Rendered = new List<Camera>();
        static readonly HashSet<Renderer> s_Seen = new HashSet<Renderer>();

        internal static void ResetInternal() { s_Rendered.Clear(); s_Seen.Clear(); }

        /// <summary>After LateUpdate: every enabled camera on an active object, lowest depth first.</summary>
        internal static void RenderFrame()
        {
            s_Rendered.Clear();
            foreach (Camera c in allCameras.OrderBy(c => c.depth).ToList())
                if (c.isActiveAndEnabled) c.RenderInternal();

            var seen = new HashSet<Renderer>(FindObjectsOfType<Renderer>().Where(r => r.enabled && s_Rendered.Any(c => c && c.Sees(r))));
            foreach (Renderer r in s_Seen.Where(r => r && !seen.Contains(r)).ToList()) r.gameObject.SendMessageInternal("OnBecameInvisible", null);
            foreach (Renderer r in seen.Where(r => !s_Seen.Contains(r)).ToList()) r.gameObject.SendMessageInternal("OnBecameVisible", null);
            s_Seen.Clear();
            s_Seen.UnionWith(seen);
        }

        bool Sees(Renderer r)
        {
            if ((cullingMask & (1 << r.gameObject.layer)) == 0) return false;
            Vector3 v = WorldToViewportPoint(r.transform.position);
            return v.x >= 0f && v.x <= 1f && v.y >= 0f && v.y <= 1f && v.z >= nearClipPlane && v.z <= farClipPlane;
        }

        void RenderInternal()
        {
            s_Rendered.Add(this);
            foreach (string message in new[] { "OnPreCull", "OnPreRender", "OnPostRender" })
                foreach (MonoBehaviour b in gameObject.GetComponents<MonoBehaviour>())
                    if (b.isActiveAndEnabled) Messages.Call(b, message, null);
            foreach (MonoBehaviour b in gameObject.GetComponents<MonoBehaviour>())
            {
                MethodInfo m = FindRenderImage(b.GetType());
                if (m == null || !b.isActiveAndEnabled) continue;
                try { m.Invoke(b, new object[] { new RenderTexture(Screen.width, Screen.height, 24), targetTexture }); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            }
        }

        static MethodInfo FindRenderImage(System.Type type)
        {
            for (System.Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod("OnRenderImage", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                    null, new[] { typeof(RenderTexture), typeof(RenderTexture) }, null);
                if (m != null) return m;
            }
            return null;
        }
    }
}
