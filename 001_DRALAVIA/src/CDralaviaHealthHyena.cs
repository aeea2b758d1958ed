/*
 * Hyena boss health where hits count toward a rush and toward death. While damage is locked,
 * weapon hits only lower m_curHits and play the invulnerable sound. DoRush reports when that count
 * is used up, and ResetRush and SetRush refill or empty it. While damage is allowed, health
 * drained to zero or an accepted potion runs GetDamage. That lowers m_hitsToDie and tells the
 * hyena enemy it was hurt.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MoreMountains.CorgiEngine;
using DRALAVIA;

public class CDralaviaHealthHyena : CDralaviaHealthBoss
{
    /// <summary>
    /// Starts at 0, so DoRush is true until ResetRush is called.
    /// </summary>
    private int m_curHits;

    public int m_hitsToRush = 3;

    public override void TakeDamage(int damage, GameObject instigator, DamageType _damageType)
    {
        SimpleProjectile projectile = instigator.GetComponent<SimpleProjectile>();

        MeleeWeapon meleeWeapon = instigator.GetComponent<MeleeWeapon>();

        CDralaviaPotion potion = instigator.GetComponent<CDralaviaPotion>();

        if (potion)
        {
            UsePotionOnce(potion);
            return;
        }

        if (m_canFlicker)
            FlickerInt(_initialColor, m_flickColor, 0.08f);

        // Instigators that are not weapons fall through and drain health even while damage is
        // locked.
        if (!m_canTakeDamage)
        {
            if (projectile || meleeWeapon)
            {
                // Example: after ResetRush with 3, three blocked hits go 3, 2, 1, 0 and DoRush
                // turns true. Further hits go negative and it stays true.
                m_curHits--;

                CAudioManager.Instance.PlayAndFadeIn("sfx_eny_hit_invul_00", PlayType.SFX, 0f);

                return;
            }
        }

        CurrentHealth -= damage;

        if (CurrentHealth <= 0)
        {
            StartCoroutine(GetDamage(instigator));

            FlickerInt(_initialColor, m_flickColor, 0.08f);

            m_canTakeDamage = false;

            CurrentHealth = InitialHealth;
        }
        else
        {
            FlickerInt(_initialColor, m_flickColor, 0.08f);
        }
    }

    protected override IEnumerator GetDamage(GameObject _damageObj)
    {
        // Decremented before the check. From 4, the fourth landed hit leaves 0, so IsDie is true
        // and the hurt reaction still plays.
        m_hitsToDie--;

        if (m_hitsToDie < 0)
        {
            yield return null;
        }
        else
        {
            m_getHurt = true;

            // Requires a CDralaviaEnemyHystericalHyena on this object or a parent.
            GetComponentInParent<CDralaviaEnemyHystericalHyena>().GetHurt(true);

            yield return new WaitForSeconds(2);
        }
    }

    /// <summary>
    /// Same once-per-type rule as the base, plus a five-cycle flicker when a potion is accepted.
    /// </summary>
    protected override bool UsePotionOnce(CDralaviaPotion _potion)
    {
        bool canUsePotion = true;

        for (int i = 0; i < m_usedPotions.Count; i++)
        {
            if (m_usedPotions[i].GetType() == _potion.GetType())
                canUsePotion = false;
        }

        if (canUsePotion)
        {
            m_usedPotions.Add(_potion);
            StartCoroutine(GetDamage(null));

            FlickerInt(_initialColor, m_flickColor, 0.08f, 5);

            return true;
        }

        return false;
    }

    public bool DoRush()
    {
        return m_curHits <= 0;
    }

    public void SetRush()
    {
        m_curHits = 0;
    }

    public void ResetRush()
    {
        m_curHits = m_hitsToRush;
    }
}
