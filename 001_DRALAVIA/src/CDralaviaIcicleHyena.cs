/*
 * Hanging icicle in the hyena boss fight, built on CDralaviaIcicle. Once ready and on screen it
 * falls when the season is SeasonB, or after weapon hits wear its health to zero; it is reset when
 * SeasonA returns or after it leaves the screen. Breaking it casts down for the boss and passes
 * the icicle to the boss's Protect. Contact on layer 9 or 22 ends in DestroyEffect, which hands
 * the icicle to CDralaviaIcicleSpawner for a new free slot. CDralaviaShieldIcicle calls StopMove
 * and WhiteFlicker to freeze an icicle it catches.
 */
using UnityEngine;

public class CDralaviaIcicleHyena : CDralaviaIcicle
{
    private CDralaviaIcicleSpawner m_spawner;

    private CDralaviaEnemyHystericalHyena m_boss;

    private CDralaviaDestructibleHyena m_destruct;

    private bool m_isBoss;

    private Color m_initialColor;

    private Color m_flickColor = new Color32(255, 255, 255, 150);

    private int m_flickerCount;

    // Use this for initialization
    protected override void Start()
    {
        base.Start();

        m_spawner = FindObjectOfType<CDralaviaIcicleSpawner>();

        m_boss = FindObjectOfType<CDralaviaEnemyHystericalHyena>();

        m_destruct = GetComponent<CDralaviaDestructibleHyena>();

        if (GetComponent<Renderer>().material.HasProperty("_Color"))
        {
            m_initialColor = GetComponent<Renderer>().material.color;
        }
    }

    // Update is called once per frame
    protected override void Update()
    {
        // Drop trigger: a ready icicle that has not fallen yet and is on screen falls in SeasonB,
        // or in any season once hits have broken it.
        if (m_isReady && !m_wasActivated && DRALAVIA.CGenerals.IsOnScreen(transform))
        {
            if (DRALAVIA.CDralaviaSeasonManager.Instance.IsCurrentSeason(DRALAVIA.CDralaviaSeasonManager.Instance.SeasonB) || m_brocken)
            {
                m_wasActivated = true;
                // Switching to Dynamic hands the icicle to physics so it falls; the break flag and
                // crack image index are cleared for its next use.
                m_rigidbody.bodyType = RigidbodyType2D.Dynamic;
                m_brocken = false;
                m_isActive = true;
                m_imgIndex = 0;

                CAudioManager.Instance.PlayAndFadeIn("sfx_boss_hyena_icicle_snap_00");
                // Returning skips the reset and off-screen checks on the frame the fall starts.
                return;
            }
        }
        // A fallen, inactive icicle is sent back in SeasonA. Clearing m_isReady first keeps this
        // branch from starting another reset on the next frame; m_instantRespawn chooses an
        // immediate reset over the inherited Reset coroutine.
        if (m_isReady && !m_isActive && m_wasActivated && DRALAVIA.CDralaviaSeasonManager.Instance.IsCurrentSeason(DRALAVIA.CDralaviaSeasonManager.Instance.SeasonA))
        {
            m_isReady = false;
            if (m_instantRespawn)
            {
                ResetPos();
                m_collider.enabled = true;
            }
            else
            {
                StartCoroutine(Reset());
            }
        }
        else if (m_isActive && !m_isWaiting && !DRALAVIA.CGenerals.IsOnScreen(transform.position))
        {
            StartCoroutine(WaitForRespawn());
        }
    }

    /// <summary>
    /// Casts 3 units down from the icicle. Each hit collider carrying CDralaviaHealthHyena passes
    /// this icicle to the boss's Protect and records the boss as under it. The flag is cleared
    /// first so an earlier result does not linger, and StopMove reads it.
    /// </summary>
    private void CheckBossUnderIcicle()
    {
        Ray2D ray = new Ray2D(transform.position, Vector2.down);

        RaycastHit2D[] hit = Physics2D.RaycastAll(transform.position, Vector2.down, 3);

        m_isBoss = false;

        if (hit.Length > 0)
        {
            foreach (var obj in hit)
            {
                CDralaviaHealthHyena h = obj.collider.GetComponent<CDralaviaHealthHyena>();
                if (h)
                {
                    m_boss.Protect(gameObject);
                    m_isBoss = true;
                }
            }
        }
    }

    protected override void OnTriggerEnter2D(Collider2D col)
    {
        var projectile = col.GetComponent<MoreMountains.CorgiEngine.SimpleProjectile>();
        var weapon = col.GetComponent<MoreMountains.CorgiEngine.MeleeWeapon>();

        // Hits count only while the icicle still hangs. Each projectile or melee hit costs one
        // health and advances the crack sprite, which changes only while the index is inside the
        // image array. Example: with health 3 and three images, hits give indices 1, 2, 3, and
        // only 1 and 2 are shown.
        if (m_isReady && !m_wasActivated)
        {
            if (projectile || weapon)
            {
                m_curHealth--;

                m_imgIndex++;

                if (m_imgIndex < m_icicleImgs.Length)
                {
                    m_spriteRenderer.sprite = m_icicleImgs[m_imgIndex];
                }
                if (projectile)
                {
                    col.GetComponent<MoreMountains.CorgiEngine.SimpleProjectile>().TakeDamage(0, gameObject, MoreMountains.CorgiEngine.DamageType.Normal);
                }

                // At zero or below the icicle is marked broken, so Update drops it on its next
                // on-screen frame.
                if (m_curHealth <= 0)
                {
                    m_brocken = true;
                    CheckBossUnderIcicle();
                }
            }
        }

        // Only layers 9 and 22 continue past here, and both end in DestroyEffect.
        if (col.gameObject.layer != 22 && col.gameObject.layer != 9)
            return;

        if (col.gameObject.layer == 9)
        {
            m_wasActivated = true;
            m_rigidbody.bodyType = RigidbodyType2D.Dynamic;
            m_brocken = false;
            m_isActive = true;
        }
        else if (col.gameObject.layer == 22 && m_destruct)
        {
            // Deals 10 damage to the attached destructible, naming the icicle's parent as
            // instigator.
            m_destruct.TakeDamage(10, gameObject.transform.parent.gameObject, MoreMountains.CorgiEngine.DamageType.Normal);
        }

        DestroyEffect();
    }

    public override void DestroyEffect(bool _showEffect = true)
    {
        // After the inherited effect, the sprite returns to the uncracked image and the spawner
        // moves the icicle to a new free slot.
        base.DestroyEffect();

        m_spriteRenderer.sprite = m_icicleImgs[0];

        CAudioManager.Instance.PlayAndFadeIn("sfx_boss_hyena_icicle_crash_00");

        m_spawner.ResetIcicle(gameObject);
    }

    /// <summary>
    /// Freezes the icicle and disables its collider. An icicle that was not found over the boss is
    /// destroyed at once; one over the boss stays until CDralaviaShieldIcicle destroys it.
    /// </summary>
    public void StopMove()
    {
        m_rigidbody.bodyType = RigidbodyType2D.Static;
        m_rigidbody.velocity = Vector2.zero;
        m_collider.enabled = false;
        m_isReady = false;
        if (!m_isBoss)
        {
            DestroyEffect();
        }
    }

    /// <summary>
    /// Alternates two looks m_flickerCount times, flickerSpeed seconds each. A material with
    /// _FlickerAmount toggles it 0 then 1; otherwise one with _Color swaps the colours. Both paths
    /// end on the plain look.
    /// </summary>
    private System.Collections.IEnumerator Flicker(Color initialColor, Color flickerColor, float flickerSpeed)
    {
        if (GetComponent<Renderer>() != null)
        {
            if (GetComponent<Renderer>().material.HasProperty("_FlickerAmount"))
            {
                for (int i = 0; i < m_flickerCount; ++i)
                {
                    if (!gameObject || !gameObject.activeSelf)
                    {
                        yield return null;
                    }

                    GetComponent<Renderer>().material.SetFloat("_FlickerAmount", 0);
                    yield return new WaitForSeconds(flickerSpeed);
                    GetComponent<Renderer>().material.SetFloat("_FlickerAmount", 1);
                    yield return new WaitForSeconds(flickerSpeed);
                }
                GetComponent<Renderer>().material.SetFloat("_FlickerAmount", 0);
            }
            else if (GetComponent<Renderer>().material.HasProperty("_Color"))
            {
                for (int i = 0; i < m_flickerCount; ++i)
                {
                    if (!gameObject || !gameObject.activeSelf)
                    {
                        yield return null;
                    }

                    GetComponent<Renderer>().material.color = initialColor;
                    yield return new WaitForSeconds(flickerSpeed);
                    GetComponent<Renderer>().material.color = flickerColor;
                    yield return new WaitForSeconds(flickerSpeed);
                }
                GetComponent<Renderer>().material.color = initialColor;
            }
        }
    }

    /// <summary>
    /// The default 3 cycles at 0.08 s per half-cycle last about 3 × 2 × 0.08 = 0.48 s.
    /// </summary>
    public void WhiteFlicker(int _count = 3)
    {
        m_flickerCount = _count;
        StartCoroutine(Flicker(m_initialColor, m_flickColor, 0.08f));
    }
}
