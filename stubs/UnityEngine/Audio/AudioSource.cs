// Stands in for Unity's AudioSource: keeps clip, volume, pitch, loop, mute and whether it plays; sounds nothing.
using System;
using UnityEngine.Audio;

namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }

    public partial class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public float panStereo { get; set; }
        public AudioRolloffMode rolloffMode { get; set; }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        // Playback runs on real time (the engine's audio ignores Time.timeScale).
        [NonSerialized] bool m_Playing, m_Paused;
        [NonSerialized] float m_Start, m_PausedAt, m_OneShotEnd = float.NegativeInfinity;
        [NonSerialized] int m_PlayFrame = -1;

        static float Now { get { return Time.unscaledTime; } }
        float Length { get { return clip == null ? 0f : clip.length; } }

        /// <summary>True after Play until Stop, or for a non-looping clip until its length has passed; a
        /// missing clip counts as 0 long, so such a source stops at the next frame.</summary>
        public bool isPlaying
        {
            get
            {
                if (Now < m_OneShotEnd) return true;
                if (!m_Playing || m_Paused) return false;
                return loop || Time.frameCount == m_PlayFrame || Now - m_Start < Length;
            }
        }

        public float time
        {
            get
            {
                if (!m_Playing) return 0f;
                float t = Math.Max(0f, (m_Paused ? m_PausedAt : Now) - m_Start);
                return Length <= 0f ? 0f : loop ? t % Length : Math.Min(t, Length);
            }
            set { m_Start = (m_Paused ? m_PausedAt : Now) - value; }
        }

        public void Play() { PlayDelayed(0f); }

        public void PlayDelayed(float delay)
        {
            m_Playing = true;
            m_Paused = false;
            m_Start = Now + delay;
            m_PlayFrame = Time.frameCount;
        }

        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null) return;
            m_OneShotEnd = Math.Max(m_OneShotEnd, Now + clip.length);
        }

        public void Stop() { m_Playing = false; m_Paused = false; m_OneShotEnd = float.NegativeInfinity; }

        public void Pause()
        {
            if (!m_Playing || m_Paused) return;
            m_Paused = true;
            m_PausedAt = Now;
        }

        public void UnPause()
        {
            if (!m_Paused) return;
            m_Paused = false;
            m_Start += Now - m_PausedAt;
        }
    }
}
