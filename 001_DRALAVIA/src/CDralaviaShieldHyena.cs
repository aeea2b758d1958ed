/*
 * Trigger area around the hyena boss. A projectile or melee weapon that enters is passed to the
 * boss's Protect, and the player's presence is tracked for PlayerInAttackArea. Enter and Stay set
 * the flag while the player is inside, and Exit clears it.
 */
using UnityEngine;

public class CDralaviaShieldHyena : MonoBehaviour
{
    [SerializeField]
    CDralaviaEnemyHystericalHyena m_enemyBoss;

    bool m_playerInArea;

    void OnTriggerEnter2D(Collider2D _col)
    {
        var projectile = _col.GetComponent<MoreMountains.CorgiEngine.SimpleProjectile>();
        var meeleWeapon = _col.GetComponent<MoreMountains.CorgiEngine.MeleeWeapon>();

        if (projectile || meeleWeapon)
        {
            m_enemyBoss.Protect(_col.gameObject);
        }

        var player = _col.GetComponent<DRALAVIA.CDralaviaCharacterBehavior>();
        if (player)
        {
            m_playerInArea = true;
        }
    }

    void OnTriggerStay2D(Collider2D _col)
    {
        var player = _col.GetComponent<DRALAVIA.CDralaviaCharacterBehavior>();
        if (player)
        {
            m_playerInArea = true;
        }
    }

    void OnTriggerExit2D(Collider2D _col)
    {
        var player = _col.GetComponent<DRALAVIA.CDralaviaCharacterBehavior>();
        if (player)
        {
            m_playerInArea = false;
        }
    }

    public bool PlayerInAttackArea()
    {
        return m_playerInArea;
    }
}
