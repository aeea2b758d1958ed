/*
 * Flying enemy that fires a projectile from an offset toward the target and fires an attack
 * trigger if the animator has one. Start turns off the controller's raycasting and caches whether
 * the Attack trigger exists. Reinit is skipped while a start animation still waits to be
 * triggered, and a reset also resets the path movement.
 */
using UnityEngine;
using MoreMountains.CorgiEngine;

namespace DRALAVIA
{
    [System.Serializable]
	public class CDralaviaEnemyLeavesbat : CDralaviaAIAttackFlight
    {
		public Vector2 ProjectileOffset;

		#region BaseFunctions

		protected override void SetConfigData ()
		{
			SetBalancingDataAP("APEnemyLeavesBatAGroup");
			SetBalancingDataHP("HPEnemyLeavesBatA");
			SetBalancingDataVC("VCEnemyLeavesBatAGroup");
		}

		public override bool CanSpawn()
		{
			return true;
		}

		public override bool CanEndIdle()
		{
			return true;
		}

		// ATTACK
		protected override void Start()
		{
			base.Start ();
			_controller.ActiceRaycast = false;
			HasParameterAttackTrigger = _animator.HasParameter("Attack");
		}
		protected override void Attack (Vector2 _target,Vector2 _start)
		{
			if(Projectile != null)
			{
				var projPlaned = Instantiate(Projectile, transform.position + (Vector3)ProjectileOffset, transform.rotation);
				// The direction is the unit vector from the bat to the target, so it does not
				// depend on distance; the bat's current controller speed is passed along.
				projPlaned.Initialize(gameObject,(_target - (Vector2)transform.position).normalized, _controller.Speed);
				(projPlaned as SimpleProjectile).Damage = GetBalancingDataProjectile("APEnemyLeavesBatAProjectile");
			}

			// ANIMATION
			if(HasParameterAttackTrigger)
			{
				_animator.SetTrigger(CDralaviaAnimationStrings.AttackHash);
			}
		}

		public override void Init()
		{
			base.Init ();
		}

		public override void Reinit(bool _reset)
		{
			if(AnimationStart)
			{
				if(AnimationStart.WaitForEvent || (AnimationStart.EndIdle && IdleMode))
				{
					if(!AnimationStart.IsTriggered)
					{
						return;
					}
				}
			}
			base.Reinit(_reset);
			if(_reset)
			{
				m_PathMovementScript.Reset();
			}
		}

		public override void DeactivateIdleMode()
		{
			base.DeactivateIdleMode ();
			WalkResume ();
		}


		public override bool IsAnimationStartLogicAllowed(CDralaviaAnimationStart _aniStartScript)
		{
			// While spawning, the start animation logic is refused unless that animation hides the
			// sprite.
			if(DoSpawn && !_aniStartScript.HideSprite)
			{
				return false;
			}
			return true;
		}
		#endregion
    }
}
