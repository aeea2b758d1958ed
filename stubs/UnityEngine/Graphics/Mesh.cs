// Stands in for Unity's Mesh, MeshFilter and CombineInstance: meshes hold no vertices here (no art).
namespace UnityEngine
{
    public partial class Mesh : Object
    {
        /// <summary>The meshes hold no vertices, so the combination is empty too.</summary>
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices) { }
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
