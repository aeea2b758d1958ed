/*
 * Potions go through UsePotionOnce, which starts GetDamage; that marks the spider dizzy and tells
 * the spider enemy it was hurt. Any other hit only plays the invulnerable sound. The enemy polls
 * IsDizzy and clears the state with ResetDizzy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MoreMountains.CorgiEngine;
using DRALAVIA;

/// <summary>
/// Spider boss hurt only by potions (one per type) or by an object carrying CDralaviaGiveDamage.
/// </summary>
public class CDralaviaHealtSpitefulSpider : CDralaviaHealthBoss
{
    public bool m_isDizzy;

    public override void TakeDamage(int damage, GameObject instigator, DamageType _damageType)
    {
        CDralaviaPotion potion = instigator.GetComponent<CDralaviaPotion>();

        CDralaviaGiveDamage giveDamageObj = instigator.GetComponent<CDralaviaGiveDamage>();

        if (potion)
        {
            UsePotionOnce(potion);
            // Flickers five times even when this potion type was already used and did no damage.
            FlickerInt(_initialColor, m_flickColor, 0.08f, 5);
        }
        else if(giveDamageObj)
        {
            // A CDralaviaGiveDamage hit kills outright by zeroing the hit count.
            m_hitsToDie = 0;
        }
        else
        {
            CAudioManager.Instance.PlayAndFadeIn("sfx_eny_hit_invul_00", PlayType.SFX, 0f);
        }
    }

    protected override IEnumerator GetDamage(GameObject _damageObj)
    {
        // m_hitsToDie is never decremented in this class, so only a CDralaviaGiveDamage hit brings
        // it to zero and makes IsDie true.
        if (m_hitsToDie <= 0)
        {
            yield return null;
        }
        else
        {
            m_isDizzy = true;

            // Requires a CDralaviaEnemySpitefulSpider on this object or a parent.
            GetComponentInParent<CDralaviaEnemySpitefulSpider>().GetHurt(true);

            yield return new WaitForSeconds(2);
        }
    }

    public bool IsDizzy()
    {
        return m_isDizzy;
    }

    public void ResetDizzy()
    {
        m_isDizzy = false;
    }
}
