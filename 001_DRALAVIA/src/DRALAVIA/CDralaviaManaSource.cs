/*
 * A mana source pickup whose state can be saved and restored. Each time it is enabled, it asks the
 * game manager whether the mana source has been collected and hides itself if so. Touching it with
 * a character collects it, spawns the optional effect and hides the object.
 */
using UnityEngine;

using MoreMountains.Tools;

namespace DRALAVIA
{
    public class CDralaviaSerializedManaSource : CDralaviaObjectState
    {
        public bool Collected;
    }
    public class CDralaviaManasource : MonoBehaviour, IStateSerializer
    {
        public GameObject Effect;
        private bool m_Collected;

        private void Awake()
        {
            // Registers with the level state so that its collected flag can be captured and
            // restored.
            Singleton<CDralaviaLevelState>.Instance.RegisterSerializer(this);
        }
        private void OnEnable()
        {
            bool collected = CDralaviaGameManager.GetInstance().IsManaSourceCollected();
            gameObject.SetActive(!collected);
            m_Collected = collected;
        }
        public virtual void OnTriggerEnter2D(Collider2D collider)
        {
            MoreMountains.CorgiEngine.CharacterBehavior player = collider.GetComponent<MoreMountains.CorgiEngine.CharacterBehavior>();

            if (player == null)
            {
                return;
            }
            CAudioManager.Instance.PlayAndFadeIn("sfx_ui_pickup_grindstone_00");

            CDralaviaGameManager.GetInstance().CollectManaSource();
            if (Effect != null)
            {
                Instantiate(Effect, transform.position, transform.rotation);
            }

            gameObject.SetActive(false);
        }
        public CDralaviaObjectState CaptureState()
        {
            return new CDralaviaSerializedManaSource
            {
                Collected = m_Collected
            };
        }
        public void ResetToState(CDralaviaObjectState State)
        {
            // The state must be a CDralaviaSerializedManaSource, since the cast throws for any
            // other type. Only the object's visibility is set from it.
            CDralaviaSerializedManaSource SerializedPickupable = (CDralaviaSerializedManaSource)State;
            gameObject.SetActive(!SerializedPickupable.Collected);
        }
    }
}
