/*
 * Trigger zone placed before the launch plank. When a collider with CDralaviaCharacterBehavior
 * enters, it starts the looping whistle, switches the mixer snapshot and sets the mixer's
 * m_isPattyLounch flag. When that collider leaves, the whistle fades out over m_transitionTime and
 * the mixer returns to season sound.
 */
using DRALAVIA;
using UnityEngine;


public class CDralaviaPattyLounch : MonoBehaviour
{
    public CCategorizedAudio m_soundName = null;
    public float m_transitionTime = 1f;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        CDralaviaCharacterBehavior character = collision.GetComponent<CDralaviaCharacterBehavior>();
        if (character != null)
        {
            // The returned handle is kept so that CDralaviaHitZone can stop the whistle at once if
            // the launch starts.
            m_soundName = CAudioManager.Instance.PlayAndFadeIn("sfx_char_patty_whistle_00", PlayType.Loop, 0f);
            CDralaviaAudioMixer.Instance.SwitchSnapshot("patty_whistle", m_transitionTime);
            CDralaviaAudioMixer.Instance.m_isPattyLounch = true;
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        CDralaviaCharacterBehavior character = collision.GetComponent<CDralaviaCharacterBehavior>();
        if (character != null)
        {
            if (m_soundName)
            {
                CAudioManager.Instance.Fade(m_soundName.name, m_transitionTime, FadeType.FadeOutStop);
            }
            CDralaviaAudioMixer.Instance.m_isPattyLounch = false;
            CDralaviaAudioMixer.Instance.BackToSeasonSound(m_transitionTime);
        }
    }
}
