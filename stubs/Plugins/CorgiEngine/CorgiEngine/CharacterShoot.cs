// Stands in for the Corgi Engine asset's CharacterShoot ability, as the studio forked it.
using UnityEngine;
using DRALAVIA;

namespace MoreMountains.CorgiEngine
{
	/// <summary>
	/// Holds the character's weapon and fires its projectile in the facing direction.
	/// </summary>
	public partial class CharacterShoot : MonoBehaviour
	{
		/// copied into the hand at start; without one, the weapon already among the children is held
		public Weapon InitialWeapon;
		/// where the weapon is held; the character itself when empty
		public Transform WeaponAttachment;

		protected Weapon _weapon;
		protected CDralaviaCharacterBehavior _characterBehavior;
		protected CorgiController _controller;

		protected virtual void Start()
		{
			_characterBehavior = GetComponent<CDralaviaCharacterBehavior>();
			_controller = GetComponent<CorgiController>();
			if (InitialWeapon != null)
			{
				ChangeWeapon(InitialWeapon);
			}
			else
			{
				_weapon = GetComponentInChildren<Weapon>();
			}
		}

		/// <summary>
		/// Replaces the held weapon with a copy of the new one, parented to the character.
		/// </summary>
		public virtual void ChangeWeapon(Weapon newWeapon)
		{
			if (_weapon != null)
			{
				Destroy(_weapon.gameObject);
			}
			Transform attachment = WeaponAttachment != null ? WeaponAttachment : transform;
			_weapon = (Weapon)Instantiate(newWeapon, attachment.position, attachment.rotation);
			_weapon.transform.parent = transform;
		}

		public virtual void ShootOnce()
		{
			if (!_characterBehavior.Permissions.ShootEnabled || _characterBehavior.BehaviorState.IsDead)
			{
				return;
			}
			if (!_characterBehavior.BehaviorState.CanShoot)
			{
				_characterBehavior.BehaviorState.FiringDirection = 3;
				return;
			}
			FireProjectile();
		}

		// DRALAVIA >>>
		/// <summary>
		/// Shooting while airborne; the plain ability shoots the same way as on the ground.
		/// </summary>
		public virtual void FlyShootOnce()
		{
			ShootOnce();
		}
		// DRALAVIA <<<

		protected virtual void FireProjectile()
		{
			if (_weapon.ProjectileFireLocation == null)
			{
				return;
			}
			CreateProjectile(transform.localScale.x > 0 ? Vector2.right : Vector2.left);
		}

		protected virtual void CreateProjectile(Vector2 direction)
		{
			Projectile projectile = (Projectile)Instantiate(_weapon.Projectile, _weapon.ProjectileFireLocation.position, _weapon.ProjectileFireLocation.rotation);
			projectile.Initialize(gameObject, direction, _controller.Speed);
		}
	}
}
