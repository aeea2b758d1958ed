/*
 * Plays, stops and fades named sounds through the CAudioManager singleton, and each handler does
 * nothing while no instance exists. The cross-fade handlers keep the name of the sound they last
 * started in m_AudioCurrentCrossFade, fade that sound out and fade the new one in, so successive
 * calls swap one sound for the next. Every fade uses m_AudioFadeDuration, which
 * AudioManager_SetFadeDuration changes for later calls.
 */
using System.Reflection;
using UnityEngine;


[Obfuscation(Exclude = true)]
[AddComponentMenu("DRALAVIA AnimationEvents/DefaultEvents (Sound)")]
[Obfuscation(Exclude = true)]
public class CDralaviaAnimationDefaultEvents : MonoBehaviour
{
    #region Audio
    /// <summary>
    /// Stays empty until the first cross-fade handler runs, so the fade-out step is skipped on that
    /// first call.
    /// </summary>
    private string m_AudioCurrentCrossFade = string.Empty;
    /// <summary>
    /// Seconds for each fade in or out, 1 by default.
    /// </summary>
    private float m_AudioFadeDuration = 1.0f;
    #endregion

    #region Audio
    private void AudioManager_PlaySound(string _SoundName)
    {
        if(CAudioManager.Instance != null)
        {
            CAudioManager.Instance.Play(_SoundName);
        }
    }

    private void AudioManager_PlaySoundLooped(string _SoundName)
    {
        if(CAudioManager.Instance != null)
        {
            CAudioManager.Instance.Play(_SoundName, PlayType.Loop);
        }
    }

    private void AudioManager_StopSound(string _SoundName)
    {
        if(CAudioManager.Instance != null)
        {
            CAudioManager.Instance.Stop(_SoundName);
        }
    }

    private void AudioManager_PlayAndPrepareSoundForCrossFade(string _SoundName)
    {   
        if(CAudioManager.Instance != null)
        {
            // Asking for the sound that is already current does nothing, so repeated calls neither
            // restart nor re-fade it.
            if(m_AudioCurrentCrossFade != _SoundName)
            {
                if(m_AudioCurrentCrossFade != string.Empty)
                {
                    CAudioManager.Instance.Fade(m_AudioCurrentCrossFade, m_AudioFadeDuration, FadeType.OUT);
                }
                CAudioManager.Instance.PlayAndFadeIn(_SoundName, PlayType.Once, m_AudioFadeDuration);
                m_AudioCurrentCrossFade = _SoundName;
            }
        }
    }

    private void AudioManager_PlayLoopedAndPrepareSoundForCrossFade(string _SoundName)
    {   
        if(CAudioManager.Instance != null)
        {
            if(m_AudioCurrentCrossFade != _SoundName)
            {
                if(m_AudioCurrentCrossFade != string.Empty)
                {
                    CAudioManager.Instance.Fade(m_AudioCurrentCrossFade, m_AudioFadeDuration, FadeType.OUT);
                }
                CAudioManager.Instance.PlayAndFadeIn(_SoundName, PlayType.Loop, m_AudioFadeDuration);
                m_AudioCurrentCrossFade = _SoundName;
            }
        }
    }

    private void AudioManager_RePlayLoopedAndPrepareSoundForCrossFade(string _SoundName)
    {
        if (CAudioManager.Instance != null)
        {
            if (m_AudioCurrentCrossFade != _SoundName)
            {
                if (m_AudioCurrentCrossFade != string.Empty)
                {
                    CAudioManager.Instance.Fade(m_AudioCurrentCrossFade, m_AudioFadeDuration, FadeType.OUT);
                }

                // Calling Stop on the new sound before fading it in is the only difference from
                // the looped handler above.
                CAudioManager.Instance.Stop(_SoundName);
                CAudioManager.Instance.PlayAndFadeIn(_SoundName, PlayType.Loop, m_AudioFadeDuration);
                m_AudioCurrentCrossFade = _SoundName;
            }
        }
    }

    /// <summary>
    /// These plain fades leave m_AudioCurrentCrossFade unchanged, so a later cross-fade does not
    /// fade out sounds started here.
    /// </summary>
    private void AudioManager_PlayAndFadeIn(string _SoundName)
    {   
        if(CAudioManager.Instance != null)
        {
            CAudioManager.Instance.PlayAndFadeIn(_SoundName, PlayType.Once, m_AudioFadeDuration);
        }
    }

    private void AudioManager_PlayLoopedAndFadeIn(string _SoundName)
    {
        if(CAudioManager.Instance != null)
        {
            CAudioManager.Instance.PlayAndFadeIn(_SoundName, PlayType.Loop, m_AudioFadeDuration);
        }
    }

    private void AudioManager_FadeOut(string _SoundName)
    {   
        if(CAudioManager.Instance != null)
        {
            CAudioManager.Instance.Fade(_SoundName, m_AudioFadeDuration, FadeType.OUT);
        }
    }

    private void AudioManager_SetFadeDuration(float _FadeDuration)
    {
        m_AudioFadeDuration = _FadeDuration;
    }
    #endregion
}
