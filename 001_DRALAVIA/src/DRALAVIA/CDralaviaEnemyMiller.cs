/*
 * Enemy with two types: the walk type runs its update, and the attack type starts with its update
 * switched off. Awake and every Reinit set this again. Attack range is judged on horizontal
 * distance alone. The feather is thrown by FireProjectile, aimed at the player from an offset that
 * is mirrored by facing. The attack sound schedules a grab sound 1.5 seconds later.
 */
using UnityEngine;
using MoreMountains.CorgiEngine;

namespace DRALAVIA
{
    public class CDralaviaEnemyMiller : CDralaviaAIAttackWalk
    {
		public EMillerType MillerType;					// miller types, looks different, different gameobjects, bow active in attack type, NPC not deadly enemy in walk type
		public Projectile Projectile;					// feather projectile, in this case reinit feather
		public Vector2 ProjectileOffset;                  // x,y offset to spawn projectile
		public enum EMillerType
		{
			Walk,
			Attack,
		}
		#region BaseFunctions

		public override bool CanSpawn()
		{
			return false;
		}

		protected override void SetConfigData ()
		{
			SetBalancingDataAP("APEnemyMillerGroup");
			SetBalancingDataHP("HPEnemyMiller");
			SetBalancingDataVC("VCEnemyMillerGroup");
		}

		protected override void Awake() 
		{
			base.Awake();
			SetStartValues();
		}

		public override void Reinit(bool _reset)
		{
			base.Reinit(_reset);
			SetStartValues();
		}

		protected void SetStartValues()
		{
			if(MillerType == EMillerType.Walk)
			{
				ChangeActiveUpdate(true);
			}
			else
			{
				ChangeActiveUpdate(false);
			}
		}

		protected override bool CheckPlayerInAttackRange()
		{
			// check player pos x
			float distAxe = CDralaviaGameManager.GetInstance().Player.transform.position.x - transform.position.x;
			// Example: with AttackDistance 3 and the player 2.5 units to the left, |-2.5| < 3, so
			// the player is in range whatever the height difference.
			if(Mathf.Abs(distAxe) < AttackDistance)
			{
				return true;
			}
			return false;
		}
		protected void CheckDirection()
		{
			float playerPosX = CDralaviaGameManager.GetInstance().Player.transform.position.x;
			// The 0.1 margin keeps the miller from turning when the player is almost directly
			// above or below.
			if ((playerPosX - transform.position.x) > 0.1f && _direction.x < 0)
			{
				ChangeDirectionManual(false);
			}
			else if ((playerPosX - transform.position.x) < -0.1f && _direction.x > 0)
			{
				ChangeDirectionManual(false);
			}
		}

		// ATTACK
		protected override void Attack ()
		{
			base.Attack();
		}
		/// <summary>
		/// function to throw a feather - called by miller attack animation event
		/// </summary>
		public void FireProjectile()
		{
			if(Projectile != null)
			{
				Vector3 tempProjOffset = ProjectileOffset;
				if(GetDirection() == Vector2.right)
				{
					// The offset applies as authored when not facing right and is mirrored in x
					// when facing right.
					tempProjOffset.x *= -1;
				}
				var projPlaned = Instantiate(Projectile, transform.position + tempProjOffset, Projectile.transform.rotation);
				// The aim is the normalized vector from the miller to the player at the moment of
				// the throw.
				projPlaned.Initialize(gameObject,(CDralaviaGameManager.GetInstance().Player.transform.position - transform.position).normalized, _controller.Speed);
				CAudioManager.Instance.PlayAndFadeIn("sfx_eny_miller_throw_00");
				(projPlaned as SimpleProjectile).Damage = GetBalancingDataProjectile("APEnemyMillerProjectile");
			}
		}

		protected override void Update()
		{
			base.Update ();
			if(m_Attacking)
			{
				CheckPlayerInAttackRange();
			}
		}

		protected override void AttackSound()
		{
			CAudioManager.Instance.PlayAndFadeIn("sfx_eny_miller_start_00");
			// Invoke calls GrabSound by name, so renaming that method stops the delayed sound.
			Invoke("GrabSound",1.5f);
		}

		private void GrabSound()
		{
			CAudioManager.Instance.PlayAndFadeIn("sfx_eny_miller_grab_00");
		}

		#endregion
    }
}
