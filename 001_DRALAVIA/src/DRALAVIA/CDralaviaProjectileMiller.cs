/*
 * Simple projectile that cannot damage the player, set after base Awake.
 */
using MoreMountains.CorgiEngine;
using UnityEngine;

namespace DRALAVIA
{
	public class CDralaviaProjectileMiller : SimpleProjectile
    {
		protected override void Awake()
        {
			base.Awake();
			PlayerDamageAllowed = false;
		}

	}

}
