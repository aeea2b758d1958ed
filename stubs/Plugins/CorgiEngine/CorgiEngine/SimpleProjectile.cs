// Stands in for the Corgi Engine asset's SimpleProjectile, with the studio's additions to it.
using UnityEngine;
using DRALAVIA;

namespace MoreMountains.CorgiEngine
{
	/// <summary>
	/// Flies straight along Direction until its time is up or it leaves the screen; it damages
	/// what it hits and is destroyed by any hit, including damage it takes.
	/// </summary>
	public partial class SimpleProjectile : Projectile, CanTakeDamage
	{
		public int Damage;
		public GameObject DestroyedEffect;
		public float TimeToLive = 5f;
		// DRALAVIA >>>
		public bool OnScreenCheck = true;
		/// off: hitting the player deals no damage
		public bool PlayerDamageAllowed = true;
		public CDralaviaBow.ArrowType m_type;
		// DRALAVIA <<<

		protected virtual void Awake()
		{
		}

		protected virtual void Update()
		{
			if ((TimeToLive -= Time.deltaTime) <= 0f || (OnScreenCheck && !IsOnScreen()))
			{
				DestroyProjectile();
				return;
			}
			transform.Translate(Direction * ((Mathf.Abs(InitialVelocity.x) + Speed) * Time.deltaTime), Space.World);
		}

		public virtual bool IsOnScreen()
		{
			return CGenerals.IsOnScreen(transform);
		}

		public virtual void TakeDamage(int damage, GameObject instigator, DamageType _damageType)
		{
			DestroyProjectile();
		}

		protected override void OnCollideOther(Collider2D collider)
		{
			DestroyProjectile();
		}

		protected override void OnCollideTakeDamage(Collider2D collider, CanTakeDamage takeDamage)
		{
			if (PlayerDamageAllowed || collider.GetComponent<CharacterBehavior>() == null)
			{
				takeDamage.TakeDamage(Damage, gameObject, DamageType.Normal);
			}
			DestroyProjectile();
		}

		protected virtual void DestroyProjectile()
		{
			if (DestroyedEffect != null)
			{
				Instantiate(DestroyedEffect, transform.position, transform.rotation);
			}
			Destroy(gameObject);
		}
	}
}
