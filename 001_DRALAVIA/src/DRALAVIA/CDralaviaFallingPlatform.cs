/*
 * A platform that reacts to a CorgiController standing above it. It first counts TimeBeforeShake
 * down, then shakes ShakeObject from side to side with a looping sound. After TimeBeforeFall it
 * switches to the falling state, clears _shaking and moves its sprite forward. Leaving before the
 * shake starts resets the countdown; once shaking has begun, leaving only stops the sound.
 * DeactivateObject and season changes both return the platform to its start position in the normal
 * state, and a season change also restores both timers and stops the shake.
 */
using MoreMountains.CorgiEngine;
using UnityEngine;

namespace DRALAVIA
{
    public class CDralaviaFallingPlatform : FallingPlatform
    {
        private enum EFallingState
        {
            normal,
            shake,
            falling
        }
        public GameObject ShakeObject;

        public float TimeBeforeShake = 2.0f;
        /// <summary>
        /// Seconds between shake steps. Each step flips the offset to the other side, so 0.03 gives
        /// at most about 33 flips a second.
        /// </summary>
        private float m_ShakeTimerDefault = 0.03f;

        private Vector3 m_StartPosition;
        private Vector3 m_ShakeObjectStartLocalPos;
        private float m_shakeTimer;

        private SpriteRenderer m_SpriteRenderer;

        /// <summary>
        /// Inspector values saved in Awake, because the countdowns use up TimeBeforeFall and
        /// TimeBeforeShake in place.
        /// </summary>
        private float m_TimeBeforeFallDefault;
        private float m_TimeBeforeShakeDefault;
        private EFallingState m_State;
        private float m_tmpShakeX;
        protected void Awake()
        {
            m_StartPosition = transform.position;
            if (ShakeObject)
            {
                m_ShakeObjectStartLocalPos = ShakeObject.transform.localPosition;
            }

            m_shakeTimer = m_ShakeTimerDefault;
            m_TimeBeforeFallDefault = TimeBeforeFall;
            m_TimeBeforeShakeDefault = TimeBeforeShake;

            m_SpriteRenderer = GetComponentInChildren<SpriteRenderer>();
        }

        // reset things to default
        protected override void Start()
        {
            base.Start();
            // The listener is removed again in OnDestroy; each season change fully resets the
            // platform.
            CDralaviaSeasonManager.Instance.AddListener(OnSeaonChange);
        }

        /// <summary>
        /// Reactivates the object, so a platform that fell and was deactivated comes back on a
        /// season change.
        /// </summary>
        protected void ReinitValues()
        {
            m_State = EFallingState.normal;
            m_shakeTimer = m_ShakeTimerDefault;
            TimeBeforeFall = m_TimeBeforeFallDefault;
            TimeBeforeShake = m_TimeBeforeShakeDefault;
            transform.position = m_StartPosition;
            gameObject.SetActive(true);
        }

        protected void OnDestroy()
        {
            // The null check covers the case where the season manager no longer exists.
            if (CDralaviaSeasonManager.Instance != null)
            {
                CDralaviaSeasonManager.Instance.RemoveListener(OnSeaonChange);
            }
        }

        public void OnSeaonChange(bool _seasonChangeToB)
        {
            ReinitValues();
            StopShake();
        }

        // Update is called once per frame
        protected void Update()
        {
            // Only the shake state does work here; the falling state has no per-frame code in this
            // class.
            if (m_State == EFallingState.shake)
            {
                _shaking = true;
                if (TimeBeforeFall > 0f)
                {
                    TimeBeforeFall -= Time.deltaTime;
                    // With TimeBeforeFall at 1, the state becomes falling about a second after
                    // shaking starts. The fall sound plays once, because this branch runs only in
                    // the shake state.
                    if (TimeBeforeFall <= 0f)
                    {
                        m_State = EFallingState.falling;
                        _shaking = false;
                        SetSpriteToForeground();
                        CAudioManager.Instance.Play("sfx_obj_fruit_fall_00");
                    }
                }

                UpdateShake();
            }
        }

        public override void OnTriggerStay2D(Collider2D collider)
        {
            // if what's bumping into the platform isn't a characterBehavior, we do nothing and exit
            CorgiController controller = collider.GetComponent<CorgiController>();
            if (controller == null)
            {
                return;
            }
            if (m_State == EFallingState.normal)
            {
                _shaking = false;
                if (TimeBeforeShake > 0f)
                {
                    // Only a controller positioned higher than the platform advances the
                    // countdown. Inside this physics callback, Time.deltaTime equals the fixed
                    // time step.
                    if (collider.transform.position.y > transform.position.y)
                    {
                        TimeBeforeShake -= Time.deltaTime;
                        if (TimeBeforeShake <= 0f)
                        {
                            m_State = EFallingState.shake;
                            m_tmpShakeX = ShakeIntensity;
                            _shaking = true;
                            // Looping sound, stopped by OnTriggerExit2D or StopShake.
                            CAudioManager.Instance.Play("sfx_obj_fruit_shake_00", PlayType.Loop);
                        }
                    }
                }
            }
        }

        protected override void OnTriggerExit2D(Collider2D collider)
        {
            // if what's bumping into the platform isn't a characterBehavior, we do nothing and exit
            CorgiController controller = collider.GetComponent<CorgiController>();
            if (controller == null)
            {
                return;
            }

            // Any controller exit stops the loop, even in the shake or falling state, where the
            // countdown keeps running.
            CAudioManager.Instance.Stop("sfx_obj_fruit_shake_00");

            // Leaving cancels only before shaking starts: the countdown goes back to its default.
            if (m_State == EFallingState.normal)
            {
                TimeBeforeShake = m_TimeBeforeShakeDefault;
                StopShake();
            }
        }

        /// <summary>
        /// Returns the platform to its start position in the normal state but leaves TimeBeforeFall
        /// and TimeBeforeShake as they are; ReinitValues restores those.
        /// </summary>
        protected override void DeactivateObject()
        {
            gameObject.SetActive(false);
            transform.position = m_StartPosition;
            m_State = EFallingState.normal;
        }

        protected void UpdateShake()
        {
            // The offset changes only when the timer expires. At 60 fps, frames last about 0.0167
            // s, so a 0.03 s timer runs out on the second frame, resets and flips the offset.
            if (m_shakeTimer > 0.0f)
            {
                m_shakeTimer -= Time.deltaTime;
                if (m_shakeTimer <= 0.0f)
                {
                    m_shakeTimer = m_ShakeTimerDefault;
                }
                else
                    return;
            }
            // Only x is offset from the start position, and local y and z are set to 0. The sign
            // flips each step, so the object swings between +ShakeIntensity and -ShakeIntensity.
            // ShakeObject must be assigned.
            ShakeObject.transform.localPosition = new Vector3(m_ShakeObjectStartLocalPos.x + m_tmpShakeX, 0, 0);
            m_tmpShakeX *= -1;
        }

        protected void StopShake()
        {
            if (CAudioManager.Instance.IsPlaying("sfx_obj_fruit_shake_00"))
            {
                CAudioManager.Instance.Stop("sfx_obj_fruit_shake_00");
            }
            ShakeObject.transform.localPosition = m_ShakeObjectStartLocalPos;
            _shaking = false;
            m_State = EFallingState.normal;
        }

        protected void SetSpriteToForeground()
        {
            if (m_SpriteRenderer)
            {
                m_SpriteRenderer.sortingOrder = 4;  //foreground
            }
        }
    }
}
