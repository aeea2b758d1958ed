/*
 * Spawns a pickup and a destroy effect the first time it is hit by an instigator on layer 22, then
 * ignores all further hits; SetDestructionNames supplies the four pickup names.
 */
using UnityEngine;

public class CDralaviaDestructibleHyena : DRALAVIA.CDralaviaDestructible
{
    protected override void SetDestructionNames()
    {
        m_nameManaSmall = "HyenaDestructibleManaSmall";
        m_nameManaBig = "HyenaDestructibleManaBig";
        m_nameHeartSmall = "HyenaDestructibleHeartSmall";
        m_nameHeartBig = "HyenaDestructibleHeartBig";
    }

    public override void TakeDamage(int damage, GameObject instigator, MoreMountains.CorgiEngine.DamageType _damageType)
    {
        // Once destroyed, repeat hits do nothing, so only one pickup is ever created.
        if (m_destroyed)
            return;

        // Hits from instigators on any layer other than 22 are ignored entirely.
        if (instigator.gameObject.layer != 22)
            return;

        PlaySound();

        CreatePickup();

        m_destroyed = true;

        enabled = false;

        Deactivate();
    }

    /// <summary>
    /// This override only spawns the effect at the same scale; nothing here hides or destroys the
    /// object itself.
    /// </summary>
    protected override void Deactivate()
    {
        if (DestroyEffect != null)
        {
            GameObject go = (GameObject)Instantiate(DestroyEffect, transform.position, transform.rotation);

            go.transform.localScale = transform.localScale;
        }
    }
}
