/*
 * Simple projectile with the on-screen check and player damage turned off after base Awake runs.
 */
using MoreMountains.CorgiEngine;
using UnityEngine;

namespace DRALAVIA
{
	public class CDralaviaProjectileDeerHunter : SimpleProjectile
    {
		protected override void Awake()
        {
			base.Awake();
			OnScreenCheck = false;
			PlayerDamageAllowed = false;
		}

	}

}
