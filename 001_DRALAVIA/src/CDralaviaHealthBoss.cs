/*
 * Base for boss health. Subclasses override TakeDamage, which is empty here, and GetDamage, and
 * they count defeat through m_hitsToDie; IsDie is true at zero or below. Potions count once per
 * concrete type, and each potion accepted starts GetDamage. The flicker helpers set the shared
 * m_flickerCount just before starting a Flicker coroutine. A running flicker reads that count at
 * each loop check, so a later call changes how long earlier ones run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DRALAVIA;

public class CDralaviaHealthBoss : CDralaviaHealthEnemy
{
    //Variables
    protected bool m_canTakeDamage;

    /// <summary>
    /// Raised by subclass GetDamage routines, read through GetHurt and cleared with ResetHurt.
    /// </summary>
    protected bool m_getHurt;

    protected bool m_canFlicker;

    /// <summary>
    /// Once DieFlicker sets this, it is never cleared here, so every later Flicker uses the colour
    /// path.
    /// </summary>
    private bool m_dieFlicker;

    public int m_hitsToDie = 4;
    /// <summary>
    /// White at alpha 150 of 255, so the flicker shows as semi-transparent white.
    /// </summary>
    protected Color m_flickColor = new Color32(255, 255, 255, 150);
    /// <summary>
    /// Matched by runtime type, not by instance.
    /// </summary>
    protected List<CDralaviaPotion> m_usedPotions = new List<CDralaviaPotion>();
    /// <summary>
    /// Starts true, so a boss is invulnerable until CanGetDamage(true) is called.
    /// </summary>
    protected bool m_isInvulnerability = true;
    private int m_flickerCount = 1;

    //Methods
    protected override void Update()
    {
        base.Update();
    }

    /// <summary>
    /// Empty, so a plain CDralaviaHealthBoss ignores all damage.
    /// </summary>
    public override void TakeDamage(int damage, GameObject instigator, MoreMountains.CorgiEngine.DamageType _damageType)
    {
    }

    protected virtual IEnumerator GetDamage(GameObject _damageObj)
    {
        yield return null;
    }

    //Getters & Setters
    public void CanGetDamage(bool _canGetDamage)
    {
        m_canTakeDamage = _canGetDamage;
        m_isInvulnerability = !_canGetDamage;
    }

    public bool GetHurt()
    {
        return m_getHurt;
    }

    public void ResetHurt()
    {
        m_getHurt = false;
    }

    public bool IsDie()
    {
        return m_hitsToDie <= 0;
    }

    public void SetCanFlicker(bool _canFlicker)
    {
        m_canFlicker = _canFlicker;
    }


    /// <summary>
    /// Example: if the list holds one potion of class A, another A returns false with no effect,
    /// while a B is added and starts GetDamage with no damage object.
    /// </summary>
    protected virtual bool UsePotionOnce(CDralaviaPotion _potion)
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

            return true;
        }

        return false;
    }

    /// <summary>
    /// Uses the fields _initialColor and m_flickColor, not its colour arguments.
    /// </summary>
    protected virtual void FlickerInt(Color initialColor, Color flickerColor, float flickerSpeed, int _count = 1)
    {
        m_flickerCount = _count;

        StartCoroutine(Flicker(_initialColor, m_flickColor, flickerSpeed));
    }

    /// <summary>
    /// With a _FlickerAmount material property (and no die flicker), toggles that value 0/1;
    /// otherwise swaps the material colour. Each cycle takes twice flickerSpeed, e.g. 5 cycles at
    /// 0.08 s last 0.8 s.
    /// </summary>
    protected override IEnumerator Flicker(Color initialColor, Color flickerColor, float flickerSpeed)
    {
        if (GetComponent<Renderer>() != null)
        {
            if (!m_dieFlicker && GetComponent<Renderer>().material.HasProperty("_FlickerAmount"))
            {
                for (int j = 0; j < m_flickerCount; j++)
                {
                    if (!gameObject || !gameObject.activeSelf)
                        yield return null;

                    GetComponent<Renderer>().material.SetFloat("_FlickerAmount", 0);

                    yield return new WaitForSeconds(flickerSpeed);

                    GetComponent<Renderer>().material.SetFloat("_FlickerAmount", 1);

                    yield return new WaitForSeconds(flickerSpeed);
                }
                // Always ends with the flicker value at 0.
                GetComponent<Renderer>().material.SetFloat("_FlickerAmount", 0);
            }
            else
            {
                if (!GetComponent<Renderer>().material.HasProperty("_Color"))
                {
                    yield return null;
                }

                for (int j = 0; j < m_flickerCount; j++)
                {
                    if (!gameObject || !gameObject.activeSelf)
                        yield return null;

                    GetComponent<Renderer>().material.color = initialColor;

                    yield return new WaitForSeconds(flickerSpeed);

                    GetComponent<Renderer>().material.color = flickerColor;

                    yield return new WaitForSeconds(flickerSpeed);
                }

                // Always ends on the initial colour.
                GetComponent<Renderer>().material.color = initialColor;
            }
        }
    }

    /// <summary>
    /// At the default 30 cycles of 0.16 s, this runs for about 4.8 s.
    /// </summary>
    public void WhiteFlicker(int _count = 30)
    {
        m_flickerCount = _count;

        StartCoroutine(Flicker(_initialColor, m_flickColor, 0.08f));
    }

    /// <summary>
    /// Flickers to fully transparent white. Setting m_dieFlicker forces the colour path, e.g. 20
    /// cycles take about 3.2 s.
    /// </summary>
    public virtual void DieFlicker(int _flickerCount = 20)
    {
        m_dieFlicker = true;

        m_flickerCount = _flickerCount;

        StartCoroutine(Flicker(_initialColor, new Color32(255, 255, 255, 0), 0.08f));
    }
}
