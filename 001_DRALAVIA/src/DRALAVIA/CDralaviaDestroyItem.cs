/*
 * A breakable object that ignores damage unless the instigator carries the weapon type chosen by
 * m_HitType. On a valid hit it marks itself destroyed, disables and hides itself, and spawns
 * DestroyEffect. It registers with the level-state singleton in Awake, so its destroyed flag can
 * be captured into a CDralaviaSerializedDestroyItem and later restored by ResetToState.
 */
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;

namespace DRALAVIA
{
    /// <summary>
    /// Produced by CaptureState; ResetToState casts its argument back to this type.
    /// </summary>
    public class CDralaviaSerializedDestroyItem : CDralaviaObjectState
    {
        public bool Destroyed;
    }

    public class CDralaviaDestroyItem : CDralaviaHealthEnemy, IStateSerializer
    {
        public enum HitType
        {
            Melee,
            Arrow
        };

        protected bool m_destroyed = false;
        public HitType m_HitType = HitType.Melee;

        protected override void Awake()
        {
            base.Awake();
            Singleton<CDralaviaLevelState>.Instance.RegisterSerializer(this);
        }

        // _DRALAVIA: changed to public
        public override void TakeDamage(int damage, GameObject instigator, DamageType _damageType)
        {
            // Once the item is destroyed, further hits are ignored until ResetToState clears the
            // flag.
            if (m_destroyed == true)
            {
                return;
            }

            // if our enemy collides with a MeleeWeapon, we give damage to the character
            if (m_HitType == HitType.Melee)
            {
                MeleeWeapon weapon = instigator.GetComponent<MeleeWeapon>();
                if (weapon == null)
                {
                    return;
                }
            }
            else if (m_HitType == HitType.Arrow)
            {
                SimpleProjectile weapon = instigator.GetComponent<SimpleProjectile>();
                if (weapon == null)
                {
                    return;
                }
            }

            m_destroyed = true;
            enabled = false;
            Deactivate();
        }

        protected virtual void Deactivate()
        {
            // The object is hidden first, but the effect still spawns as a separate instance with
            // the item's position, rotation and scale.
            gameObject.SetActive(false);
            if (DestroyEffect != null)
            {
                GameObject VisualEffect = Instantiate(DestroyEffect, transform.position, transform.rotation);
                VisualEffect.transform.localScale = transform.localScale;
            }
        }

        //_DRALAVIA: added for bonus stage leave/enter restart

        public virtual CDralaviaObjectState CaptureState()
        {
            return new CDralaviaSerializedDestroyItem
            {
                Destroyed = m_destroyed
            };
        }

        /// <summary>
        /// State must be a CDralaviaSerializedDestroyItem; any other type makes the cast throw.
        /// </summary>
        public virtual void ResetToState(CDralaviaObjectState State)
        {
            CDralaviaSerializedDestroyItem DestroyState = (CDralaviaSerializedDestroyItem)State;
            m_destroyed = DestroyState.Destroyed;
            // Restoring an intact state reactivates and re-enables the object, so the item can be
            // broken again.
            gameObject.SetActive(!m_destroyed);
            enabled = !m_destroyed;
        }
    }
}
