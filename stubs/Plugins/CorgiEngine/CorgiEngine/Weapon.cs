// Stands in for the Corgi Engine asset's Weapon.
using UnityEngine;

namespace MoreMountains.CorgiEngine
{
	/// <summary>
	/// A gun: the projectile it fires, from where, and its muzzle and shell particles.
	/// </summary>
	public partial class Weapon : MonoBehaviour
	{
		public Projectile Projectile;
		public float FireRate;
		public Transform ProjectileFireLocation;
		public ParticleSystem GunFlames;
		public ParticleSystem GunShells;

		protected virtual void Start()
		{
			SetGunFlamesEmission(false);
			SetGunShellsEmission(false);
		}

		public virtual void SetGunFlamesEmission(bool state)
		{
			ParticleSystem.EmissionModule emission = GunFlames.emission;
			emission.enabled = state;
		}

		public virtual void SetGunShellsEmission(bool state)
		{
			ParticleSystem.EmissionModule emission = GunShells.emission;
			emission.enabled = state;
		}
	}
}
