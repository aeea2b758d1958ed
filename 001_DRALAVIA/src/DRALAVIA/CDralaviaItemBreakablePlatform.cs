/*
 * Implements a platform that breaks when a stomp attack lands on it from above. When it breaks it
 * turns off its ground collider and itself, spawns break effects, plays a sound and vibration, and
 * stops the player's gravity. It registers with the level state in Awake, so its activated flag
 * can be captured and later restored through CaptureState and ResetToState.
 */
using MoreMountains.Tools;
using MoreMountains.CorgiEngine;
using UnityEngine;

namespace DRALAVIA
{
	public class CDralaviaItemBreakablePlatform : CDralaviaPlatform, IStateSerializer 
	{
		public Collider2D GroundCollider;

		public GameObject DestroyEffect;
        public GameObject StompAirHitEffect;

		protected bool m_Activated = true;

        public void Awake()
        {
            // Registering in Awake means the level state can capture and restore m_Activated from
            // the first frame on.
            Singleton<CDralaviaLevelState>.Instance.RegisterSerializer(this);
        }

		/// <summary>
		/// Hides both the separate ground collider object and this object. It returns early when
		/// the platform is already broken, so repeat hits do nothing.
		/// </summary>
		protected virtual void DeactivatePlatform(){
			if (!m_Activated) {
				return;
			}
			if (GroundCollider != null) {
				GroundCollider.gameObject.SetActive (false);
			}
			gameObject.SetActive (false);
			m_Activated = false;
		}

        /// <summary>
        /// Does not set m_Activated itself; ResetToState sets the flag before calling this.
        /// </summary>
        public override void ActivatePlatform()
        {
            base.ActivatePlatform();
            if (GroundCollider != null)
            {
                GroundCollider.gameObject.SetActive(true);
            }
            gameObject.SetActive(true);
        }

		protected virtual void OnCollisionEnter2D(Collision2D col)
		{
			// Solid collisions take the same path as trigger contacts.
			this.OnTriggerEnter2D (col.collider);
		}

		protected virtual void OnTriggerEnter2D(Collider2D collider) {
			if (!m_Activated) {
				return;
			}
			CDralaviaMeleeWeapon weapon = collider.GetComponent<CDralaviaMeleeWeapon>();
			if (weapon == null || weapon.Type != CDralaviaMeleeWeapon.MeleeType.StompAttack)
			{ return; }
			// Only a stomp whose collider sits at or above the ground collider's height breaks the
			// platform; a stomp arriving from below is ignored.
			if (collider.transform.position.y < GroundCollider.transform.position.y) {
				return;
			}
			DeactivatePlatform();
			InitDestroyEffect();
            (CDralaviaGameManager.GetInstance().Player as CDralaviaCharacterBehavior).StopGravity();
		}

		protected void InitDestroyEffect(){
            
			// The sound and the vibration depend on DestroyEffect being assigned. The optional
			// smoke effect is removed after 0.58 seconds, while the main effect is left in place.
			if (DestroyEffect != null) {
				GameObject updown = GameObject.Instantiate (DestroyEffect, transform.position, transform.rotation) as GameObject;
				updown.transform.localScale = transform.localScale;

                if(StompAirHitEffect)
                {
                    GameObject smokeEffect = GameObject.Instantiate(StompAirHitEffect, transform.position, transform.rotation) as GameObject;
                    Destroy(smokeEffect.gameObject, 0.58f);
                }

                CAudioManager.Instance.PlayAndFadeIn("sfx_dst_floor_rock_00", PlayType.SFX, 0f);
                InputManager.Instance.StartVibraTime(0.7f, 0.5f);
            }
		}

		// Serialized data

        public CDralaviaObjectState CaptureState () {
			return new CDralaviaSerializedItemBreakablePlatform {
				Activated = m_Activated
			};
		}

		public void ResetToState (CDralaviaObjectState State)
		{
			CDralaviaSerializedItemBreakablePlatform serializedState = State as CDralaviaSerializedItemBreakablePlatform;
			// Only turns a broken platform back into an intact one; restoring a broken state
			// leaves an intact platform as it is.
			if (serializedState.Activated != m_Activated && serializedState.Activated) {
				m_Activated = serializedState.Activated;
				ActivatePlatform ();
			}
		}
	}
}
