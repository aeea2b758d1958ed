// Stands in for the Corgi Engine asset's Projectile.
using UnityEngine;

namespace MoreMountains.CorgiEngine
{
	/// <summary>
	/// Something fired by an owner. On touching a collider of CollisionMask it tells itself
	/// whether that was its owner, something that can take damage, or anything else.
	/// </summary>
	public partial class Projectile : MonoBehaviour
	{
		public float Speed;
		public LayerMask CollisionMask;

		public GameObject Owner { get; protected set; }
		public Vector2 Direction { get; set; }
		public Vector2 InitialVelocity { get; protected set; }

		public virtual void Initialize(GameObject owner, Vector2 direction, Vector2 initialVelocity)
		{
			Owner = owner;
			Direction = direction;
			InitialVelocity = initialVelocity;
		}

		protected virtual void OnTriggerEnter2D(Collider2D collider)
		{
			if ((CollisionMask.value & (1 << collider.gameObject.layer)) == 0)
			{
				return;
			}
			if (collider.gameObject == Owner)
			{
				OnCollideOwner();
				return;
			}
			CanTakeDamage takeDamage = collider.GetComponent(typeof(CanTakeDamage)) as CanTakeDamage;
			if (takeDamage != null)
			{
				OnCollideTakeDamage(collider, takeDamage);
				return;
			}
			OnCollideOther(collider);
		}

		protected virtual void OnCollideOwner()
		{
		}

		protected virtual void OnCollideTakeDamage(Collider2D collider, CanTakeDamage takeDamage)
		{
		}

		protected virtual void OnCollideOther(Collider2D collider)
		{
		}
	}
}
