/*
 * A breakable window that swaps between intact and destroyed visuals. It starts intact, breaks
 * only on melee hits, and brings its visuals back in line when a saved state is restored.
 */
using UnityEngine;

using MoreMountains.Tools;
using MoreMountains.CorgiEngine;

namespace DRALAVIA
{
	public class CDralaviaItemWindowGlass : CDralaviaDestroyItem
	{
		public GameObject WindowNormal;
		public GameObject WindowDestroyed;

		#region Unity
		protected override void Awake()
		{
			base.Awake();
			SetWindowState(false);
		}
		#endregion

		#region CDralaviaLandscapeItem
		public override void TakeDamage(int damage, GameObject instigator, DamageType _damageType)
		{
			if (m_destroyed)
				return;

			// Hits whose instigator has no MeleeWeapon are ignored, so only melee attacks can
			// break the glass.
			MeleeWeapon weapon = instigator.GetComponent<MeleeWeapon>();
			if (weapon == null)
				return;

			SetWindowState(true);
			base.TakeDamage(damage, instigator, _damageType);
		}
		#endregion

		protected void SetWindowState(bool _destroyed)
		{
			if (WindowDestroyed)
			{
				WindowDestroyed.SetActive(_destroyed);
			}

			if (WindowNormal)
			{
				WindowNormal.SetActive(!_destroyed);
			}
		}

		/// <summary>
		/// Replaces the base deactivation with a particle effect, scaled like the window, plus a
		/// glass sound. Both happen only when DestroyEffect is set.
		/// </summary>
		protected override void Deactivate()
		{
			if (DestroyEffect != null)
			{
				GameObject particles = (GameObject)Instantiate(DestroyEffect, transform.position, transform.rotation);
				particles.transform.localScale = transform.localScale;
				CAudioManager.Instance.PlayAndFadeIn("sfx_dst_glass_00", PlayType.eAll, 0f);
			}
		}
		public override void ResetToState(CDralaviaObjectState State)
		{
			base.ResetToState(State);
			SetWindowState(m_destroyed);
		}
	}
}
