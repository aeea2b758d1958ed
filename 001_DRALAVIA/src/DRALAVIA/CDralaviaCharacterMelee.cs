/*
 * Runs melee attacks on two timers. Melee() opens the melee collider for MeleeAttackDuration (0.05
 * s from Start) and pauses actions on the ground, and MeleeEnd closes it and resumes actions 0.3 s
 * later. Separately, MeleeAnimationStart arms tracking that Update drives from the Animator's
 * layer-0 state. Update waits for an attack state to appear; once no attack state plays anymore,
 * it starts MeleeAnimationEnd and, for a grounded stomp, plays a sound, a screen shake and an
 * impact effect. Collisions between layers 9 and 13 are ignored for stomp and spin attacks and
 * restored after MeleeIgnoreColliderDuration.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MoreMountains.Tools;
using MoreMountains.CorgiEngine;

namespace DRALAVIA
{
	public class CDralaviaCharacterMelee : CharacterMelee
	{
		/// <summary>
		/// Prefab spawned as a child on the first stomp landing and reactivated on later ones.
		/// </summary>
		public GameObject StompAttackEffect;
		/// <summary>
		/// Delay after an attack animation ends before layer collisions are restored.
		/// </summary>
		public float MeleeIgnoreColliderDuration = 0.05f;

		protected float m_AttackDistance;
		protected Animator m_animator;
		/// <summary>
		/// Set by MeleeAnimationStart; Update does nothing while it is false.
		/// </summary>
		protected bool m_MeleeActive;
		/// <summary>
		/// False while waiting for the attack state to start playing, and true once it has been
		/// seen.
		/// </summary>
		protected bool m_MeleeAnimation;
		protected CDralaviaMeleeWeapon.MeleeType m_MeleeAnimationType;
		/// <summary>
		/// True while the observed attack is a stomp; IsStompAttack reads it.
		/// </summary>
		protected bool m_MeleeStomp;
		protected CorgiController m_controller;
		private CAutoDestruct m_StompAttackEffect;

		protected override void Start()
		{
			base.Start();
			// Overrides any inspector value, so the collider window is 0.05 seconds after start.
			MeleeAttackDuration = 0.05f;
			m_animator = GetComponent<Animator>();
			m_controller = GetComponent<CorgiController>();
		}

		protected void Update()
		{
			if (m_MeleeActive)
			{
				// Waiting phase: tracking starts only once an attack state is actually playing, so
				// the frames before the transition don't end the attack at once.
				if (!m_MeleeAnimation)
				{
					if (IsCurrentAnimation(CDralaviaMeleeWeapon.MeleeType.Normal) ||
						IsCurrentAnimation(CDralaviaMeleeWeapon.MeleeType.Slash) ||
						IsCurrentAnimation(CDralaviaMeleeWeapon.MeleeType.Roundhouse) ||
						IsCurrentAnimation(CDralaviaMeleeWeapon.MeleeType.StompAttack) ||
						IsCurrentAnimation(CDralaviaMeleeWeapon.MeleeType.SpinAttack) ||
						IsCurrentAnimation(CDralaviaMeleeWeapon.MeleeType.PirouetteAttack) ||
						IsCurrentAnimation(CDralaviaMeleeWeapon.MeleeType.DuckAttack))
					{
						m_MeleeAnimation = true;
						m_MeleeStomp = IsCurrentAnimation(CDralaviaMeleeWeapon.MeleeType.StompAttack);
					}
				}
				else
				{	
					// end stomp collider right before hitting ground
					if (m_MeleeStomp && !m_controller.State.IsGrounded && !IsCurrentAnimation(CDralaviaMeleeWeapon.MeleeType.StompAttack))
					{	
						// Clearing the stomp flag here means the effects below fire only if the
						// stomp state ends while grounded.
						m_MeleeActive = false;
						m_MeleeStomp = false;
					}

					// stop and destroy collider on the end of fox animation
					if (!IsCurrentAnimation(CDralaviaMeleeWeapon.MeleeType.Normal) && 
						!IsCurrentAnimation(CDralaviaMeleeWeapon.MeleeType.Slash) && 
						!IsCurrentAnimation(CDralaviaMeleeWeapon.MeleeType.Roundhouse) &&
						!IsCurrentAnimation(CDralaviaMeleeWeapon.MeleeType.StompAttack) &&
						!IsCurrentAnimation(CDralaviaMeleeWeapon.MeleeType.SpinAttack) &&
						!IsCurrentAnimation(CDralaviaMeleeWeapon.MeleeType.PirouetteAttack) &&
						!IsCurrentAnimation(CDralaviaMeleeWeapon.MeleeType.DuckAttack))
					{
						m_MeleeActive = false;
						// This coroutine restores collisions after its delay; nothing here
						// restores them.
						StartCoroutine(MeleeAnimationEnd());

						// if stomp animation and player hits ground, add some cool effects
						if (m_MeleeStomp)
						{
							CAudioManager.Instance.PlayAndFadeIn("sfx_ply_melee_stomp_hit_00");
							CDralaviaCameraManager.Instance.StartScreenShake();
							m_MeleeStomp = false;
							// The cached effect is reused; if the spawned prefab has no
							// CAutoDestruct, a new one is instantiated each time.
							if (!m_StompAttackEffect)
							{
								GameObject go = Object.Instantiate(StompAttackEffect, transform);
								go.transform.localPosition = Vector3.zero;
								m_StompAttackEffect = go.GetComponent<CAutoDestruct>();
							}
							else
							{
								 m_StompAttackEffect.gameObject.SetActive(true);
							}
						}
					}
				}
			}
		}

		private bool IsCurrentAnimation(CDralaviaMeleeWeapon.MeleeType _meleeType)
		{
			// Normal, Slash and Roundhouse all map to the same slash states, so they can't be told
			// apart here. Each type accepts four colour variants of its state on layer 0, and any
			// other type returns false.
			if (_meleeType == CDralaviaMeleeWeapon.MeleeType.Normal ||
			   _meleeType == CDralaviaMeleeWeapon.MeleeType.Slash ||
			   _meleeType == CDralaviaMeleeWeapon.MeleeType.Roundhouse)
			{
				return m_animator.GetCurrentAnimatorStateInfo(0).IsName("Fox_slash") ||
					   m_animator.GetCurrentAnimatorStateInfo(0).IsName("Fox_slash_green") ||
					   m_animator.GetCurrentAnimatorStateInfo(0).IsName("Fox_slash_yellow") ||
					   m_animator.GetCurrentAnimatorStateInfo(0).IsName("Fox_slash_red");
			}
			else if (_meleeType == CDralaviaMeleeWeapon.MeleeType.DuckAttack)
			{
				return m_animator.GetCurrentAnimatorStateInfo(0).IsName("Fox_duckslash") ||
					   m_animator.GetCurrentAnimatorStateInfo(0).IsName("Fox_duckslash_green") ||
					   m_animator.GetCurrentAnimatorStateInfo(0).IsName("Fox_duckslash_yellow") ||
					   m_animator.GetCurrentAnimatorStateInfo(0).IsName("Fox_duckslash_red");
			}
			else if (_meleeType == CDralaviaMeleeWeapon.MeleeType.PirouetteAttack)
			{
				return m_animator.GetCurrentAnimatorStateInfo(0).IsName("Fox_jumpslashbasic") ||
					   m_animator.GetCurrentAnimatorStateInfo(0).IsName("Fox_jumpslashbasic_green") ||
					   m_animator.GetCurrentAnimatorStateInfo(0).IsName("Fox_jumpslashbasic_yellow") ||
					   m_animator.GetCurrentAnimatorStateInfo(0).IsName("Fox_jumpslashbasic_red");
			}
			else if (_meleeType == CDralaviaMeleeWeapon.MeleeType.SpinAttack)
			{
				return m_animator.GetCurrentAnimatorStateInfo(0).IsName("Fox_jumpslash") ||
					   m_animator.GetCurrentAnimatorStateInfo(0).IsName("Fox_jumpslash_green") ||
					   m_animator.GetCurrentAnimatorStateInfo(0).IsName("Fox_jumpslash_yellow") ||
					   m_animator.GetCurrentAnimatorStateInfo(0).IsName("Fox_jumpslash_red");
			}
			else if (_meleeType == CDralaviaMeleeWeapon.MeleeType.StompAttack)
			{
				return m_animator.GetCurrentAnimatorStateInfo(0).IsName("Fox_stomp") ||
					   m_animator.GetCurrentAnimatorStateInfo(0).IsName("Fox_stomp_green") ||
					   m_animator.GetCurrentAnimatorStateInfo(0).IsName("Fox_stomp_yellow") ||
					   m_animator.GetCurrentAnimatorStateInfo(0).IsName("Fox_stomp_red");
			}

			return false;
		}

		/// <summary>
		/// Triggers a melee attack.
		/// </summary>
		public override void Melee()
		{					
			// The checks run in order: permission, death, free movement, then CanMelee; failing
			// any one of them does nothing.
			if (!_characterBehavior.Permissions.MeleeAttackEnabled)
			{
				return;
			}

			if (_characterBehavior.BehaviorState.IsDead)
			{
				return;
			}

			if (!_characterBehavior.BehaviorState.CanMoveFreely)
			{
				return;
			}

			if (_characterBehavior.BehaviorState.CanMelee)
			{
				MeleeAnimationStart(CDralaviaMeleeWeapon.MeleeType.Normal);

				// Grounded attacks pause actions; airborne ones only mark the attack as done.
				if (!_characterBehavior.BehaviorState.Jumping && !_characterBehavior.BehaviorState.DoubleJumping)
				{
					(_characterBehavior as CDralaviaCharacterBehavior).ActionPause(CDralaviaCharacterBehavior.ActionType.Attack);
				}
				else
				{
					_characterBehavior.BehaviorState.MeleeAttackDone = true;
				}
				_characterBehavior.BehaviorState.MeleeAttacking = true;

				if (MeleeCollider != null)
				{
					MeleeCollider.SetActive(true);
				}

				StartCoroutine(MeleeEnd());
			}
		}

		/// <summary>
		/// Handle the melee attack over time.
		/// </summary>
		/// <returns>The end.</returns>
		protected override IEnumerator MeleeEnd()
		{
			// The resume below is scheduled on both the grounded and the airborne paths.
			yield return new WaitForSeconds(MeleeAttackDuration);

			if (MeleeCollider != null)
			{
				MeleeCollider.SetActive(false);
			}

			_characterBehavior.BehaviorState.MeleeAttacking = false;

			StartCoroutine((_characterBehavior as CDralaviaCharacterBehavior).ActionResumeDelayed(CDralaviaCharacterBehavior.ActionType.Attack, 0.3f));
		}

		public void MeleeAnimationStart(CDralaviaMeleeWeapon.MeleeType _type)
		{
			// Resetting m_MeleeAnimation makes Update wait for the new attack's state before
			// tracking its end.
			m_MeleeActive = true;
			m_MeleeAnimation = false;
			m_MeleeAnimationType = _type;
			// For stomp and spin the 9/13 layer pair is ignored. Other types re-enable it only
			// while the character is vulnerable; otherwise the setting is left as it is.
			if (m_MeleeAnimationType == CDralaviaMeleeWeapon.MeleeType.StompAttack ||
				m_MeleeAnimationType == CDralaviaMeleeWeapon.MeleeType.SpinAttack)
			{
				// set no collisions between melee collider and colliders near the ground (that fox can stomp)
				Physics2D.IgnoreLayerCollision(9, 13, true);
			}
			else if((_characterBehavior as CDralaviaCharacterBehavior).IsVulnerable())
			{
				// enable collision in default behaviour mode
				Physics2D.IgnoreLayerCollision(9, 13, false);
			}
		}

		public IEnumerator MeleeAnimationEnd()
		{			
			// Uses the type stored by the last MeleeAnimationStart, so overlapping attacks restore
			// collisions according to the latest one.
			yield return new WaitForSeconds(MeleeIgnoreColliderDuration);

			m_MeleeActive = false;
			m_MeleeAnimation = false;
			if (m_MeleeAnimationType == CDralaviaMeleeWeapon.MeleeType.StompAttack ||
				m_MeleeAnimationType == CDralaviaMeleeWeapon.MeleeType.SpinAttack)
			{
				// set collisions back on
				Physics2D.IgnoreLayerCollision(9, 13, false);
			}
			else if ((_characterBehavior as CDralaviaCharacterBehavior).IsVulnerable())
			{
				// switch back to vulnerable behaviour mode
				Physics2D.IgnoreLayerCollision(9, 13, false);
			}
		}

		public bool IsStompAttack()
		{
			// True only from detecting a stomp state until it ends or is cut short in the air.
			return (m_MeleeStomp && m_MeleeActive);
		}
	}
}
