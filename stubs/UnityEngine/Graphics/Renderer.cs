// Stands in for Unity's Renderer and its kinds (SpriteRenderer, MeshRenderer, ParticleSystemRenderer): state only, nothing drawn.
namespace UnityEngine
{
    public partial class Renderer : Component
    {
        [SerializeField] Material m_Material;
        int m_InstancedBy; // the renderer whose own copy m_Material is (a copy made by Instantiate is not)

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }

        /// <summary>The material asset; a renderer set up without one has the engine's default sprite material.</summary>
        public Material sharedMaterial
        {
            get { return m_Material ?? (m_Material = new Material(Shader.Find("Sprites/Default")) { name = "Sprites-Default" }); }
            set { m_Material = value; m_InstancedBy = 0; }
        }

        /// <summary>This renderer's own copy of its material, made on first use as the engine does.</summary>
        public Material material
        {
            get
            {
                if (m_InstancedBy != GetInstanceID())
                {
                    Material shared = sharedMaterial;
                    m_Material = new Material(shared) { name = shared.name + " (Instance)" };
                    m_InstancedBy = GetInstanceID();
                }
                return m_Material;
            }
            set { m_Material = value; m_InstancedBy = GetInstanceID(); }
        }
    }

    public partial class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
    }

    public partial class MeshRenderer : Renderer
    {
    }

    public partial class ParticleSystemRenderer : Renderer
    {
    }
}
