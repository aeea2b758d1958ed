// Stands in for Unity's Shader: a shader asset known by its name (none is compiled).
namespace UnityEngine
{
    public partial class Shader : Object
    {
        /// <summary>The properties the shader declares: the main colour for a placeholder; a shader asset sets its own.</summary>
        [SerializeField] internal string[] m_Properties = { "_Color" };

        /// <summary>The shader of that name; the shaders are blank placeholders, so every name is found.</summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }
}
