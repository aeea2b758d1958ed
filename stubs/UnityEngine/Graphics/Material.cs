// Stands in for Unity's Material: a shader and the property values set on it.
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Material : Object
    {
        // Property values by name; every material starts with the main colour the usual shaders declare.
        readonly Dictionary<string, object> m_Values = new Dictionary<string, object> { { "_Color", Color.white } };

        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            foreach (KeyValuePair<string, object> v in source.m_Values) m_Values[v.Key] = v.Value;
        }

        public Shader shader { get; set; }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        /// <summary>Whether the shader declares it (a value set for another name is kept, but the shader has no such property).</summary>
        public bool HasProperty(string name) { return shader != null && System.Array.IndexOf(shader.m_Properties, name) >= 0; }

        public void SetFloat(string name, float value) { m_Values[name] = value; }
        public float GetFloat(string name) { object v; return m_Values.TryGetValue(name, out v) && v is float ? (float)v : 0f; }
        public void SetColor(string name, Color value) { m_Values[name] = value; }
        public Color GetColor(string name) { object v; return m_Values.TryGetValue(name, out v) && v is Color ? (Color)v : new Color(0f, 0f, 0f, 0f); }
        public void SetVector(string name, Vector4 value) { m_Values[name] = value; }
        public Vector4 GetVector(string name) { object v; return m_Values.TryGetValue(name, out v) && v is Vector4 ? (Vector4)v : new Vector4(0f, 0f, 0f, 0f); }
    }
}
