// Stands in for Unity's UnityEngine.Audio mixer assets: AudioMixer, AudioMixerGroup and AudioMixerSnapshot.
namespace UnityEngine.Audio
{
    public partial class AudioMixer : Object
    {
        /// <summary>The snapshot the last TransitionTo moved to, and over how many seconds.</summary>
        internal AudioMixerSnapshot m_CurrentSnapshot;
        internal float m_TransitionTime;
    }

    public partial class AudioMixerGroup : Object
    {
        [SerializeField] AudioMixer m_AudioMixer;

        public AudioMixer audioMixer { get { return m_AudioMixer; } }
    }

    public partial class AudioMixerSnapshot : Object
    {
        [SerializeField] AudioMixer m_AudioMixer;

        // Snapshots set up without their mixer all belong to one mixer, as the game's snapshots do.
        static AudioMixer s_Shared;

        public AudioMixer audioMixer { get { return m_AudioMixer ?? s_Shared ?? (s_Shared = new AudioMixer { name = "Mixer" }); } }

        internal static void ResetInternal() { s_Shared = null; }

        public void TransitionTo(float timeToReach)
        {
            audioMixer.m_CurrentSnapshot = this;
            audioMixer.m_TransitionTime = timeToReach;
        }
    }
}
