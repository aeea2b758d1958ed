/*
 * Implements a shootable target that unlocks linked objects. At first it hides its platforms and
 * unlock objects and shows its hide objects. When hit by a projectile whose type matches
 * ArrowType, it reverses that layout with effects and then passes the damage to the base class.
 * Linked targets are not deactivated directly; they get a deferred request that they carry out in
 * their own Start or Update. The target's animator, body and colliders are on only while the
 * camera start object is within range.
 */
using UnityEngine;
using MoreMountains.Tools;
using MoreMountains.CorgiEngine;

namespace DRALAVIA {
    [System.Serializable]
	public class CDralaviaItemTarget : CDralaviaDestroyItem {

        public CDralaviaPlatform[] Platforms;
        public MonoBehaviour[] OtherUnlockObjects;
        public MonoBehaviour[] OtherHideObjects;

        public GameObject ActivateEffect;

		protected Transform m_player;
        protected bool m_playerFound;

        protected Rigidbody2D m_rigBody;
        protected Animator m_animator;
        protected Collider2D[] m_colliders;

		public CDralaviaBow.ArrowType ArrowType;

		protected bool m_isActive;

        /// <summary>
        /// Deferred self-hide flag, set by another target and consumed in Start or Update.
        /// </summary>
        private bool m_HideSelfRequest = false;

        protected override void Awake() {
            base.Awake();
            SetReady();
        }

        /// <summary>
        /// Puts the linked objects into the locked layout. It runs in Awake and again after a state
        /// restore that leaves the target undestroyed.
        /// </summary>
        protected void SetReady()
        {
            if (Platforms != null && Platforms.Length > 0)
            {
                foreach (CDralaviaPlatform platformTmp in Platforms)
                {
                    if (platformTmp != null)
                    {
                        platformTmp.gameObject.SetActive(false);
                    }
                }
            }

            if (OtherUnlockObjects != null && OtherUnlockObjects.Length > 0)
            {
                foreach (MonoBehaviour objTmp in OtherUnlockObjects)
                {
                    if (objTmp != null)
                    {
                        CDralaviaItemTarget otherTargetTmp = objTmp.GetComponent<CDralaviaItemTarget>();
                        if (otherTargetTmp != null)
                        {
                            // A linked target is asked to hide itself on its next Start or Update
                            // rather than being deactivated here.
                            otherTargetTmp.HideSelfRequest();
                        }
                        else
                        {
                            objTmp.gameObject.SetActive(false);
                        }
                    }
                }
            }

            if (OtherHideObjects != null && OtherHideObjects.Length > 0)
            {
                foreach (MonoBehaviour objTmp in OtherHideObjects)
                {
                    if (objTmp != null)
                    {
                        CDralaviaItemTarget otherTargetTmp = objTmp.GetComponent<CDralaviaItemTarget>();
                        if (otherTargetTmp != null)
                        {
                            // Passing false clears any pending hide request on a target that
                            // should stay visible.
                            otherTargetTmp.HideSelfRequest(false);
                        }
                        else
                        {
                            objTmp.gameObject.SetActive(true);
                        }
                    }
                }
            }
        }

		// Use this for initialization
		protected override void Start () {
			base.Start();

            if (m_HideSelfRequest)
            {
                gameObject.SetActive(false);
                m_HideSelfRequest = false;
            }

			// The player is searched for once; if it is not found, Update never activates the
			// target.
			CDralaviaCharacterBehavior player = FindObjectOfType<CDralaviaCharacterBehavior>();
			if (player) {
				m_player = player.transform;
                m_playerFound = true;
			} else
			{
				m_playerFound = false;
				CDralaviaDebug.LogWarning("Pickup didn't find the player!");
            }

			m_rigBody = GetComponent<Rigidbody2D>();
			m_animator = GetComponentInChildren<Animator>();
			m_colliders = GetComponentsInChildren<Collider2D>();

			// The target starts inactive, and Update turns it on when it comes into range.
			SetActive(false);
		}

		/// <summary>
		/// Active means the animator runs, the body is kinematic and the colliders are on; inactive
		/// means the animator is off, the body is static and the colliders are off.
		/// </summary>
		protected void SetActive(bool _active) {
			m_isActive = _active;

			if (m_animator) {
				m_animator.enabled = _active;
			}
			if (m_rigBody) {
				m_rigBody.bodyType = _active ? RigidbodyType2D.Kinematic : RigidbodyType2D.Static;
			}
			if (m_colliders.Length > 0) {
				for (int i=0; i<m_colliders.Length; ++i) {
					m_colliders[i].enabled = _active;
				}
			}
		}

        // Update is called once per frame
        protected override void Update () {
            if (m_HideSelfRequest)
            {
                gameObject.SetActive(false);
                m_HideSelfRequest = false;
            }

            base.Update ();

			// Activation needs a found player, while deactivation happens whenever the target
			// leaves range.
			if (m_playerFound && !m_isActive && PlayerInRange()) {
				SetActive(true);
			} else if (m_isActive && !PlayerInRange()) {
				SetActive(false);
			}
		}

        public override void TakeDamage(int damage, GameObject instigator, DamageType _damageType)
        {
            if (m_destroyed)
            {
                return;
            }

			// Only a SimpleProjectile whose type equals ArrowType counts; any other instigator is
			// ignored.
			SimpleProjectile sp = instigator.GetComponent<SimpleProjectile> ();

			if (sp == null) {
				return;
			}

			if (ArrowType != sp.m_type) {
				return;
			}

            // The linked objects are switched before the base damage handling runs.
            TogglePlatforms(true);

            base.TakeDamage(damage, instigator, _damageType);
        }

		/// <summary>
		/// With Show true, platforms are enabled and ActivatePlatform is called, unlock objects
		/// appear, and hide objects disappear. ActivateEffect plays at each unlock object shown and
		/// at each hide object hidden.
		/// </summary>
		private void TogglePlatforms(bool Show)
		{
			if (Platforms != null && Platforms.Length > 0) {
                foreach (CDralaviaPlatform platformTmp in Platforms)
                {
                    if (platformTmp != null)
                    {
                        platformTmp.gameObject.SetActive(Show);

						if (Show) {
							platformTmp.ActivatePlatform();
						}
                    }
				}
			}

            if (OtherUnlockObjects != null && OtherUnlockObjects.Length > 0)
            {
                foreach (MonoBehaviour objTmp in OtherUnlockObjects)
                {
                    if (objTmp != null)
                    {
                        objTmp.gameObject.SetActive(Show);
                        if (Show)
                        {
                            CGenerals.ShowEffect(ActivateEffect, objTmp.transform.position, objTmp.transform.rotation, objTmp.transform.localScale);
                        }
                    }
                }
            }

            if (OtherHideObjects != null && OtherHideObjects.Length > 0)
            {
                foreach (MonoBehaviour objTmp in OtherHideObjects)
                {
                    if (objTmp != null)
                    {
                        objTmp.gameObject.SetActive(!Show);
                        if (!Show)
                        {
                            CGenerals.ShowEffect(ActivateEffect, objTmp.transform.position, objTmp.transform.rotation, objTmp.transform.localScale);
                        }
                    }
                }
            }
        }

        private void HideSelfRequest(bool _hide = true)
        {
            m_HideSelfRequest = _hide;
        }

        public override void ResetToState (CDralaviaObjectState State)
		{
            // After the base restore, a target that is not destroyed locks its linked objects
            // again.
            base.ResetToState(State);

            if (!m_destroyed)
            {
                SetReady();
            }
        }

        protected bool PlayerInRange() {
            // Both the horizontal and the vertical scope checks against the camera start object
            // must pass, each using a 1-unit offset.
            if (!CGenerals.IsOutOfHorizontalPlayerScope(CDralaviaCameraManager.Instance.CameraStart.transform, transform, new Vector3(1, 0, 0))
				&& !CGenerals.IsOutOfVerticalPlayerScope(CDralaviaCameraManager.Instance.CameraStart.transform, transform, new Vector3(0, 1, 0)) ) {
                return true;
			}

            return false;
        }
	}
}
