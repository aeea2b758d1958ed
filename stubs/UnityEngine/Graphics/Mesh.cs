// Stands in for Unity's Mesh, MeshFilter and CombineInstance: a mesh holds the vertices and triangles code
// gives it (art meshes are blank, with none).
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
        public int vertexCount { get { return vertices.Length; } }

        /// <summary>This mesh becomes the given meshes one after the other, their vertices moved by their matrices
        /// when useMatrices is set; the stand-in keeps one submesh.</summary>
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            var v = new List<Vector3>();
            var t = new List<int>();
            foreach (CombineInstance c in combine)
            {
                if (c.mesh == null) continue;
                foreach (int i in c.mesh.triangles) t.Add(v.Count + i);
                Matrix4x4 m = c.transform;
                foreach (Vector3 p in c.mesh.vertices)
                    v.Add(useMatrices ? new Vector3(m.m00 * p.x + m.m01 * p.y + m.m02 * p.z + m.m03, m.m10 * p.x + m.m11 * p.y + m.m12 * p.z + m.m13, m.m20 * p.x + m.m21 * p.y + m.m22 * p.z + m.m23) : p);
            }
            vertices = v.ToArray();
            triangles = t.ToArray();
        }
    }

    public partial struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    public partial class MeshFilter : Component
    {
        [SerializeField] Mesh m_Mesh;
        int m_InstancedBy; // the filter whose own copy m_Mesh is (a copy made by Instantiate is not)

        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; m_InstancedBy = 0; } }

        /// <summary>This filter's own copy of its mesh, made on first use as the engine does.</summary>
        public Mesh mesh
        {
            get
            {
                if (m_InstancedBy != GetInstanceID())
                {
                    m_Mesh = new Mesh { name = m_Mesh == null ? string.Empty : m_Mesh.name + " Instance" };
                    m_InstancedBy = GetInstanceID();
                }
                return m_Mesh;
            }
            set { m_Mesh = value; m_InstancedBy = GetInstanceID(); }
        }
    }
}
