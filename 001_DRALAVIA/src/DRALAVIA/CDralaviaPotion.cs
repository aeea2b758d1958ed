/*
 * Projectile that deals its configured Damage as Potion damage to the damageable it hits.
 */
using MoreMountains.CorgiEngine;
using UnityEngine;


namespace DRALAVIA
{
	public class CDralaviaPotion: Projectile
	{
		public int Damage;
		protected override void OnCollideTakeDamage(Collider2D collider, CanTakeDamage takeDamage)
		{
			takeDamage.TakeDamage(Damage, gameObject, DamageType.Potion);
		}
	}
}
