// Stands in for Unity's legacy Animation component, AnimationClip and QueueMode: keeps which clip plays, moves nothing.
namespace UnityEngine
{
    public enum QueueMode { CompleteOthers = 0, PlayNow = 4 }

    public partial class AnimationClip : Object
    {
        [SerializeField] float m_Length;

        /// <summary>Seconds; a blank placeholder clip is 0 long.</summary>
        public float length { get { return m_Length; } }
    }

    public partial class Animation : Behaviour
    {
        [SerializeField] AnimationClip[] m_Animations = new AnimationClip[0];
        [System.NonSerialized] AnimationClip m_Playing;
        [System.NonSerialized] float m_Started;
        [System.NonSerialized] int m_StartFrame;

        public AnimationClip clip { get; set; }

        /// <summary>True from Play until Stop or until the clip's length has passed (a 0-long clip: until the next frame).</summary>
        public bool isPlaying
        {
            get { return m_Playing != null && (Time.frameCount == m_StartFrame || Time.time - m_Started < m_Playing.length); }
        }

        public bool Play() { return Begin(clip); }
        public bool Play(string animation) { return Begin(Named(animation)); }
        public void PlayQueued(string animation, QueueMode queue = QueueMode.CompleteOthers) { Begin(Named(animation)); }
        public void Stop() { m_Playing = null; }

        AnimationClip Named(string name)
        {
            if (clip != null && clip.name == name) return clip;
            foreach (AnimationClip c in m_Animations) if (c != null && c.name == name) return c;
            return null;
        }

        bool Begin(AnimationClip c)
        {
            if (c == null) return false;
            m_Playing = c;
            m_Started = Time.time;
            m_StartFrame = Time.frameCount;
            return true;
        }
    }
}
