/*
 * Drives the mana bar's audio and empty-mana effect. Update starts a looping alarm once when the
 * red fill is enabled outside the pause and stops it when the fill turns off or the game pauses.
 * OnEnable stops any alarm still playing, and PlayIsEmpty plays the no-mana sound and animation.
 */
using UnityEngine;

namespace DRALAVIA
{
    public class CDralaviaUIMana : MonoBehaviour
    {
        // -- Value-Tags --
        public UnityEngine.UI.Image ManaFillImage;
        public UnityEngine.UI.Image ManaFillRedImage;
        public Animator m_emptyEffect;
        /// <summary>
        /// Keeps the loop from being restarted every frame and makes Stop run only when this
        /// component started the loop.
        /// </summary>
        private bool m_manaAlarm = false;
        // ---------------

        protected virtual void Start()
        {
        }

        protected virtual void Update()
        {
            // The alarm loop starts once when the red fill turns on outside the pause and stops
            // when it turns off or the game pauses.
            if (ManaFillRedImage.enabled && !m_manaAlarm && !MoreMountains.Tools.PersistentSingleton<MoreMountains.CorgiEngine.GameManager>.Instance.Paused)
            {
                m_manaAlarm = true;
                CAudioManager.Instance.PlayAndFadeIn("sfx_season_alarm_00", PlayType.LOOP);
            }
            else if (!ManaFillRedImage.enabled || MoreMountains.Tools.PersistentSingleton<MoreMountains.CorgiEngine.GameManager>.Instance.Paused)
            {
                if (m_manaAlarm)
                {
                    CAudioManager.Instance.Stop("sfx_season_alarm_00");
                }
                m_manaAlarm = false;
            }
        }

        void OnEnable()
        {
            // Stops an alarm loop that is still playing when this component becomes enabled.
            if (CAudioManager.Instance.IsPlaying("sfx_season_alarm_00"))
            {
                CAudioManager.Instance.Stop("sfx_season_alarm_00");
            }
        }

        void OnDestroy()
        {
        }

        /// <summary>
        /// Plays the is empty.
        /// </summary>
        public void PlayIsEmpty()
        {
            // Without an animator, the no-mana sound is skipped as well.
            if (m_emptyEffect != null)
            {
                CAudioManager.Instance.PlayAndFadeIn("sfx_season_no_mana_00");
                m_emptyEffect.SetTrigger(CDralaviaAnimationStrings.playHash);
            }
        }
    }
}
