/*
 * Makes an enemy take 100 normal damage when a collider on layer 25 enters its trigger, provided
 * the component is enabled and its AI allows environment damage. With IsOnScreen set, the hit also
 * needs the renderer to be visible, tracked through OnBecameVisible and OnBecameInvisible;
 * m_visible starts false, so nothing lands before the first OnBecameVisible call.
 */
namespace DRALAVIA
{
    using MoreMountains.CorgiEngine;
    using UnityEngine;

    public class CDralaviaGetDamage : MonoBehaviour
    {
        private CDralaviaAI m_AI;
        private CDralaviaHealthEnemy m_healthEnemy;
        private bool m_visible;
        public bool IsOnScreen = true;

        protected void Awake()
        {
            this.m_healthEnemy = base.GetComponent<CDralaviaHealthEnemy>();
            // Requires CDralaviaHealthEnemy on this object and CDralaviaAI on its RootGameobject, or later
            // triggers throw.
            this.m_AI = this.m_healthEnemy.RootGameobject.GetComponent<CDralaviaAI>();
        }

        protected void OnBecameInvisible()
        {
            this.m_visible = false;
        }

        protected void OnBecameVisible()
        {
            this.m_visible = true;
        }

        protected void OnTriggerEnter2D(Collider2D collider)
        {
            if (base.enabled && (!this.IsOnScreen || this.m_visible) && ((collider.gameObject.layer == 25) && this.m_AI.IsEnvironmentDamageAllowed()))
            {
                this.m_healthEnemy.TakeDamage(100, collider.gameObject, DamageType.Normal);
            }
        }
    }
}
