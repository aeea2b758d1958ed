/*
 * Reports which plank zone the player touched to the CDralaviaHitZone found on this object or a
 * parent in Awake. A report is sent only while the player's controller says it was airborne last
 * frame, and jumping is always passed as true along with the double-jump and stomp states.
 */
using DRALAVIA;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sub-trigger on the plank that reports which zone the player landed in to the parent
/// CDralaviaHitZone.
/// </summary>
public class CDralaviaCheckHitZone : MonoBehaviour
{
    public HitZone m_hitZone;

    private CDralaviaHitZone m_parent;

    private void Awake()
    {
        m_parent = GetComponentInParent<CDralaviaHitZone>();
    }

    private void OnTriggerEnter2D(Collider2D _col)
    {
        if (_col.tag == "Player")
        {
            CDralaviaCharacterBehavior player = CDralaviaGameManager.GetInstance().Player.GetComponent<CDralaviaCharacterBehavior>();

            if (player != null)
            {
                // Touching a zone while already grounded is ignored, so only arrivals from the air
                // count.
                if (!player.GetComponent<CDralaviaCorgiController>().State.WasGroundedLastFrame)
                {
                    CDralaviaCharacterMelee melee = player.GetComponent<CDralaviaCharacterMelee>();
                    m_parent.AddHitZone(this, true, player.BehaviorState.DoubleJumping, melee.IsStompAttack());
                }
            }
        }
    }

    public enum HitZone
    {
        none = 0,
        Hitzone1 = 1,
        Hitzone2 = 2,
        Hitzone3 = 3
    }
}
