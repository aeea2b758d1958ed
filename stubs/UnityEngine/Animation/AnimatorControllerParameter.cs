// Stands in for Unity's AnimatorControllerParameter and AnimatorControllerParameterType.
using System;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

    [Serializable]
    public partial class AnimatorControllerParameter
    {
        [SerializeField] string m_Name = string.Empty;
        internal int m_Hash;

        public string name { get { return m_Name; } set { m_Name = value; m_Hash = Animator.StringToHash(value); } }
        public int nameHash { get { return m_Hash != 0 || string.IsNullOrEmpty(m_Name) ? m_Hash : (m_Hash = Animator.StringToHash(m_Name)); } }
        public AnimatorControllerParameterType type { get; set; }
        public float defaultFloat { get; set; }
        public int defaultInt { get; set; }
        public bool defaultBool { get; set; }
    }
}
