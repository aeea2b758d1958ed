/*
 * Acts as a hitbox for the frog boss. It forwards melee, projectile and potion hits to the frog's
 * health component, found among its parent's children, and turns on that component's flicker
 * first. Show switches the sprites and collider on or off together. It plays the tongue sound only
 * when going from hidden to shown, and it holds the animator frozen on a fixed frame.
 */
using UnityEngine;
using DRALAVIA;
using MoreMountains.CorgiEngine;

public class CDralaviaFrogTounge : MonoBehaviour
{
    private CDralaviaHealthFuriousFrog m_bossHealth;

    private Animator m_anim;

    private SpriteRenderer m_spRenderer;

    private Collider2D m_collider;

    private void Start()
    {
        // Requires a parent; if no frog health is found, hits are still caught but do nothing.
        m_bossHealth = transform.parent.GetComponentInChildren<CDralaviaHealthFuriousFrog>();
        m_anim = GetComponent<Animator>();

        // Speed 0 holds the clip on its first frame instead of playing it.
        m_anim.Play("FrogTounge", -1, 0f);
        m_anim.speed = 0;

        m_spRenderer = GetComponent<SpriteRenderer>();
        m_collider = GetComponent<Collider2D>();

        // Starts hidden, with no collider.
        Show(false);
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        SimpleProjectile projectile = collision.GetComponent<SimpleProjectile>();

        MeleeWeapon meleeWeapon = collision.GetComponent<MeleeWeapon>();

        CDralaviaPotion dralaviaPotion = collision.GetComponent<CDralaviaPotion>();

        // If both components are present, the melee weapon's damage is used over the projectile's.
        if (meleeWeapon || projectile)
        {
            if (m_bossHealth)
            {
                m_bossHealth.SetCanFlicker(true);

                m_bossHealth.TakeDamage(meleeWeapon ? meleeWeapon.Damage : projectile.Damage, collision.gameObject, DamageType.Normal);
            }
        }
        else if (dralaviaPotion)
        {
            if (m_bossHealth)
            {
                m_bossHealth.SetCanFlicker(true);

                m_bossHealth.TakeDamage(dralaviaPotion.Damage, collision.gameObject, DamageType.Normal);
            }
        }
    }

    public void Show(bool _show)
    {
        // Checked before the renderer is changed, so the sound plays only on the hidden-to-shown
        // change.
        if (m_spRenderer.enabled == false && _show == true)
        {
            CAudioManager.Instance.PlayAndFadeIn("sfx_boss_frog_tongue_00", PlayType.SFX, 0f);
        }

        m_spRenderer.enabled = _show;
        m_collider.enabled = _show;

        // Includes this object's own renderer and those on active children.
        SpriteRenderer[] spRenderer = GetComponentsInChildren<SpriteRenderer>();

        for (int i = 0; i < spRenderer.Length; i++)
        {
            spRenderer[i].enabled = _show;
        }

        if (_show == false)
        {
            // Hiding also parks the animator at the start of the end clip, frozen at speed 0.
            m_anim = GetComponent<Animator>();

            m_anim.Play("Boss_FuriousFrog_ToungeEnd_length", -1, 0f);
            m_anim.speed = 0;
        }
    }
}
