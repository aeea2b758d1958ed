/*
 * Wasp boss that must be made dizzy before it can be hurt. Two things start a dizzy window of
 * m_dizzyTime seconds: weapon damage draining CurrentHealth to zero, or a first-use potion.
 * StartDizzy times that window every frame from Update. While dizzy, a hit from an instigator with
 * no projectile or melee weapon, or another new potion, runs GetDamage. That costs one of
 * m_hitsToDie, raises m_getHurt and clears dizziness half a second later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MoreMountains.CorgiEngine;
using DRALAVIA;

public class CDralaviaHealthWildWasp : CDralaviaHealthBoss
{
    protected bool m_dizzy;
    public float m_dizzyTime = 2f;
    /// <summary>
    /// Seconds spent dizzy so far, reset to 0 whenever dizziness starts.
    /// </summary>
    protected float m_waitDizzyTime;

    //Methods
    protected override void Update()
    {
        base.Update();

        StartDizzy();
    }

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

        // While damage is allowed and the wasp is not dizzy, hits from anything that is not a
        // weapon are ignored.
        if(m_canTakeDamage && projectile == null && meleeWeapon == null && !m_dizzy)
        {
            return;
        }

        // A non-weapon hit while dizzy lands a hit; the check below then returns because m_dizzy
        // is still set.
        if (projectile == null && meleeWeapon == null && m_dizzy)
        {
            StartCoroutine(GetDamage(instigator));
            FlickerInt(_initialColor, m_flickColor, 0.08f);
        }

        // Weapons never drain health while dizzy or locked; they only play the invulnerable sound.
        if (!m_canTakeDamage || m_dizzy)
        {
            if (projectile || meleeWeapon)
            {
                CAudioManager.Instance.PlayAndFadeIn("sfx_eny_hit_invul_00", PlayType.SFX, 0f);
            }
            return;
        }

        CurrentHealth -= damage;

        if (CurrentHealth <= 0)
        {
            // Draining health to zero does not cost a hit; it opens the dizzy window and refills
            // health.
            m_dizzy = true;

            CurrentHealth = InitialHealth;

            m_waitDizzyTime = 0;
        }

        FlickerInt(_initialColor, m_flickColor, 0.08f);
    }

    protected override IEnumerator GetDamage(GameObject _damageObj)
    {
        if (!m_dizzy)
            yield return null;

        m_hitsToDie--;

        if (m_hitsToDie < 0)
        {
            yield return null;
        }
        else
        {
            m_getHurt = true;

            // The hitting object's collider is off for about 2.5 s, so it cannot hit twice; the
            // object needs a Collider2D.
            if (_damageObj != null)
                _damageObj.GetComponent<Collider2D>().enabled = false;

            yield return new WaitForSeconds(0.5f);

            m_dizzy = false;

            yield return new WaitForSeconds(2);

            if (_damageObj != null)
                _damageObj.GetComponent<Collider2D>().enabled = true;
        }
    }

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
            // A new potion lands a hit if the wasp is already dizzy, otherwise it starts
            // dizziness. Either way health is refilled.
            if (m_dizzy)
            {
                StartCoroutine(GetDamage(null));
                CurrentHealth = InitialHealth;
            }
            else
            {
                m_dizzy = true;
                m_waitDizzyTime = 0;
                CurrentHealth = InitialHealth;
            }

            FlickerInt(_initialColor, m_flickColor, 0.08f, 5);

            return true;
        }

        return false;
    }

    /// <summary>
    /// Reports false while m_getHurt is set, so callers see the hurt state first.
    /// </summary>
    public bool IsDizzy()
    {
        if (m_getHurt)
            return false;

        return m_dizzy;
    }

    /// <summary>
    /// Example: with m_dizzyTime 2 at 60 fps, time grows about 0.0167 s a frame, and dizziness ends
    /// after roughly 121 frames.
    /// </summary>
    private void StartDizzy()
    {
        if (m_dizzy && m_waitDizzyTime <= m_dizzyTime)
        {
            m_waitDizzyTime += Time.deltaTime;
        }
        else
        {
            m_dizzy = false;
        }
    }
}
