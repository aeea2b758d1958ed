/*
 * Implements a falling, swaying leaf that characters can land on and ride. Each frame it falls at
 * YSpeed plus a decaying landing boost and sways along a cosine curve around its start x. While it
 * is out of the player's range or inactive for the season, the leaf is neither moved nor animated,
 * but its fall goes on in a background position. The leaf is destroyed once it passes the bottom
 * bound or touches a masked layer, and any rider is made to jump and is detached first.
 */
using UnityEngine;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;

namespace DRALAVIA
{
	public class CDralaviaItemLeaf: MonoBehaviour, IMovingObject {
		[Tooltip("Velocity boost the leaf gets when something lands on it")]
		public float YSpeedLandingBoost;
		[Tooltip("Decelerating velocity working against the Landing Boost, a velocity of 0 would mean no deceleration." +
				"A velocity matching the landing boost would negate the landing boost within 1 second, doubling the landing boost in 0.5 seconds and so on.")]
		public float YSpeedDecay;

		/// <summary>
		/// Base vertical speed in units per second; a negative value makes the leaf fall.
		/// </summary>
		public float YSpeed = -0.5f;
		/// <summary>
		/// Sway amplitude on each side of the start x. With the default of 1.5, x runs from
		/// start-1.5 to start+1.5.
		/// </summary>
		public float XMovement = 1.5f;
		/// <summary>
		/// Sway frequency in cycles per second; 0.4 gives a period of 2.5 seconds.
		/// </summary>
		public float XMovementFactor = 0.4f;

		private float elapsedTime;

		private float m_StartXPos;
        private bool m_isActive = true;

		private Animator m_animator;
		private BoxCollider2D m_Collider;

		Vector3 m_updateStartPos;
		Vector3 m_updateEndPos;

		/// <summary>
		/// Holds the height the leaf would have reached while out of range, since its transform is
		/// not moved then.
		/// </summary>
		private Vector3 m_BackgroundPos = new Vector3();
		private float CurrentYSpeedLandingBoost;
		private bool m_BackgroundPosValid;

		private Bounds m_bounds;
		private Transform m_player;

		public Vector3 CurrentSpeed {
			get;
			protected set;
		}

		private bool IsAlreadyAttached;
		private CorgiController AttachedController;

        protected void Awake()
        {
            m_bounds = Singleton<LevelManager>.Instance.LevelBounds;

            m_StartXPos = transform.position.x;
            m_animator = GetComponentInChildren<Animator>();
            m_Collider = GetComponent<BoxCollider2D>();

            // Gives each leaf a random sway phase, so leaves spawned together do not sway in step.
            SetRandomElapsedTime();
        }

		protected void Start()
		{
            CDralaviaSeasonManager.Instance.AddListener(OnSeaonChange);
            if (CDralaviaGameManager.GetInstance() && CDralaviaGameManager.GetInstance().Player)
            {
                m_player = CDralaviaGameManager.GetInstance().Player.transform;
            }
        }

        protected void OnDestroy()
        {
            if (CDralaviaSeasonManager.Instance != null)
            {
                CDralaviaSeasonManager.Instance.RemoveListener(OnSeaonChange);
            }
        }
        
        public void OnSeaonChange(bool _seasonChangeToB) {
            SetLogicState(_seasonChangeToB);
        }

        /// <summary>
        /// Turns the collider on at once when activating near the player. Deactivation takes effect
        /// in the next Update, where InPlayerRange then fails.
        /// </summary>
        public void SetLogicState(bool _active) {
			m_isActive = _active;
            if (_active && InPlayerRange())
            {
                m_Collider.enabled = true;
            }
        }

        /// <summary>
        /// True only when the leaf is logically active and passes the horizontal scope check
        /// against the camera start object, using a 4-unit horizontal offset.
        /// </summary>
        private bool InPlayerRange() {
			if (CDralaviaCameraManager.Instance && CDralaviaCameraManager.Instance.CameraStart) {
				Transform camStart = CDralaviaCameraManager.Instance.CameraStart.transform;
				if(m_isActive && !CGenerals.IsOutOfHorizontalPlayerScope(camStart, transform, new Vector3(4f, 0f, 0f))) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The rider is made to jump and is then detached, so it does not stay attached to a
		/// platform that is being destroyed.
		/// </summary>
		void DetachAndDestroy() {
			if (AttachedController) {
				CharacterBehavior charBehav = AttachedController.GetComponent<CharacterBehavior>();
				if (charBehav) {
					MMEventManager.TriggerEvent("Jump");
					charBehav.JumpStart();
				}
				if (AttachedController) {
					AttachedController.DetachFromMovingPlatform();
				}
			}
			Destroy(gameObject);
		}

		// Update is called once per frame
		protected void Update () {
			bool playerInRange = InPlayerRange();

			m_updateStartPos = transform.position;

			// From the first frame out of range, the fall is carried in m_BackgroundPos. While in
			// range the flag is cleared, so the background position is taken from the transform
			// again each frame.
			if (!m_BackgroundPosValid) {
				m_BackgroundPos = m_updateStartPos;
				m_BackgroundPosValid = true;
			}

			m_BackgroundPos += new Vector3(0, (YSpeed + CurrentYSpeedLandingBoost) * Time.deltaTime, 0f);

			// Out of range, the leaf is destroyed once its background height reaches the bottom
			// bound. If it comes back into range first, it jumps to that height.
			if (!playerInRange) {
				m_Collider.enabled = false;
				m_animator.enabled = false;

				if (m_BackgroundPos.y <= m_bounds.min.y) {
					DetachAndDestroy();
				}

				return;
			}

			m_BackgroundPosValid = false;
			m_Collider.enabled = true;
			m_animator.enabled = true;
			// Decay example: with a boost of 2 and a decay of 2 at 60 fps, the boost loses 2/60
			// per frame and reaches zero after one second. If a step overshoots, the sign flips,
			// and the check below sets the boost to exactly 0 rather than letting it reverse.
			float prevXSign = Mathf.Sign(CurrentYSpeedLandingBoost);

			if (CurrentYSpeedLandingBoost != 0) {
				CurrentYSpeedLandingBoost -= Mathf.Sign(CurrentYSpeedLandingBoost) * Mathf.Abs(YSpeedDecay * Time.deltaTime);
			}

			float newXSign = Mathf.Sign(CurrentYSpeedLandingBoost);

			//Change of sign -> set to 0
			if (prevXSign != newXSign) {
				CurrentYSpeedLandingBoost = 0;
			}

			// Calculate horizontal movement
			elapsedTime += Time.deltaTime;
			float factor = Mathf.Cos((float)(2 * Mathf.PI) * XMovementFactor * elapsedTime);
			float XTravelDistance = XMovement * factor;

			transform.position = new Vector3(m_StartXPos + XTravelDistance, m_BackgroundPos.y, m_BackgroundPos.z);

			m_updateEndPos = transform.position;
			// Speed is derived from this frame's displacement.
			CurrentSpeed = (m_updateEndPos - m_updateStartPos) / Time.deltaTime;

			// The animation pose depends on side and speed. With XMovement 1.5 the threshold is
			// 2.1: left of start and slower plays normalized time 0, right of start and slower
			// plays 0.9, and everything else plays 0.5.
			float targetspeed = XMovement * 2f * 0.7f;

			if (transform.position.x < m_StartXPos) {
				if (Mathf.Abs (CurrentSpeed.x) < targetspeed) {
					m_animator.Play(CDralaviaAnimationStrings.Fall_FallingLeafHash,0, 0);
				} else {
					m_animator.Play (CDralaviaAnimationStrings.Fall_FallingLeafHash, 0, 0.5f);
				}
			} else if (transform.position.x > m_StartXPos) {
				if (Mathf.Abs (CurrentSpeed.x) < targetspeed) {
					m_animator.Play(CDralaviaAnimationStrings.Fall_FallingLeafHash,0, 0.9f);
				} else {
					m_animator.Play (CDralaviaAnimationStrings.Fall_FallingLeafHash, 0, 0.5f);
				}
			} else {
				m_animator.Play (CDralaviaAnimationStrings.Fall_FallingLeafHash, 0, 0.5f);
			}

			if (transform.position.y < m_bounds.min.y) {
				DeactivateObject ();
			}


			// Overlap with any object on the fixed layer mask destroys the leaf and detaches a
			// rider first.
			int platformMask = 234946816;
			bool overlapObjTmp = null != Physics2D.OverlapBox((Vector2)m_Collider.bounds.center, (Vector2)m_Collider.bounds.size, 0f, platformMask);
			if(overlapObjTmp) {
				DetachAndDestroy();
			}
		}

        public void SetRandomElapsedTime()
        {
            // The phase range scales with XMovement, not with the sway period.
            elapsedTime = UnityEngine.Random.Range(0f, XMovement * 2);
        }

		protected virtual void DeactivateObject() {
			DetachAndDestroy();
		}
		/// <summary>
		/// Raises the bottom bound only when the new value lies strictly inside the current bounds.
		/// For example, with min -10 and max 20, a value of 0 becomes the new min and -20 is
		/// ignored.
		/// </summary>
		public void SetYBound(float _minY) {
			if (m_bounds.min.y < _minY && m_bounds.max.y > _minY) {
				Vector3 newMin = new Vector3(m_bounds.min.x, _minY, m_bounds.min.z);
				m_bounds.SetMinMax(newMin, m_bounds.max);
			}
		}

        public void OnControllerLanded (CorgiController Controller)
        {
			// The boost is applied only on a first landing with no boost still running; later
			// landings while attached only update the stored controller.
			if (CurrentYSpeedLandingBoost == 0 && !IsAlreadyAttached) {
				CurrentYSpeedLandingBoost = YSpeedLandingBoost;
				IsAlreadyAttached = true;
			}

			AttachedController = Controller;
        }

		void OnCollisionEnter2D (Collision2D coll)
		{
			
			Debug.Log ("Collision");
		}

		public void OnControllerDetached (CorgiController Controller)
		{
			// Clearing the flag allows the next landing to boost again.
			IsAlreadyAttached = false;
			AttachedController = null;
		}

	}
}
