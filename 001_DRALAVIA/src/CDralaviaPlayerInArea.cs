using UnityEngine;

/// <summary>
/// Tells the hyena boss when the player enters this trigger. The assigned boss must be a
/// CDralaviaEnemyHystericalHyena.
/// </summary>
public class CDralaviaPlayerInArea : MonoBehaviour
{
    public CDralaviaEnemyBoss m_EnemyBoss;

    void OnTriggerEnter2D(Collider2D _col)
    {
        if (!_col.GetComponent<DRALAVIA.CDralaviaCharacterBehavior>())
        {
            return;
        }
        if (m_EnemyBoss)
        {
            (m_EnemyBoss as CDralaviaEnemyHystericalHyena).PlayerInArea();
        }
    }
}
