// Stands in for Unity's UI mesh effects: BaseMeshEffect and Shadow, which adds a shifted, tinted copy of the vertices.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract partial class BaseMeshEffect : UIBehaviour
    {
        public abstract void ModifyMesh(VertexHelper vh);
    }

    public partial class Shadow : BaseMeshEffect
    {
        public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f);
        public Vector2 effectDistance { get; set; } = new Vector2(1f, -1f);
        public bool useGraphicAlpha { get; set; } = true;

        /// <summary>For each vertex in [start, end): the original is appended, and the one in place is
        /// moved by (x, y) and takes the colour (times its own alpha when useGraphicAlpha).</summary>
        protected void ApplyShadowZeroAlloc(List<UIVertex> verts, Color32 color, int start, int end, float x, float y)
        {
            int needed = verts.Count + end - start;
            if (verts.Capacity < needed) verts.Capacity = needed;
            for (int i = start; i < end; ++i)
            {
                UIVertex vt = verts[i];
                verts.Add(vt);
                Vector3 v = vt.position;
                v.x += x;
                v.y += y;
                vt.position = v;
                Color32 c = color;
                if (useGraphicAlpha) c.a = (byte)(c.a * verts[i].color.a / 255);
                vt.color = c;
                verts[i] = vt;
            }
        }

        public override void ModifyMesh(VertexHelper vh)
        {
            if (!IsActive()) return;
            List<UIVertex> output = ListPool<UIVertex>.Get();
            vh.GetUIVertexStream(output);
            ApplyShadowZeroAlloc(output, effectColor, 0, output.Count, effectDistance.x, effectDistance.y);
            vh.Clear();
            vh.AddUIVertexTriangleStream(output);
            ListPool<UIVertex>.Release(output);
        }
    }

    /// <summary>A list pool shared by the mesh effects (public here, so that game effects can use it).</summary>
    public static partial class ListPool<T>
    {
        static readonly Stack<List<T>> s_Pool = new Stack<List<T>>();

        public static List<T> Get() { return s_Pool.Count > 0 ? s_Pool.Pop() : new List<T>(); }

        public static void Release(List<T> toRelease)
        {
            toRelease.Clear();
            s_Pool.Push(toRelease);
        }
    }
}
