using System.Collections;
using UnityEngine;

/// <summary>
/// A hanging icicle. Hits crack it (one sprite of m_icicleImgs per hit) until it breaks loose
/// and falls; when it lands it breaks with an effect, and it hangs again at its start position
/// after m_respawnTime.
/// </summary>
public class CDralaviaIcicle : MonoBehaviour
{
    /// <summary>
    /// Crack stages; 0 is the whole icicle.
    /// </summary>
    public Sprite[] m_icicleImgs;
    public GameObject m_destroyEffect;
    public int m_health = 3;
    public float m_respawnTime = 2.0f;
    public bool m_instantRespawn = false;

    protected Rigidbody2D m_rigidbody;
    protected Collider2D m_collider;
    protected SpriteRenderer m_spriteRenderer;

    protected int m_curHealth;
    protected int m_imgIndex;

    /// <summary>
    /// Hanging, or broken and waiting to hang again.
    /// </summary>
    protected bool m_isReady;
    /// <summary>
    /// Has started to fall since it last hung.
    /// </summary>
    protected bool m_wasActivated;
    /// <summary>
    /// Cracked loose by hits.
    /// </summary>
    protected bool m_brocken;
    /// <summary>
    /// Falling.
    /// </summary>
    protected bool m_isActive;
    protected bool m_isWaiting;

    private Vector3 m_startPosition;

    protected virtual void Start()
    {
        m_rigidbody = GetComponent<Rigidbody2D>();
        m_collider = GetComponent<Collider2D>();
        m_spriteRenderer = GetComponent<SpriteRenderer>();
        m_startPosition = transform.localPosition;
        ResetPos();
    }

    protected virtual void Update()
    {
        if (m_isReady && !m_wasActivated && m_brocken)
        {
            m_wasActivated = true;
            m_isActive = true;
            m_rigidbody.bodyType = RigidbodyType2D.Dynamic;
        }
        else if (m_isReady && !m_isActive && m_wasActivated)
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
    /// Player shots and melee crack a hanging icicle; a falling one breaks on whatever it hits.
    /// </summary>
    protected virtual void OnTriggerEnter2D(Collider2D col)
    {
        if (m_isReady && !m_wasActivated)
        {
            if (col.GetComponent<MoreMountains.CorgiEngine.SimpleProjectile>() || col.GetComponent<MoreMountains.CorgiEngine.MeleeWeapon>())
            {
                m_curHealth--;
                m_imgIndex++;
                if (m_imgIndex < m_icicleImgs.Length)
                {
                    m_spriteRenderer.sprite = m_icicleImgs[m_imgIndex];
                }
                if (m_curHealth <= 0)
                {
                    m_brocken = true;
                }
            }
        }
        else if (m_isActive)
        {
            DestroyEffect();
        }
    }

    /// <summary>
    /// Breaks the icicle: it stops, hides and waits to hang again.
    /// </summary>
    public virtual void DestroyEffect(bool _showEffect = true)
    {
        if (_showEffect && m_destroyEffect)
        {
            Instantiate(m_destroyEffect, transform.position, Quaternion.identity);
        }

        m_rigidbody.bodyType = RigidbodyType2D.Static;
        m_rigidbody.velocity = Vector2.zero;
        m_collider.enabled = false;
        m_spriteRenderer.enabled = false;
        m_isActive = false;
        m_isReady = true;
    }

    /// <summary>
    /// Hangs the icicle, whole, at its start position. The collider is left as it is.
    /// </summary>
    public void ResetPos()
    {
        m_rigidbody.bodyType = RigidbodyType2D.Static;
        m_rigidbody.velocity = Vector2.zero;
        transform.localPosition = m_startPosition;

        m_curHealth = m_health;
        m_imgIndex = 0;
        if (m_icicleImgs != null && m_icicleImgs.Length > 0)
        {
            m_spriteRenderer.sprite = m_icicleImgs[0];
        }
        m_spriteRenderer.enabled = true;

        m_brocken = false;
        m_isActive = false;
        m_wasActivated = false;
        m_isWaiting = false;
        m_isReady = true;
    }

    protected IEnumerator Reset()
    {
        yield return new WaitForSeconds(m_respawnTime);
        ResetPos();
        m_collider.enabled = true;
    }

    /// <summary>
    /// An icicle that fell off the screen without landing breaks there, without an effect.
    /// </summary>
    protected IEnumerator WaitForRespawn()
    {
        m_isWaiting = true;
        yield return new WaitForSeconds(m_respawnTime);
        DestroyEffect(false);
        m_isWaiting = false;
    }
}
