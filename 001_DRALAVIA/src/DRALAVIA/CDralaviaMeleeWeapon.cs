/*
 * Melee hitbox that re-reads its damage from the game manager each time it is enabled, when it
 * also plays the sound for its attack type. On hitting something damageable it spawns the hit
 * effect, deals Normal damage and calls DisableMeleeWeapon. Pirouette, spin and stomp attacks then
 * knock the player back off a surviving enemy, and a stomp kill triggers an achievement check.
 */
using UnityEngine;
using MoreMountains.Tools;
using MoreMountains.CorgiEngine;

namespace DRALAVIA
{
	public class CDralaviaMeleeWeapon : MeleeWeapon
	{
		public enum MeleeType
		{
			Normal,
			PirouetteAttack,
			SpinAttack,
			DuckAttack,
			StompAttack,
			Roundhouse,
			Slash
		}
		
		public MeleeType Type = MeleeType.Normal;
		
		private void Awake()
		{
			
		}
		
		private void OnEnable()
		{
			Damage = CDralaviaGameManager.GetInstance().BayonetDamage;
			
			if (CAudioManager.Instance != null)
			{
				switch (this.Type)
				{
					case MeleeType.PirouetteAttack:
						CAudioManager.Instance.PlayAndFadeIn("sfx_ply_melee_jump_00", PlayType.OneShot);
						break;
					case MeleeType.SpinAttack:
						CAudioManager.Instance.PlayAndFadeIn("sfx_ply_melee_spin_00", PlayType.OneShot);
						break;
					case MeleeType.DuckAttack:
						CAudioManager.Instance.PlayAndFadeIn("sfx_ply_melee_duck_00", PlayType.OneShot);
						break;
					case MeleeType.StompAttack:
						CAudioManager.Instance.PlayAndFadeIn("sfx_ply_melee_stomp_00", PlayType.OneShot);
						break;
					case MeleeType.Roundhouse:
						CAudioManager.Instance.PlayAndFadeIn("sfx_ply_melee_roundhouse_slash_00", PlayType.OneShot);
						break;
					case MeleeType.Slash:
						CAudioManager.Instance.PlayAndFadeIn("sfx_ply_melee_upward_slash_00", PlayType.OneShot);
						break;
					// Normal has no sound of its own and ends up here.
					default:
						break;
				}
			}
		}
		
		protected override void OnCollideTakeDamage(Collider2D collider, CanTakeDamage takeDamage)
		{
			if (HitEffect != null)
			{
				Instantiate(HitEffect, collider.transform.position, collider.transform.rotation);
			}
						
			takeDamage.TakeDamage(Damage, gameObject, DamageType.Normal);
			
			DisableMeleeWeapon();
			
			// if the attack is a Duckattack the player isn't knockbacked
			if (Type != MeleeType.DuckAttack && Type != MeleeType.Normal && Type != MeleeType.Slash && Type != MeleeType.Roundhouse && takeDamage.GetType() == typeof(CDralaviaHealthEnemy) && (takeDamage as CDralaviaHealthEnemy).CurrentHealth > 0)
			{
				// Reached only when the target's exact type is CDralaviaHealthEnemy, since GetType
				// equality rejects subclasses, and that enemy still has health left.
				CorgiController player = CDralaviaGameManager.GetInstance().Player.GetComponent<CorgiController>();

				// Pushes the player away from the hit collider's position using three knockback
				// values from static data.
				GiveDamageToPlayer.SetCollisionForce(collider.transform.position, player, CStaticDataManager.Instance.GetFloat("PlayerMeleeKnockbackX"), CStaticDataManager.Instance.GetFloat("PlayerMeleeKnockbackXUp"), CStaticDataManager.Instance.GetFloat("PlayerMeleeKnockbackXDown"));
			}
			
			// The same exact-type check applies, so only a CDralaviaHealthEnemy brought to zero
			// health or below counts.
			if(Type == MeleeType.StompAttack && takeDamage.GetType() == typeof(CDralaviaHealthEnemy) && (takeDamage as CDralaviaHealthEnemy).CurrentHealth <= 0)
			{
				CDralaviaAchievementManager.Instance.CheckAchievements(CDralaviaAchievementManager.Achievements.DeathFromAbove);
			}
		}
	}
}
