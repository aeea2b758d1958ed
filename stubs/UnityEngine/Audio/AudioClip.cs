// Stands in for Unity's AudioClip: a sound asset's name and length (a blank placeholder holds no samples).
namespace UnityEngine
{
    public partial class AudioClip : Object
    {
        [SerializeField] float m_Length;

        public float length { get { return m_Length; } }
    }
}
