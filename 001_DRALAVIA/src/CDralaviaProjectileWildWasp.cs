/*
 * Projectile whose empty TakeDamage override leaves it unaffected by hits.
 */
using UnityEngine;

public class CDralaviaProjectileWildWasp : MoreMountains.CorgiEngine.SimpleProjectile
{
    public override void TakeDamage(int damage, GameObject instigator, MoreMountains.CorgiEngine.DamageType _damageType)
    {
    }
}
