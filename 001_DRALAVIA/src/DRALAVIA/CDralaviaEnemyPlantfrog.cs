/*
 * Jumping attacker driven by animation events: Jump resumes walking and adds an upward force,
 * while JumpMoveStop and JumpEnd put it back into idle. JumpEnd restarts a two-second timer. When
 * the timer runs out, Update leaves idle mode and clears the Idle animator flag.
 */
using UnityEngine;

namespace DRALAVIA
{
    [System.Serializable]
    public class CDralaviaEnemyPlantfrog : CDralaviaAIAttackWalk
    {
		public float JumpHeight;
		protected bool m_InitIdleMode;
		protected float m_walkIdleTimer = 2f;

		#region BaseFunctions
		public override void SetHoleDetectionValues()
		{
			if(WalkOnGround)
			{
				HoleDetectionOffset = new Vector3(0f,0f,0f);
				HoleDetectionRaycastLength = 1f;
			}
			else
			{
				// Off the ground, the hole ray starts one unit higher and is twice as long.
				HoleDetectionOffset = new Vector3(0f,1f,0f);
				HoleDetectionRaycastLength = 2f;
			}
		}

		protected override void SetConfigData ()
		{
			SetBalancingDataAP("APEnemyPlantFrogGroup");
			SetBalancingDataHP("HPEnemyPlantFrog");
			SetBalancingDataVC("VCEnemyPlantFrogGroup");
		}

		protected override void Awake()
		{
			base.Awake();
			if(IdleMode)
			{
				m_InitIdleMode = true;
			}
		}

		protected override void Update()
		{
			base.Update();
			if(m_walkIdleTimer > 0f)
			{
				m_walkIdleTimer -= Time.deltaTime;
				if(m_walkIdleTimer <= 0f)
				{
					IdleMode = false;
					_animator.SetBool("Idle",false);
				}
			}
		}

		protected override void CheckAttack()
		{
			if (!Attacking)
			{
				return;
			}
			if (AttackAnimationName == null || AttackAnimationName == string.Empty)
			{
				AttackEnd ();
			}
			if (!m_AttackingAnimation)
			{
				// The attack only counts as animating once the animator reaches the named state.
				// The sound is scheduled at that point, and the attack ends as soon as the state
				// is left.
				if(_animator.GetCurrentAnimatorStateInfo (0).IsName(AttackAnimationName)) 
				{
					Invoke("PlaySound",0.2f);
					m_AttackingAnimation = true;
				}
				else
				{
					return;
				}
			}
			if (!_animator.GetCurrentAnimatorStateInfo (0).IsName(AttackAnimationName)) 
			{
				AttackEnd ();
			}
		}

		public void Jump()
		{
			if(Attacking)
			{
				return;
			}
			WalkResume ();
			if(JumpHeight > 0)
			{
				// v = sqrt(2·h·|g|) reaches height h; for example JumpHeight 2 with gravity -30
				// gives sqrt(120) ≈ 10.95.
				_controller.SetVerticalForce( Mathf.Sqrt( 2f * JumpHeight * Mathf.Abs(_controller.Parameters.Gravity) ) );
			}
		}

		/// <summary>
		/// disable jump input
		/// </summary>
		public void JumpMoveStop()
		{
			IdleMode = true;
			WalkPause ();
		}

		/// <summary>
		/// end jump state
		/// </summary>
		public void JumpEnd()
		{
			IdleMode = true;
			_animator.SetBool("Idle",true);
			m_walkIdleTimer = 2f;
			WalkPause ();
		}
		private void PlaySound()
		{
			CAudioManager.Instance.PlayAndFadeIn("sfx_eny_frog_00");
		}
		#endregion
    }
}
