/*
 * Witch boss health split into five phases, each using up a hit count from m_phases in order. Only
 * hits routed through the nose count. Damage sets m_nose and forwards to TakeDamage, using the
 * potion's object when a potion was given; other hits play the invulnerable sound. A landed hit
 * runs GetDamage, which takes one hit from the first phase with hits left and flags m_chagePhase
 * when the phase changes. While flagged, hits are ignored until NextPhase clears it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MoreMountains.CorgiEngine;
using DRALAVIA;

public class CDralaviaHealthWitheringWitch : CDralaviaHealthBoss
{
    [System.Serializable]
    public class CPhases
    {
        public int HitsPhase1 = 3;
        public int HitsPhase2 = 3;
        public int HitsPhase3 = 3;
        public int HitsPhase4 = 3;
        public int HitsPhase5 = 3;
    }

    /// <summary>
    /// Serialized, so the five per-phase hit counts can be set in the inspector; they are counted
    /// down during play.
    /// </summary>
    public CPhases m_phases;

    private int m_currentPhase = 1;

    bool m_chagePhase;

    /// <summary>
    /// Set by Damage and cleared by every TakeDamage call that gets past the first check.
    /// </summary>
    bool m_nose;

    public void Damage(int damage, GameObject instigator, CDralaviaPotion _potion)
    {
        CDralaviaWitchNose nose = instigator.GetComponent<CDralaviaWitchNose>();

        if (nose)
        {
            m_nose = true;

            if (_potion)
            {
                TakeDamage(damage, _potion.gameObject, DamageType.Normal);
            }
            else
            {
                TakeDamage(damage, instigator.gameObject, DamageType.Normal);
            }
        }
    }

    public override void TakeDamage(int damage, GameObject instigator, DamageType _damageType)
    {
        CDralaviaWitchNose nose = instigator.GetComponent<CDralaviaWitchNose>();

        CDralaviaPotion potion = instigator.GetComponent<CDralaviaPotion>();

        // Counts only when routed through Damage or when the instigator itself carries a
        // CDralaviaWitchNose.
        if (!m_nose && !nose)
        {
            CAudioManager.Instance.PlayAndFadeIn("sfx_eny_hit_invul_00", PlayType.SFX, 0f);
            return;
        }

        if (m_chagePhase)
        {
            m_nose = false;
            return;
        }

        // An accepted potion zeroes health, so the subtraction below always lands a hit. A refused
        // potion only subtracts damage.
        if (potion)
        {
            if (UsePotionOnce(potion))
            {
                WhiteFlicker(5);
                CurrentHealth = 0;
            }
        }
        else
        {
            WhiteFlicker(1);
        }

        m_nose = false;

        CurrentHealth -= damage;

        if (CurrentHealth <= 0)
        {
            StartCoroutine(GetDamage(instigator));

            m_canTakeDamage = false;

            CurrentHealth = InitialHealth;
        }
        else
        {
            WhiteFlicker(1);
        }
    }

    protected override IEnumerator GetDamage(GameObject _damageObj)
    {
        // Takes one hit from the first phase that still has hits.
        Damage();

        int phase = CurrentPhase();

        // Example: with 3 per phase, the third landed hit empties phase 1. CurrentPhase returns 2,
        // and the phase-change flag is raised.
        if (m_currentPhase != phase)
        {
            m_currentPhase = phase;
            m_chagePhase = true;
        }

        m_getHurt = true;

        // After the last hit of phase 5, CurrentPhase is -1, so m_hitsToDie becomes -1 and IsDie
        // is true.
        if (phase == -1)
        {
            m_hitsToDie = -1;
        }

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

    /// <summary>
    /// Does nothing once all five counts are zero.
    /// </summary>
    void Damage()
    {
        if (m_phases.HitsPhase1 > 0)
        {
            m_phases.HitsPhase1--;
        }
        else if (m_phases.HitsPhase2 > 0)
        {
            m_phases.HitsPhase2--;
        }
        else if (m_phases.HitsPhase3 > 0)
        {
            m_phases.HitsPhase3--;
        }
        else if (m_phases.HitsPhase4 > 0)
        {
            m_phases.HitsPhase4--;
        }
        else if (m_phases.HitsPhase5 > 0)
        {
            m_phases.HitsPhase5--;
        }
    }

    /// <summary>
    /// Returns the first phase with hits left, or -1 when none remain.
    /// </summary>
    public int CurrentPhase()
    {
        if (m_phases.HitsPhase1 > 0)
        {
            return 1;
        }
        else if (m_phases.HitsPhase2 > 0)
        {
            return 2;
        }
        else if (m_phases.HitsPhase3 > 0)
        {
            return 3;
        }
        else if (m_phases.HitsPhase4 > 0)
        {
            return 4;
        }
        else if (m_phases.HitsPhase5 > 0)
        {
            return 5;
        }
        else
        {
            return -1;
        }
    }

    /// <summary>
    /// Lets a caller see a pending phase change; NextPhase acknowledges it and re-enables hits.
    /// </summary>
    public bool GoToNextPhase()
    {
        return m_chagePhase;
    }

    public void NextPhase()
    {
        m_chagePhase = false;
    }
}
