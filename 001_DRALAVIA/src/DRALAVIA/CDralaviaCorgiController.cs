/*
 * Extends the CorgiEngine controller with a faster fall for a downward attack, a way to pause its
 * per-frame update, collider swapping and switchable collision layers. SetGravityFallDown raises
 * gravity to -50 during a downward melee double jump, and EveryFrame puts it back to -25 once the
 * character lands, unless override parameters are active. The two CollisionsWithSeason methods add
 * or remove fixed layer bits from the platform masks. They do so only for the kinds of platform
 * collision the masks held when Awake ran.
 */
using UnityEngine;

namespace DRALAVIA
{
    public class CDralaviaCorgiController : MoreMountains.CorgiEngine.CorgiController
    {
        public bool m_ResetNormalGravity;
        private bool m_ActiveUpdate = true;
        private CDralaviaCharacterBehavior m_characterBehavior;
        protected bool m_SeasonCollisionPlatform;
        protected bool m_SeasonCollisionOneWayPlatform;
        public bool m_SetNormalGravity = true;

        protected override void Awake()
        {
            // Records, before base setup, whether the inspector masks include bit 8 and bit 11;
            // these two flags gate all later season toggling.
            this.m_SeasonCollisionPlatform = (this.PlatformMask & (1 << 8)) > 0;
            this.m_SeasonCollisionOneWayPlatform = (this.OneWayPlatformMask & (1 << 11)) > 0;
            base.Awake();
        }

        public virtual void ChangeActiveUpdate(bool _active)
        {
            this.m_ActiveUpdate = _active;
        }

        /// <summary>
        /// True when an override parameter set other than the defaults is in force; gravity is then
        /// left alone in both directions.
        /// </summary>
        protected bool IsOverrideParamaters()
        {
            return this._overrideParameters != null && this._overrideParameters != base.DefaultParameters;
        }

        public void SetGravityFallDown()
        {
            // A StompAttack value of 0 disables the fast fall.
            if (CDralaviaGameDataManager.Instance.StompAttack == 0 || this.IsOverrideParamaters())
            {
                return;
            }
            if (this.m_characterBehavior == null)
            {
                this.m_characterBehavior = GetComponent<CDralaviaCharacterBehavior>();
            }
            // All three states must hold together: pressing down, melee attacking and double
            // jumping.
            if (!this.m_characterBehavior.BehaviorState.InputVerticalDown || !this.m_characterBehavior.BehaviorState.MeleeAttacking || !this.m_characterBehavior.BehaviorState.DoubleJumping)
            {
                return;
            }
            this.Parameters.Gravity = -50f;
            this.m_ResetNormalGravity = true;
        }

        protected override void EveryFrame()
        {
            // When paused through ChangeActiveUpdate, even the base frame update is skipped.
            if (!this.m_ActiveUpdate)
            {
                return;
            }
            base.EveryFrame();
            // Setting m_SetNormalGravity to false keeps whatever gravity is set, even after
            // landing.
            if (!this.m_SetNormalGravity)
            {
                return;
            }
            // The reset only follows a fast fall, meaning either the flag is set or gravity still
            // equals -50. For example, after SetGravityFallDown gravity stays at -50 in the air
            // and becomes -25 on the first grounded frame, which also clears the flag.
            if (!this.m_ResetNormalGravity && this.Parameters.Gravity != -50f)
            {
                return;
            }
            if (!this.State.IsGrounded)
            {
                return;
            }
            if (this.Parameters.Gravity == -25f)
            {
                return;
            }
            if (this.IsOverrideParamaters())
            {
                return;
            }
            this.Parameters.Gravity = -25f;
            this.m_ResetNormalGravity = false;
        }

        public virtual void ResizeCollider(BoxCollider2D _collider)
        {
            // Rays are recomputed only when the size or the offset actually changes.
            if (this._boxCollider.size == _collider.size && this._boxCollider.offset == _collider.offset)
            {
                return;
            }
            this._boxCollider.size = _collider.size;
            this._boxCollider.offset = _collider.offset;
            this.SetRaysParameters();
        }

        public override void ResetColliderSize()
        {
            if (this._boxCollider.size == this._originalColliderSize && this._boxCollider.offset == this._originalColliderOffset)
            {
                return;
            }
            this._boxCollider.size = this._originalColliderSize;
            this._boxCollider.offset = this._originalColliderOffset;
            this.SetRaysParameters();
        }

        public void SetSpeed(Vector2 _setSpeed)
        {
            this._speed = _setSpeed;
        }

        public void ResetOverridePhysicsParameters()
        {
            this._overrideParameters = null;
        }

        public virtual void CollisionsWithSeasonA(bool _active)
        {
            // Bits 8 and 11 are added when active and subtracted when inactive. The one-way layer
            // is put in both masks so it also counts as a platform.
            if (_active)
            {
                if (this.m_SeasonCollisionPlatform)
                {
                    this.PlatformMask |= (1 << 8);
                }
                if (this.m_SeasonCollisionOneWayPlatform)
                {
                    this.PlatformMask |= (1 << 11);
                    this.OneWayPlatformMask |= (1 << 11);
                }
            }
            else
            {
                if (this.m_SeasonCollisionPlatform)
                {
                    this.PlatformMask -= (1 << 8);
                }
                if (this.m_SeasonCollisionOneWayPlatform)
                {
                    this.PlatformMask -= (1 << 11);
                    this.OneWayPlatformMask -= (1 << 11);
                }
            }
        }

        public virtual void CollisionsWithSeasonB(bool _active)
        {
            if (_active)
            {
                // Uses the same flags recorded for bits 8 and 11 to decide whether bits 25 and 30
                // are toggled.
                if (this.m_SeasonCollisionPlatform)
                {
                    this.PlatformMask |= (1 << 25);
                }
                if (this.m_SeasonCollisionOneWayPlatform)
                {
                    this.PlatformMask |= (1 << 30);
                    this.OneWayPlatformMask |= (1 << 30);
                }
            }
            else
            {
                if (this.m_SeasonCollisionPlatform)
                {
                    this.PlatformMask -= (1 << 25);
                }
                if (this.m_SeasonCollisionOneWayPlatform)
                {
                    this.PlatformMask -= (1 << 30);
                    this.OneWayPlatformMask -= (1 << 30);
                }
            }
        }

        public CDralaviaCorgiController()
        {
        }
    }
}
