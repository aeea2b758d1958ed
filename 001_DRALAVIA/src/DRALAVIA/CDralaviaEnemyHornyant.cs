/*
 * Walking attacker that fires a projectile at the player's mid position, with its attack sound and
 * balancing values from its own static-data keys.
 */
using System;
using UnityEngine;

namespace DRALAVIA
{
	/// <summary>
	/// EV: 201,202
	/// </summary>
	[Serializable]
	public class CDralaviaEnemyHornyant : CDralaviaAIAttackWalk
	{
		public MoreMountains.CorgiEngine.Projectile Projectile;
		public Vector2 ProjectileOffset = new Vector2(-0.43f, -0.43f);

		protected override void SetConfigData ()
		{
			SetBalancingDataAP("APEnemyHornyAntGroup");
			SetBalancingDataHP("HPEnemyHornyAnt");
			SetBalancingDataVC("VCEnemyHornyAntGroup");
		}

		/// <summary>
		/// Fires the projectile.
		/// </summary>
		public virtual void FireProjectile()
		{
			Vector3 offset = (Vector3)ProjectileOffset;

			if (GetDirection() == Vector2.left)
			{
				// Facing left mirrors the horizontal offset: the default (-0.43, -0.43) becomes
				// (0.43, -0.43).
				offset.x *= -1;
			}

			Vector3 projectilePos = transform.position + offset;

			// The aim runs from the spawn point to the player and is passed to Initialize without
			// normalizing.
			Vector2 direction = CGenerals.GetPlayerMidPosition() - (Vector2)projectilePos;

			MoreMountains.CorgiEngine.Projectile obj = Instantiate(Projectile, projectilePos, transform.rotation) as MoreMountains.CorgiEngine.Projectile;
			obj.Initialize(this.gameObject, direction, _controller.Speed);
			(obj as MoreMountains.CorgiEngine.SimpleProjectile).Damage = GetBalancingDataProjectile("APEnemyHornyAntProjectile");
		}

		protected override void AttackSound()
		{
			CAudioManager.Instance.PlayAndFadeIn("sfx_eny_ant_attack_00");
		}
	}
}
