/*
 * Frog boss health with two phases. Phase 1 lasts until m_hitsPhase1 hits land, and later hits
 * count down m_hitsToDie. A hit lands in one of three ways: through an accepted potion, through an
 * active polliwog, or when weapon damage drains CurrentHealth to zero while m_canTakeDamage is
 * set. Each landed hit runs GetDamage, which raises m_getHurt for other code to read. FlickerAll
 * flickers the frog together with its sibling flicker components.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MoreMountains.CorgiEngine;
using DRALAVIA;

public class CDralaviaHealthFuriousFrog : CDralaviaHealthBoss
{
    public int m_hitsPhase1 = 3;

    public override void TakeDamage(int damage, GameObject instigator, DamageType _damageType)
    {
        SimpleProjectile projectile = instigator.GetComponent<SimpleProjectile>();

        MeleeWeapon meleeWeapon = instigator.GetComponent<MeleeWeapon>();

        CDralaviaPolliwog polliwog = instigator.GetComponent<CDralaviaPolliwog>();

        CDralaviaFrogTounge frogTonuge = instigator.GetComponent<CDralaviaFrogTounge>();

        CDralaviaPotion potion = instigator.GetComponent<CDralaviaPotion>();

        // Potion hits always stop here; only a first-of-its-type potion lands a hit and flickers
        // five times.
        if (potion)
        {
            if (UsePotionOnce(potion))
            {
                FlickerAll(5);
            }
            return;
        }

        // An active polliwog lands a hit even while damage is locked, and is destroyed.
        if (polliwog != null && polliwog.IsActive())
        {
            polliwog.DestroyPolliwog();

            StartCoroutine(GetDamage(instigator));

            FlickerAll(1);
            return;
        }

        // m_canFlicker is switched on by the tongue before it forwards a hit.
        if (m_canFlicker)
            FlickerAll();

        // Only plays the sound; whether damage applies is decided by m_canTakeDamage below.
        if (m_isInvulnerability)
        {
            CAudioManager.Instance.PlayAndFadeIn("sfx_eny_hit_invul_00", PlayType.SFX, 0f);
        }

        if (!m_canTakeDamage)
            return;

        // Example: at 10 health, 4-damage hits go 10, 6, 2, -2; the last one lands a hit, locks
        // damage and refills health.
        CurrentHealth -= damage;

        if (CurrentHealth <= 0)
        {
            StartCoroutine(GetDamage(instigator));

            // Stays locked until some caller runs CanGetDamage(true).
            m_canTakeDamage = false;

            CurrentHealth = InitialHealth;
        }
        else
        {
            FlickerAll(1);
        }
    }

    /// <summary>
    /// Flickers the frog plus every active CDralaviaFlicker among its siblings and their direct
    /// children.
    /// </summary>
    void FlickerAll(int _count = 1)
    {
        FlickerInt(_initialColor, m_flickColor, 0.08f, _count);

        // Requires a parent. A sibling's children are checked only when the sibling itself has an
        // active flicker, and those children are flickered whether or not they are active.
        for (int i = 0; i < transform.parent.childCount; i++)
        {
            CDralaviaFlicker dralaviaFlicker = transform.parent.GetChild(i).GetComponent<CDralaviaFlicker>();
            if (dralaviaFlicker && dralaviaFlicker.gameObject.activeSelf)
            {
                dralaviaFlicker.Flicker(_count);

                if (dralaviaFlicker.transform.childCount > 0)
                {
                    for (int j = 0; j < transform.parent.GetChild(i).childCount; j++)
                    {
                        dralaviaFlicker = transform.parent.GetChild(i).GetChild(j).GetComponent<CDralaviaFlicker>();
                        if (dralaviaFlicker)
                        {
                            dralaviaFlicker.Flicker(_count);
                        }
                    }
                }
            }
        }
    }

    protected override IEnumerator GetDamage(GameObject _damageObj)
    {
        // The phase is read before decrementing. With m_hitsPhase1 = 3, hits one to three empty
        // it, and the fourth lowers m_hitsToDie from 4 to 3.
        int phase = GetPhase();
        if (phase == 1)
        {
            m_hitsPhase1--;
        }
        else
        {
            m_hitsToDie--;
        }

        // The hit that reaches 0 still raises m_getHurt; only hits beyond that skip it.
        if (m_hitsToDie < 0)
        {
            yield return null;
        }
        else
        {
            m_getHurt = true;

            yield return new WaitForSeconds(2);
        }
    }

    public int GetPhase()
    {
        return m_hitsPhase1 <= 0 ? 2 : 1;
    }
}
