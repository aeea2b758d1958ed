/*
 * Implements a one-shot spike trap. When a player enters its trigger, or an enemy does while
 * EnemyTrapRelease is set, the fall and winter animators run for 0.15 seconds and then pause.
 * After TrapDamageColliderTime seconds they resume and their damage collider switches turn on.
 * Awake adds a damage component to each animator's object and disables the switches until then.
 * Update moves the trap through these phases using m_Type and m_trapTimer.
 */
using MoreMountains.CorgiEngine;
using UnityEngine;

namespace DRALAVIA
{
    public class CDralaviaItemSpikeTrap : MonoBehaviour
    {
        /// <summary>
        /// hide waits for a trigger, step1 is the short first motion, and open waits before the
        /// damage colliders come on.
        /// </summary>
        public enum TrapType
        {
            hide = 0,
            step1,
            open,
        }                

        public Animator TrapFall, TrapWinter;
        public Collider2D TrapTriggerCollider;
        public bool EnemyTrapRelease;
        
        /// <summary>
        /// Set on activation and never cleared here, so the trap fires only once.
        /// </summary>
        private bool m_trapActivated;
        private float m_trapTimer;
        private TrapType m_Type;

        public float TrapDamageColliderTime = 2.5f;
        private CDralaviaGiveDamage m_trapDamageFall, m_trapDamageWinter;
        private RuntimeAnimatedColliderSwitch m_trapDamageColliderFall, m_trapDamageColliderWinter;

        public void Awake()
        {
            // Both animators start disabled, so the trap rests until it is triggered.
            if (TrapFall)
            {
                TrapFall.enabled = false;
            }
            if (TrapWinter != null)
            {
                TrapWinter.enabled = false;
            }
            ConfigDamageScripts();
        }

        public void Update()
        {
            switch (m_Type)
            {
                case TrapType.hide:
                    {
                        break;
                    }
                case TrapType.step1:
                    {
                        // After 0.15 seconds the animators pause, and the open phase starts with
                        // TrapDamageColliderTime, which is 2.5 seconds by default.
                        if (m_trapTimer > 0)
                        {
                            m_trapTimer -= Time.deltaTime;
                            if (m_trapTimer <= 0)
                            {
                                TrapFall.enabled = false;
                                TrapWinter.enabled = false;
                                m_trapTimer = TrapDamageColliderTime;
                                m_Type = TrapType.open;
                            }
                        }
                        break;
                    }
                case TrapType.open:
                    {
                        if (m_trapTimer > 0)
                        {
                            m_trapTimer -= Time.deltaTime;
                            // When the open timer runs out, the animators resume and the damage
                            // switches turn on. The timer then stays at or below zero, so this
                            // branch runs once.
                            if (m_trapTimer <= 0)
                            {
                                TrapFall.enabled = true;
                                TrapWinter.enabled = true;
                                m_trapDamageColliderFall.enabled = true;
                                m_trapDamageColliderWinter.enabled = true;
                            }
                        }
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }

        public virtual void OnTriggerEnter2D(Collider2D collider)
        {
            if (m_trapActivated)
            {
                return;
            }

            CharacterBehavior player = collider.GetComponent<CharacterBehavior>();
            // Any CharacterBehavior sets the trap off. An enemy with CDralaviaHealthEnemy does so
            // only when EnemyTrapRelease is set, and other colliders are ignored.
            if (player != null)
            {
                ActivateTrap();
            }
            else if (EnemyTrapRelease) {
				CDralaviaHealthEnemy enemy = collider.GetComponent<CDralaviaHealthEnemy>();
				if(enemy == null) { return; }

                ActivateTrap();
            }
        }

        private void ActivateTrap()
        {
            if (TrapFall)
            {
                TrapFall.enabled = true;
            }
            if (TrapWinter != null)
            {
                TrapWinter.enabled = true;
            }
            m_trapTimer = 0.15f;
            m_Type = TrapType.step1;
            m_trapActivated = true;
            // The trigger collider is disabled, so no further contacts arrive.
            DeactivateTriggerCollider();
        }

        private void DeactivateTriggerCollider()
        {
            if (TrapTriggerCollider != null)
            {
                TrapTriggerCollider.enabled = false;
            }
        }

        /// <summary>
        /// Each animator's object must already carry a RuntimeAnimatedColliderSwitch; it stays
        /// disabled until the open phase ends.
        /// </summary>
        private void ConfigDamageScripts()
        {
            if (TrapFall)
            {
                TrapFall.gameObject.AddComponent<CDralaviaGiveDamage>();
                m_trapDamageColliderFall = TrapFall.GetComponent<RuntimeAnimatedColliderSwitch>();
                m_trapDamageColliderFall.enabled = false;
            }
            if (TrapWinter)
            {
                TrapWinter.gameObject.AddComponent<CDralaviaGiveDamage>();
                m_trapDamageColliderWinter = TrapWinter.GetComponent<RuntimeAnimatedColliderSwitch>();
                m_trapDamageColliderWinter.enabled = false;
            }
        }
    }
}
