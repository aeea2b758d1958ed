// Part of the Camera stand-in: the render pass at the end of each frame. Nothing is drawn; the scripts on a
// rendering camera's object get the messages the engine sends (OnPreCull, OnPreRender, OnPostRender, then
// OnRenderImage with a screen-sized source and the camera's target, null for the screen).
using System.Collections.Generic;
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

        static readonly Dictionary<System.Type, MethodInfo> s_RenderImage = new Dictionary<System.Type, MethodInfo>();

        void RenderInternal()
        {
            MonoBehaviour[] behaviours = gameObject.GetComponents<MonoBehaviour>();
            foreach (string message in new[] { "OnPreCull", "OnPreRender", "OnPostRender" })
                foreach (MonoBehaviour b in behaviours)
                    if (b.isActiveAndEnabled) Messages.Call(b, message, null);
            foreach (MonoBehaviour b in behaviours)
            {
                MethodInfo m = FindRenderImage(b.GetType());
                if (m == null || !b.isActiveAndEnabled) continue;
                try { m.Invoke(b, new object[] { new RenderTexture(Screen.width, Screen.height, 24), targetTexture }); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            }
        }

        /// <summary>OnRenderImage(source, destination) up the class chain, looked up once a type.</summary>
        static MethodInfo FindRenderImage(System.Type type)
        {
            MethodInfo found;
            if (s_RenderImage.TryGetValue(type, out found)) return found;
            for (System.Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
            {
                found = t.GetMethod("OnRenderImage", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                    null, new[] { typeof(RenderTexture), typeof(RenderTexture) }, null);
            }
            s_RenderImage[type] = found;
            return found;
        }
    }
}
