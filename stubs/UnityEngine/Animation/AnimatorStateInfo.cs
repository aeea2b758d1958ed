// Stands in for Unity's AnimatorStateInfo: the state an Animator was last told to play.
namespace UnityEngine
{
    public partial struct AnimatorStateInfo
    {
        readonly int m_Name, m_FullPath;
        readonly float m_Length, m_NormalizedTime;

        internal AnimatorStateInfo(int name, int fullPath, float length, float normalizedTime)
        {
            m_Name = name; m_FullPath = fullPath; m_Length = length; m_NormalizedTime = normalizedTime;
        }

        public bool IsName(string name)
        {
            int h = Animator.StringToHash(name);
            return h == m_Name || h == m_FullPath;
        }

        public float length { get { return m_Length; } }
        public float normalizedTime { get { return m_NormalizedTime; } }
    }
}
