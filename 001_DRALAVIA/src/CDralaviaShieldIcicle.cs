/*
 * Catches falling hyena icicles on the boss's shield. In SeasonB an entering icicle is frozen and
 * destroyed at once, and caught icicles are destroyed each frame. In other seasons an icicle is
 * caught only while the boss reports being protected. It is then stopped, flickered and kept in a
 * list that IsIcicle reports on.
 */
using System.Collections.Generic;
using UnityEngine;

public class CDralaviaShieldIcicle : MonoBehaviour
{
    public CDralaviaIcicleSpawner m_spawner;

    List<CDralaviaIcicleHyena> m_icicles;

    CDralaviaEnemyHystericalHyena m_boss;

    // Use this for initialization
    void Start()
    {
        m_icicles = new List<CDralaviaIcicleHyena>();

        // The boss is found on a parent object, so this component must sit under the hyena boss.
        m_boss = GetComponentInParent<CDralaviaEnemyHystericalHyena>();
    }

    // Update is called once per frame
    void Update()
    {
        if (DRALAVIA.CDralaviaSeasonManager.Instance.IsCurrentSeason(DRALAVIA.CDralaviaSeasonManager.Instance.SeasonB))
        {
            DestroyIcicleInShield();
        }
    }

    void OnTriggerEnter2D(Collider2D _col)
    {
        var icicle = _col.GetComponent<CDralaviaIcicleHyena>();

        if (icicle)
        {
            if (DRALAVIA.CDralaviaSeasonManager.Instance.IsCurrentSeason(DRALAVIA.CDralaviaSeasonManager.Instance.SeasonB))
            {
                icicle.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
                icicle.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
                icicle.DestroyEffect();
            }
            else
            {
                if (m_boss.IsProtected())
                {
                    icicle.StopMove();
                    icicle.WhiteFlicker();
                    CAudioManager.Instance.PlayAndFadeIn("sfx_boss_hyena_icicle_shield_00");

                    m_icicles.Add(icicle);
                }
            }
        }
    }

    public bool IsIcicle()
    {
        return m_icicles.Count > 0;
    }

    public void DestroyIcicleInShield()
    {
        foreach (var icicle in m_icicles)
        {
            icicle.DestroyEffect();
        }

        // Because the list is cleared after destruction, later calls in the same SeasonB stretch
        // find nothing to destroy.
        m_icicles.Clear();
    }
}
