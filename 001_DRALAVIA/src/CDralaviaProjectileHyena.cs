/*
 * Energy-wave projectile that plays its sound on Start and ignores damage; with m_checkOnScreen
 * cleared, it reports itself on screen wherever it is.
 */
using UnityEngine;

public class CDralaviaProjectileHyena : MoreMountains.CorgiEngine.SimpleProjectile
{
    public bool m_checkOnScreen = true;

    public override bool IsOnScreen()
    {
        if (m_checkOnScreen)
        {
            return DRALAVIA.CGenerals.IsOnScreen(transform);
        }
        return true;
    }

    public override void TakeDamage(int damage, GameObject instigator, MoreMountains.CorgiEngine.DamageType _damageType)
    {
    }

    void Start()
    {
        CAudioManager.Instance.PlayAndFadeIn("sfx_boss_hyena_energy_wave_00");
    }
}
