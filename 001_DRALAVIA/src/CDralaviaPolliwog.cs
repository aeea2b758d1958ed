/*
 * Projectile for the frog boss fight with two modes. Polliwogs fired by the frog fly toward a
 * given target at m_upSpeed and vanish off screen. Those from CDralaviaPolliwogSpawn fall toward y
 * 1.2 in SeasonA and stay as ice in other seasons. A weapon or projectile knocks ice 12 units
 * sideways, and in flight it hurts the frog it touches; non-ice collisions break the polliwog.
 * DestroyPolliwog ends it with animations and unregisters it from the spawner.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CDralaviaPolliwog : MoreMountains.CorgiEngine.SimpleProjectile
{
    public float m_upSpeed = 2;
    public float m_downSpeed = 2;

    public float m_lifeTime = 5;

    bool m_isHit;
    bool m_isFromFrog;
    bool m_ready;
    bool m_isIce;

    Vector3 m_targetPos = Vector3.zero;

    CDralaviaHealthFuriousFrog m_frogHealth;

    Animator m_DestAnimator;
    Animator m_anim;

    public Renderer m_renderPolliwog;
    public Renderer m_renderPolliwog2;

    Color m_initialColorPolliwog;
    Color m_initialColorPolliwog2;

    Color m_flickColor = new Color32(255, 255, 255, 150);

    int m_flickerCount;

    // Use this for initialization
    void Start()
    {
        // Child 0 holds the body animator; child 1 holds the destruction animator, which gets the
        // Ice trigger at once.
        m_anim = transform.GetChild(0).GetComponent<Animator>();
        m_DestAnimator = transform.GetChild(1).GetComponent<Animator>();

        m_DestAnimator.SetTrigger(CDralaviaAnimationStrings.IceHash);

        m_initialColorPolliwog = m_renderPolliwog.material.color;
        m_initialColorPolliwog2 = m_renderPolliwog2.material.color;
    }

    /// <summary>
    /// Sets the mode and target and arms the timers. Non-frog polliwogs fall straight down from
    /// their own x and look up the frog's health for later hits. On difficulty 1 a static factor
    /// slows the fall and stretches the lifetime. With a factor of 0.25, speed 2 becomes 1.5 and
    /// lifetime 5 becomes 6.25 s, so the flicker starts at 5.85 s.
    /// </summary>
    public void Init(Vector3 _targetPos, bool _isFrog = false)
    {
        m_isFromFrog = _isFrog;

        if (_isFrog)
        {
            m_targetPos = _targetPos;
        }
        else
        {
            m_targetPos = new Vector3(transform.position.x, 1.2f, 0);
        }

        m_ready = true;
        if (!m_isFromFrog)
        {
            m_frogHealth = FindObjectOfType<CDralaviaHealthFuriousFrog>();
        }

        if (DRALAVIA.CDralaviaGameDataManager.Instance.Difficulty == 1)
        {
            m_downSpeed -= m_downSpeed * CStaticDataManager.Instance.GetFloat("BossFrogEasyPolliwog");
            m_lifeTime += m_lifeTime * CStaticDataManager.Instance.GetFloat("BossFrogEasyPolliwog");
        }

        // Both timers are scheduled after the easy-mode increase, so they use the lifetime in force.
        Invoke("DestroyPolliwog", m_lifeTime);
        Invoke("WhiteFlicker", m_lifeTime - 0.4f);
    }

    // Update is called once per frame
    protected override void Update()
    {
        if (m_ready)
        {
            if (m_isFromFrog)
            {
                float fixedSpeed = m_upSpeed * Time.deltaTime;
                transform.position = Vector3.MoveTowards(transform.position, m_targetPos, fixedSpeed);

                if (!DRALAVIA.CGenerals.IsOnScreen(transform))
                {
                    Destroy(gameObject);
                }
            }
            else
            {
                // Falling polliwogs move only in SeasonA; in other seasons they hold position and
                // count as ice.
                if (DRALAVIA.CDralaviaSeasonManager.Instance.IsCurrentSeason(DRALAVIA.CDralaviaSeasonManager.Instance.SeasonA))
                {
                    float fixedSpeed = m_downSpeed * Time.deltaTime;
                    transform.position = Vector3.MoveTowards(transform.position, m_targetPos, fixedSpeed);

                    m_isIce = false;
                }
                else
                {
                    m_isIce = true;
                }
            }
        }
        else if (m_isHit)
        {
            float fixedSpeed = m_upSpeed * Time.deltaTime;
            transform.position = Vector3.MoveTowards(transform.position, m_targetPos, fixedSpeed);

            // The polliwog leaves the spawner's list before it is destroyed, so the list keeps no
            // destroyed entries.
            if (!DRALAVIA.CGenerals.IsOnScreen(transform))
            {
                CDralaviaPolliwogSpawn.Instance.RemovePolliwog(this);
                Destroy(gameObject);
            }
        }
    }

    /// <summary>
    /// True only while a knocked ice polliwog is in flight.
    /// </summary>
    public bool IsActive()
    {
        return m_isHit && m_isIce;
    }

    /// <summary>
    /// Cancelling the pending timers keeps a polliwog destroyed early, by a hit or a potion, from
    /// running DestroyPolliwog or WhiteFlicker later. The cleared flags stop Update from moving it,
    /// and the 0.3 s delay leaves time for the destroy animations.
    /// </summary>
    public void DestroyPolliwog()
    {
        CancelInvoke();

        m_ready = false;
        m_isHit = false;
        m_DestAnimator.SetTrigger(CDralaviaAnimationStrings.DestroyHash);
        m_anim.SetTrigger(CDralaviaAnimationStrings.DestroyHash);

        CDralaviaPolliwogSpawn.Instance.RemovePolliwog(this);
        Destroy(gameObject, 0.3f);
    }

    protected override void OnCollideOther(Collider2D _col)
    {
        var meeleWeapon = _col.GetComponent<MoreMountains.CorgiEngine.MeleeWeapon>();
        var projectile = _col.GetComponent<MoreMountains.CorgiEngine.SimpleProjectile>();
        bool frogHit = _col.GetComponent<CDralaviaHealthFuriousFrog>();

        // An unhit ice polliwog struck by a melee weapon or projectile is knocked and returns
        // early, so that hit never counts as a break.
        if (!m_isHit)
        {
            if (meeleWeapon || projectile)
            {
                if (m_isIce)
                {
                    m_ready = false;
                    m_isHit = true;
                    // The target moves 12 units along x, away from the player for melee and away
                    // from the projectile otherwise. Example: at x 5 with the player at x 3, it
                    // heads to x 17.
                    m_targetPos = transform.position;

                    if (meeleWeapon)
                    {
                        if (transform.position.x >= DRALAVIA.CDralaviaGameManager.GetInstance().Player.transform.position.x)
                        {
                            m_targetPos.x += 12;
                        }
                        else
                        {
                            m_targetPos.x -= 12;
                        }
                    }
                    else if (projectile)
                    {
                        if (transform.position.x >= projectile.transform.position.x)
                        {
                            m_targetPos.x += 12;
                        }
                        else
                        {
                            m_targetPos.x -= 12;
                        }
                    }

                    CAudioManager.Instance.PlayAndFadeIn("sfx_boss_frog_egg_hit_fly_00");
                    return;
                }
            }
        }

        // Only knocked ice hurts the frog, and only non-frog polliwogs have m_frogHealth set.
        if (frogHit && m_isHit && m_isIce && m_frogHealth != null)
        {
            m_frogHealth.TakeDamage(Damage, gameObject, MoreMountains.CorgiEngine.DamageType.Normal);
        }
        else if (!m_isIce)
        {
            // A non-ice polliwog breaks on a melee hit, or on any collision if the frog did not
            // fire it. Its collider is turned off first, so a second collision cannot repeat this.
            if (meeleWeapon != null || !m_isFromFrog)
            {
                var destructFrog = transform.GetComponent<CDralaviaDestructibleFrog>();
                transform.GetComponent<Collider2D>().enabled = false;

                if (!m_isIce && destructFrog)
                {
                    destructFrog.TakeDamage(Damage, gameObject, MoreMountains.CorgiEngine.DamageType.Normal);
                }

                DestroyPolliwog();

                CAudioManager.Instance.PlayAndFadeIn("sfx_boss_frog_egg_hit_00");
            }
        }
    }

    protected override void OnCollideTakeDamage(Collider2D collider, MoreMountains.CorgiEngine.CanTakeDamage takeDamage)
    {
        var projectile = collider.GetComponent<MoreMountains.CorgiEngine.SimpleProjectile>();
        // Contact damage applies only to spawner polliwogs and never against projectiles.
        if (!m_isFromFrog && !projectile)
        {
            base.OnCollideTakeDamage(collider, takeDamage);
        }
    }

    /// <summary>
    /// Sends the base projectile's destruction through DestroyPolliwog, so the animations play and
    /// the spawner is updated.
    /// </summary>
    protected override void DestroyProjectile()
    {
        DestroyPolliwog();
    }

    /// <summary>
    /// A potion destroys the polliwog. A projectile goes straight to OnCollideOther, skipping the
    /// base trigger handling, and anything else uses the base.
    /// </summary>
    protected override void OnTriggerEnter2D(Collider2D collider)
    {
        var potion = collider.GetComponent<DRALAVIA.CDralaviaPotion>();

        var projectile = collider.GetComponent<MoreMountains.CorgiEngine.SimpleProjectile>();
        if (potion)
        {
            DestroyPolliwog();
        }
        else if (projectile)
        {
            OnCollideOther(collider);
        }
        else
        {
            base.OnTriggerEnter2D(collider);
        }
    }

    /// <summary>
    /// Toggles _FlickerAmount on both renderers m_flickerCount times, flickerSpeed seconds per
    /// half-cycle, and ends at 0.
    /// </summary>
    private System.Collections.IEnumerator Flicker(Color flickerColor, float flickerSpeed)
    {
        for (int i = 0; i < m_flickerCount; ++i)
        {
            if (!gameObject || !gameObject.activeSelf)
            {
                yield return null;
            }

            m_renderPolliwog.material.SetFloat("_FlickerAmount", 0);
            m_renderPolliwog2.material.SetFloat("_FlickerAmount", 0);
            yield return new WaitForSeconds(flickerSpeed);
            m_renderPolliwog.material.SetFloat("_FlickerAmount", 1);
            m_renderPolliwog2.material.SetFloat("_FlickerAmount", 1);
            yield return new WaitForSeconds(flickerSpeed);
        }

        m_renderPolliwog.material.SetFloat("_FlickerAmount", 0);
        m_renderPolliwog2.material.SetFloat("_FlickerAmount", 0);
    }

    public void WhiteFlicker()
    {
        // Five cycles at 0.08 s take 0.8 s, longer than the 0.4 s left before DestroyPolliwog
        // fires.
        m_flickerCount = 5;
        StartCoroutine(Flicker(m_flickColor, 0.08f));
    }
}
