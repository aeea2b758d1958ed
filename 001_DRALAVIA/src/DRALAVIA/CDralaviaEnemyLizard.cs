/*
 * Walking attacker that picks one of two attack animations at random, schedules the matching
 * shield or sword sound, and keeps turning to face the player. Every frame it also gives the
 * animator a walk-left flag, derived from horizontal speed and sprite flip. It starts
 * invulnerable, and its homing is restricted to its path range; SetVulnerable toggles
 * vulnerability.
 */
using UnityEngine;
using MoreMountains.Tools;

namespace DRALAVIA
{
	/// <summary>
	/// walk in defined restriction area, attack if player comes in these area, else return to rest position
	/// </summary>
    public class CDralaviaEnemyLizard : CDralaviaAIAttackWalk
    {
		public string AttackAnimationNameA = string.Empty;
		public string AttackAnimationNameB = string.Empty;
		private int m_currentAttackType;
		private bool HasParameterAttackType;
		private bool HasParameterWalkLeft;
		/// <summary>
		/// Dead zone: the lizard only turns once the player is at least 0.75 units away
		/// horizontally, which stops it flipping back and forth while the player is right next to
		/// it.
		/// </summary>
		private float TextureOrientationMinDistToChangeDirection = 0.75f;		// min dist to player before change direction

		#region BaseFunctions
		protected override void Awake ()
		{
			base.Awake ();
			HasParameterAttackType = _animator.HasParameterOfType("AttackType",AnimatorControllerParameterType.Int);
			HasParameterWalkLeft = _animator.HasParameterOfType("WalkLeft",AnimatorControllerParameterType.Bool);
		}

		protected override void SetConfigData ()
		{
			SetBalancingDataAP("APEnemyLizardAGroup");
			SetBalancingDataHP("HPEnemyLizardA");
			SetBalancingDataVC("VCEnemyLizardAGroup");
			vulnerable = false;
			m_HomingRestrictedToPathRange = true;
		}
		protected override void Attack ()
		{
			// attack type
			m_currentAttackType = Random.Range(0,2);									// two attack types available
			if(m_currentAttackType == 0)
			{
				AttackAnimationName = AttackAnimationNameA;
				// Invoke calls the method by name, so AttackSounds must keep this name. It reads
				// m_currentAttackType when it fires, after the delay.
				Invoke("AttackSounds",0.7f);
			}
			else if(m_currentAttackType == 1)
			{
				AttackAnimationName = AttackAnimationNameB;
				Invoke("AttackSounds",0.5f);
			}
			if(HasParameterAttackType)
			{
				CAudioManager.Instance.PlayAndFadeIn("sfx_eny_lizard_scream_00");
				_animator.SetInteger(CDralaviaAnimationStrings.AttackTypeHash,m_currentAttackType);
			}
			base.Attack();
		}
		private void AttackSounds()
		{
			if(m_currentAttackType == 0)
			{
				CAudioManager.Instance.PlayAndFadeIn("sfx_eny_lizard_shield_00");
			}
			else if(m_currentAttackType == 1)
			{
				CAudioManager.Instance.PlayAndFadeIn("sfx_eny_lizard_sword_00");
			}
		}

		protected override void AttackEnd()
		{
			base.AttackEnd();
		}

		protected override void Update ()
		{
			base.Update ();
			bool walkLeftFlip = _controller.Speed.x <= 0;
			if(transform.localScale.x < 0f)
			{
				// A negative x scale mirrors the sprite, so the flag is inverted; for example
				// speed.x = 2 gives false, which the flip turns into true.
				walkLeftFlip = !walkLeftFlip;
			}
			if(HasParameterWalkLeft)
			{
				_animator.SetBool(CDralaviaAnimationStrings.WalkLeftHash,walkLeftFlip);
			}
			CheckTextureOrientation();
		}
		protected void CheckTextureOrientation()
		{
			float playerPosX = CDralaviaGameManager.GetInstance().Player.transform.position.x;
			float deltaPosX = playerPosX - transform.position.x;
			if(Mathf.Abs(deltaPosX) < TextureOrientationMinDistToChangeDirection)
			{
				return;
			}
			if(playerPosX > transform.position.x)
			{
				if(transform.localScale.x > 0f)
				{
					ChangeDirection (false,true);
				}
			}
			else if(playerPosX < transform.position.x)
			{
				if(transform.localScale.x < 0f)
				{
					ChangeDirection (false,true);
				}
			}
		}

		public void SetVulnerable(bool _active)
		{
			vulnerable = _active;
		}
		#endregion



    }
}
