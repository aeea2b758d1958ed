// Stands in for the Corgi Engine asset's MeleeWeapon.
using UnityEngine;

namespace MoreMountains.CorgiEngine
{
	/// <summary>
	/// A melee hit zone: the first thing on CollisionMask that can take damage (not the owner)
	/// is hit and the weapon switches itself off.
	/// </summary>
	public partial class MeleeWeapon : MonoBehaviour
	{
		public LayerMask CollisionMask;
		public int Damage;
		public GameObject HitEffect;
		public GameObject Owner;

		protected virtual void OnTriggerEnter2D(Collider2D collider)
		{
			if ((CollisionMask.value & (1 << collider.gameObject.layer)) == 0 || collider.gameObject == Owner)
			{
				return;
			}
			CanTakeDamage takeDamage = collider.GetComponent<CanTakeDamage>();
			if (takeDamage != null)
			{
				OnCollideTakeDamage(collider, takeDamage);
			}
		}

		protected virtual void OnCollideTakeDamage(Collider2D collider, CanTakeDamage takeDamage)
		{
			if (HitEffect != null)
			{
				Instantiate(HitEffect, collider.transform.position, collider.transform.rotation);
			}
			takeDamage.TakeDamage(Damage, gameObject, DamageType.Normal);
			DisableMeleeWeapon();
		}

		protected virtual void DisableMeleeWeapon()
		{
			gameObject.SetActive(false);
		}
	}
}
