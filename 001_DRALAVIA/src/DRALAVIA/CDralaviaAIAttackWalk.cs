/*
 * A walking enemy that attacks the player in melee. Update feeds the walk speed to the animator
 * and counts down the attack cooldown. Once the cooldown has run out and no walk-stopping attack
 * is running, it starts an Attack when a forward raycast finds the player or, with
 * AttackInHomingRange, when the homing object is close enough. Attack raises Attacking, may pause
 * walking and enables MeleeCollider. CheckAttack then calls AttackEnd once the animator has
 * entered and left AttackAnimationName, which hides the collider and resumes walking.
 */
using UnityEngine;
using MoreMountains.Tools;

namespace DRALAVIA
{
	[System.Serializable]
	public class CDralaviaAIAttackWalk : CDralaviaAIWalk {

		public bool AttackInHomingRange = false;


		/// <summary>
		/// Of these modes, this class only tests ResumeWalkAttack, in CheckPlayerInAttackRange.
		/// </summary>
		public enum IdleAttackType
		{
			NoAttack,
			IdleAttack,
			ResumeWalkAttack
		}
		public IdleAttackType IdleAttackMode = IdleAttackType.IdleAttack;

        public float AttackRate = 1;
		public float AttackDistance = 10f;
        public bool WalkStopWhileAttack = true;
		public float MeleeAttackDuration = 0.3f;
		public GameObject MeleeCollider;
        public bool NoAttack = false;
        public string AttackAnimationName = string.Empty;

		protected bool HasParameterWalkSpeed = false;
		protected bool HasParameterAttacking = false;

        protected float m_canAttackIn = 0;
        protected bool m_Attacking = false;
        protected bool m_AttackingAnimation = false;
        /// <summary>
        /// The setter mirrors the flag to the animator's Attacking bool, but only when Awake found
        /// that parameter.
        /// </summary>
        protected bool Attacking
        {
            get
            {
                return m_Attacking;
            }
            set
            {
                m_Attacking = value;

				if (HasParameterAttacking)
				{
					_animator.SetBool(CDralaviaAnimationStrings.AttackingHash, m_Attacking);
				}
            }
        }

        protected override void Awake()
        {
            base.Awake();
			if (MeleeCollider != null)
			{
				MeleeCollider.SetActive(false);
			}

			RaycastOriginOffset = new Vector2( 0f, 0.35f );

			// Parameter presence is checked once here, so Update and the Attacking setter can skip
			// animator calls the controller does not support.
			HasParameterWalkSpeed = MoreMountains.Tools.ExtensionMethods.HasParameterOfType( _animator,"WalkSpeed", AnimatorControllerParameterType.Int);
			HasParameterAttacking = MoreMountains.Tools.ExtensionMethods.HasParameterOfType( _animator,"Attacking", AnimatorControllerParameterType.Bool);
        }

        protected override void Update()
        {
			if (HasParameterWalkSpeed )
			{
				// Sends the rounded magnitude of horizontal speed, so direction is dropped: a
				// speed.x of -2.6 rounds to -3 and is sent as 3.
				_animator.SetInteger(CDralaviaAnimationStrings.WalkSpeedHash, Mathf.Abs( Mathf.RoundToInt( _controller.Speed.x )));
			}

            // update superclass ( sets animation to false otherwise )
            base.Update();
            
			if (m_Spawning)	return;

            // Check end of playing attack animation of character instance
            if (Attacking) CheckAttack();
            
            // The cooldown is decremented every frame, even while an attack blocks, because it is
            // the left operand; with AttackRate 1 a new attack is possible about one second after
            // the last one began.
            if ( ((m_canAttackIn -= Time.deltaTime) > 0) || ( Attacking && WalkStopWhileAttack) )
            {
                return;
            }
            
            if (!CheckPlayerInAttackRange())
            {
                if (!AttackInHomingRange || !CheckHomingObjectInRange())
                {
                    // Without walk stopping, an attack ends as soon as nothing is in range instead
                    // of waiting for its animation.
                    if (!WalkStopWhileAttack)
                    {
                        AttackEnd();
                    }
                    return;
                }
            }
            
            if (!NoAttack)
            {
                Attack();
            }
        }
		
		protected virtual bool CheckPlayerInAttackRange()
        {
            // Returns false without casting when the global optimization flag is set and this AI's
            // raycasts are turned off.
            if ( CGenerals.OptimizedAIRaycasts && !ActivatedRaycasts)
            {
                return false;
            }
            // Cast a ray in the direction the ai is facing, if the player is in front of it and it's close enough, attack
            Vector2 rayOriginPoint = new Vector2(transform.position.x + RaycastOriginOffset.x, transform.position.y + RaycastOriginOffset.y);

            RaycastHit2D raycast = MoreMountains.Tools.MMDebug.RayCast(rayOriginPoint, _direction, AttackDistance, 1 << LayerMask.NameToLayer("Player"), Color.yellow, false);
            
            if (!raycast)
            {
                // A miss resumes walking unless the AI is turning or idle, so this check also
                // drives movement, not just detection.
                if (!m_Turning && !IdleMode)
                {
                    WalkResume();
                }
                return false;
            } 
            
            // Decide how should the ai behave upon spotting player
            if (IdleAttackMode == IdleAttackType.ResumeWalkAttack)
            {
                DeactivateIdleMode();    // Reactivate Walking pathfollow -> start approaching player before attack

                WalkResume();            // Do not stop and ready for attack, simply walk towards player to spot, approach him during encounter
            }
            
            // Set AI to follow player during attack
            if (CanHoming())
            {
                ActivateHoming(raycast.transform.gameObject);
            }
            
            return true;
        }


		/// <summary>
		/// Checks if homing detection collider is in range of ai's attack.
		/// </summary>
		/// <returns><c>true</c>, if there is some homing object in the range, <c>false</c> otherwise.</returns>
		protected bool CheckHomingObjectInRange()
		{
            if (!CanHoming()) return false;

            if (m_HomingObject == null) return false;
            // Failsafe for destroyed homing objects
            
            float xOffset = m_HomingObject.transform.position.x - transform.position.x;
            // Only horizontal distance counts: a homing object at x 12 and this AI at x 5 give an
            // offset of 7, which is in range when AttackDistance is 10, whatever the height
            // difference.
            if (Mathf.Abs(xOffset) < AttackDistance)
            {
                return true;
            }
            return false;
		}

        protected virtual void Attack()
        {
            Attacking = true;

			if ( this.HasParameterAttackTrigger )
			{
				_animator.SetTrigger(CDralaviaAnimationStrings.AttackHash);
                AttackSound();
			}
            m_canAttackIn = AttackRate;
            
            if (WalkStopWhileAttack)
            {
                WalkPause();
            }

			if (MeleeCollider != null)
			{
				MeleeCollider.SetActive(true);
			}
        }

		   protected virtual void AttackSound()
        {
        }

        protected virtual void CheckAttack()
        {
            if (!Attacking) return;
            
            // With no animation name the attack ends at once, and execution then continues into
            // the animation check below.
            if (AttackAnimationName == null || AttackAnimationName == string.Empty)
            {
                AttackEnd();
            }
            
            // Check the animation is playing
            if (!m_AttackingAnimation)
            {
                // The check has two phases: first wait until layer 0 enters the attack state, then
                // end the attack once it leaves it. Testing only for absence would end the attack
                // before the transition starts.
                if (_animator.GetCurrentAnimatorStateInfo(0).IsName(AttackAnimationName))
                {
                    m_AttackingAnimation = true;
                } 
                else
                {
                    return;
                }
            }
            
            if (!_animator.GetCurrentAnimatorStateInfo(0).IsName(AttackAnimationName))
            {
                AttackEnd();
            }
        }

        protected virtual void AttackEnd()
        {
            Attacking = false;
            m_AttackingAnimation = false;

            // Walking resumes only if the player has left the ray and the AI is not in idle mode.
            if (!CheckPlayerInAttackRange())
            {
                if (!IdleMode)
                {
                    WalkResume();
                }
            }

			if (MeleeCollider != null)
			{
				MeleeCollider.SetActive(false);
			}
        }
	}
}
