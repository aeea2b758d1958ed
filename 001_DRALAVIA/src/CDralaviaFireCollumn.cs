/*
 * Runs the base class's trigger handling, then destroys the game object of any SimpleProjectile
 * entering this trigger.
 */
using DRALAVIA;
using MoreMountains.CorgiEngine;
using UnityEngine;

public class CDralaviaFireCollumn : CDralaviaItemWaterfall
{
    protected override void OnTriggerEnter2D(Collider2D _collision)
    {
        base.OnTriggerEnter2D(_collision);

        SimpleProjectile projectile = _collision.GetComponent<SimpleProjectile>();
        if (projectile)
            Destroy(projectile.gameObject);
    }
}
