// Part of the Camera stand-in: the render pass at the end of each frame. Nothing is drawn; the scripts on a
// rendering camera's object get the messages the engine sends (OnPreCull, OnPreRender, OnPostRender, then
// OnRenderImage with a screen-sized source and the camera's target, null for the screen).
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public partial class Camera
    {
        /// <summary>After LateUpdate: every enabled camera on an active object, lowest depth first.</summary>
        internal static void RenderFrame()
        {
            foreach (Camera c in allCameras.OrderBy(c => c.depth).ToList())
                if (c.isActiveAndEnabled) c.RenderInternal();
        }

        void RenderInternal()
        {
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
