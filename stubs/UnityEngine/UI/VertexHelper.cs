// Stands in for Unity's UI VertexHelper and UIVertex: the vertices and triangles of a UI mesh.
using System.Collections.Generic;

namespace UnityEngine
{
    public partial struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
        public Vector2 uv0;
    }
}

namespace UnityEngine.UI
{
    public partial class VertexHelper
    {
        readonly List<UIVertex> m_Vertices = new List<UIVertex>();
        readonly List<int> m_Indices = new List<int>();

        public int currentVertCount { get { return m_Vertices.Count; } }

        public void Clear() { m_Vertices.Clear(); m_Indices.Clear(); }

        /// <summary>One vertex per triangle corner, in triangle order.</summary>
        public void GetUIVertexStream(List<UIVertex> stream)
        {
            stream.Clear();
            foreach (int i in m_Indices) stream.Add(m_Vertices[i]);
        }

        public void AddUIVertexTriangleStream(List<UIVertex> verts)
        {
            foreach (UIVertex v in verts)
            {
                m_Indices.Add(m_Vertices.Count);
                m_Vertices.Add(v);
            }
        }
    }
}
