// Stands in for Unity's ParticleSystem (with its emission module) and the legacy ParticleEmitter: whether it plays, no particles.
using System;

namespace UnityEngine
{
    public partial class ParticleSystem : Component
    {
        [SerializeField] float m_Duration = 5f;
        [SerializeField] float m_StartLifetime = 5f;
        [SerializeField] float m_EmissionRate = 10f;
        [SerializeField] bool m_Looping = true;
        [SerializeField] bool m_PlayOnAwake = true;
        [SerializeField] bool m_EmissionEnabled = true;
        [NonSerialized] bool m_Playing;
        [NonSerialized] float m_Started;

        /// <summary>True after Play until Stop; a system that does not loop ends when its last particle would die.</summary>
        public bool isPlaying { get { return m_Playing && (m_Looping || Time.time - m_Started < m_Duration + m_StartLifetime); } }

        public float duration { get { return m_Duration; } }
        public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
        public float startLifetime { get { return m_StartLifetime; } set { m_StartLifetime = value; } }
        public float emissionRate { get { return m_EmissionRate; } set { m_EmissionRate = value; } }

        public EmissionModule emission { get { return new EmissionModule(this); } }

        public void Play() { Play(true); }
        public void Play(bool withChildren)
        {
            foreach (ParticleSystem ps in Family(withChildren)) { ps.m_Playing = true; ps.m_Started = Time.time; }
        }

        public void Stop() { Stop(true); }
        public void Stop(bool withChildren)
        {
            foreach (ParticleSystem ps in Family(withChildren)) ps.m_Playing = false;
        }

        /// <summary>
        /// Empty, since this stub keeps no particles. Unity's Clear removes every particle from the
        /// system, and by default from its child systems too.
        /// </summary>
        public void Clear() { }

        ParticleSystem[] Family(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }

        public partial struct EmissionModule
        {
            readonly ParticleSystem m_System;
            internal EmissionModule(ParticleSystem system) { m_System = system; }

            public bool enabled { get { return m_System.m_EmissionEnabled; } set { m_System.m_EmissionEnabled = value; } }
        }
    }

    public partial class ParticleEmitter : Component
    {
        public float minEmission { get; set; }
        public float maxEmission { get; set; }
    }
}
