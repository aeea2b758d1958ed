/*
 * Makes an enemy that periodically leaps from the spot it started at, hovers at the top for two
 * seconds in an attack pose, then falls back and snaps to that spot. Update steps a four-state
 * jump cycle before the base logic runs. The jump countdown pauses while the season is Winter, and
 * environment damage counts only in Winter while the eel is hovering or falling.
 */
using UnityEngine;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine.SceneManagement;

namespace DRALAVIA
{
    [System.Serializable]
    public class CDralaviaEnemyElectriceel : CDralaviaAIWalk
    {
        public enum JumpState { Swim, JumpUp, Attack, JumpDown }

        /// <summary>
        /// A JumpHeight of 0 makes Jump do nothing.
        /// </summary>
        public float JumpHeight;
        /// <summary>
        /// Seconds between jumps; 0 leaves the countdown at zero, so no jump ever starts.
        /// </summary>
        public float JumpRate;

        /// <summary>
        /// Rest position, recorded before base.Awake; each landing snaps back to it.
        /// </summary>
        private Vector2 m_StartPosition;
        private float m_JumpRateTimer;
        /// <summary>
        /// Hover time left in Attack.
        /// </summary>
        private float m_JumpAirtime;
        private JumpState m_JumpState;

        protected override void SetConfigData()
        {
            SetBalancingDataAP("APEnemyElectricEelGroup");
            SetBalancingDataHP("HPEnemyElectricEel");
            SetBalancingDataVC("VCEnemyElectricEelGroup");
        }

        protected override void Awake()
        {
            m_StartPosition = transform.position;

            base.Awake();

            if (JumpRate > 0f)
                m_JumpRateTimer = JumpRate;
        }

        protected override void Start()
        {
            base.Start();

            //Always collide below, so they are forced to the ground and don't fly over gaps.
            _controller.State.IsCollidingBelow = true;
        }

        /// <summary>
        /// Sets gravity to -25 and gives the upward speed that reaches JumpHeight under it, v =
        /// sqrt(2·h·|g|); e.g. JumpHeight 4 gives sqrt(200) ≈ 14.1.
        /// </summary>
        public void Jump()
        {
            if (JumpHeight > 0f)
            {
                _controller.Parameters.Gravity = -25;
                _controller.SetVerticalForce(Mathf.Sqrt(2f * JumpHeight * (Mathf.Abs(_controller.Parameters.Gravity))));
                UpdateAnimator();
            }
        }

        protected override void Update()
        {
            switch (m_JumpState)
            {
                case JumpState.Swim:
                    // In Winter the countdown pauses at its current value instead of resetting.
                    if (!CDralaviaSeasonManager.Instance.IsCurrentSeason(CDralaviaSeasonManager.Season.Winter))
                    {
                        //Count down to jump
                        if (m_JumpRateTimer > 0)
                        {
                            m_JumpRateTimer -= UnityEngine.Time.deltaTime;
                            if (m_JumpRateTimer <= 0f) //Jump!
                            {
                                Jump();
                                m_JumpRateTimer = JumpRate;
                                m_JumpState = JumpState.JumpUp;
                            }
                        }
                    }
                    break;
                case JumpState.JumpUp:
                    // A non-positive vertical speed marks the apex: gravity and vertical force are
                    // cut so the eel hovers there, and its sound plays only if the player is
                    // within 8 units.
                    if (_controller.Speed.y <= 0f)
                    {
                        m_JumpAirtime = 2.0f;
                        _controller.GravityActive(false);
                        _controller.SetVerticalForce(0f);
                        m_JumpState = JumpState.Attack;

                        if (GetPlayerDistance() < 8f)
                        {
                            CAudioManager.Instance.PlayAndFadeIn("sfx_eny_eel_00", PlayType.worldsfx);
                        }
                    }
                    break;
                case JumpState.Attack:
                    if (m_JumpAirtime > 0)
                    {
                        m_JumpAirtime -= UnityEngine.Time.deltaTime;
                        if (m_JumpAirtime <= 0f)
                        {
                            _controller.GravityActive(true);
                            m_JumpState = JumpState.JumpDown;
                        }
                    }
                    break;
                case JumpState.JumpDown:
                    // Gravity is still -25 from Jump. Once the eel drops to its start height it
                    // snaps back, and gravity and speed go to zero so it stays put while swimming.
                    if (_controller.Parameters.Gravity != 0)
                    {
                        if (transform.position.y <= m_StartPosition.y)
                        {
                            transform.position = m_StartPosition;
                            _controller.Parameters.Gravity = 0;
                            _controller.SetSpeed(Vector2.zero);
                            m_JumpState = JumpState.Swim;
                        }
                    }
                    break;
            }

            base.Update();
        }

        protected override void UpdateAnimator()
        {
            base.UpdateAnimator();

            if (_animator != null)
            {
                if (HasParametervSpeed)
                    MMAnimator.UpdateAnimatorFloat(_animator, CDralaviaAnimationStrings.vSpeedHash, _controller.Speed.y);

                // Attack is true only while hovering.
                if (HasParameterAttackBool)
                    MMAnimator.UpdateAnimatorBool(_animator, CDralaviaAnimationStrings.AttackHash, m_JumpState == JumpState.Attack);
            }
        }

        public override bool IsEnvironmentDamageAllowed()
        {
            // Environment damage is allowed only while hovering or falling, and only in Winter.
            if (m_JumpState == JumpState.Swim || m_JumpState == JumpState.JumpUp)
                return false;

            if (!CDralaviaSeasonManager.Instance.IsCurrentSeason(CDralaviaSeasonManager.Season.Winter))
                return false;

            return true;
        }
    }
}
