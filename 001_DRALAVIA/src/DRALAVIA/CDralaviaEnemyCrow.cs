/*
 * A flying crow with two behaviours chosen by Type. A Fly crow starts paused and carries a
 * kinematic bomb parented to it. It starts flying once the player is within FlyStartDistance
 * horizontally, drops the bomb when it passes over the player and is destroyed once it leaves the
 * left edge of the screen. A Kamikaze crow loops with m_KamikazeDown: it dives toward a point one
 * unit above the player, then climbs to a target set sideways and upward, and each phase change
 * calls CalcNextFlightPoint. Start turns off gravity and raycasts, so Update moves it only through
 * vertical force.
 */
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;

namespace DRALAVIA
{
	/// <summary>
	/// Components for the simple enemy crow B
	/// that dives into the ground and then flies away
	/// </summary>
	[System.Serializable]
    public class CDralaviaEnemyCrow : CDralaviaAIAttackFlight
    {
        /// <summary>
        /// CrowBombType is read only by subclasses.
        /// </summary>
        public enum CrowBombType { Nut, Bone }
        public enum CrowType { Fly, Kamikaze }
        public CrowType Type;
        public float FlyStartDistance = 13f;
        public float KamikazeDistance = 10f;
        public Vector3 ProjectileOffset;

        protected Projectile m_Bomb;
		protected Rigidbody2D m_BombRigidbody2D;
		protected Transform m_Player;
		/// <summary>
		/// When false, Fly crows start without a bomb; CrowA's Nut type sets it false.
		/// </summary>
		protected bool m_preInitBomb = true;
		private float m_KamikazeStartHeight;
        private Vector3 m_KamikazeNextPos;
        /// <summary>
        /// Added to the player position when diving, so the dive aims one unit above the player.
        /// </summary>
        private Vector3 m_KamikaseOffset;
        private bool m_KamikazeDown = true;
        /// <summary>
        /// Subtracted from the player height when the climb target is computed.
        /// </summary>
        private float m_KamikazePlayerStartPosY = 1f;

        public CDralaviaEnemyCrow() { }

        /// <summary>
        /// Override function
        /// </summary>
        protected override void SetConfigData()
        {
			Speed = 4f;
            m_SpawnStartDetection = true;

            // Kamikaze crows stay inactive until the season is Autumn.
            if (Type == CrowType.Kamikaze)
            {
                WaitForSeasonChange = true;
                WaitForSpecialSeason = CDralaviaSeasonManager.Season.Autumn;
            }

            SetBalancingDataAP("APEnemyCrowAGroup");
            SetBalancingDataHP("HPEnemyCrowA");
            SetBalancingDataVC("VCEnemyCrowAGroup");
        }

        /// <summary>
        /// Override function
        /// </summary>
        protected override void Start()
        {
            base.Start();
            SetStartValues();

			_controller.ActiceRaycast = false;
            _controller.GravityActive(false);
        }

        protected void SetStartValues()
        {
            if (Type == CrowType.Fly)
            {
                WalkPause();

                if (m_preInitBomb && m_Bomb == null)
					InitBomb();
            }

            if (Type == CrowType.Kamikaze)
            {
                m_KamikazeStartHeight = transform.position.y;
                m_KamikazeNextPos = transform.position;
                // Aim offset for dives: one unit above the player's position.
                m_KamikaseOffset = new Vector2(0f, 1f);
            }
        }

        /// <summary>
        /// Seeks and setups the player
        /// </summary>
        protected void SetPlayer()
        {
            // Leaves m_Player unchanged when there is no game manager or player, so callers must
            // check it again.
            if (!CDralaviaGameManager.GetInstance() || !CDralaviaGameManager.GetInstance().Player)
                return;

            m_Player = CDralaviaGameManager.GetInstance().Player.transform;
        }

        public virtual void InitBomb()
		{
			if (Projectile == null)
			{
				CDralaviaDebug.LogWarning("Crow InitBomb: no Projectile!");
				return;
			}

			// The bomb is created as a child with a kinematic body, so it moves with the crow
			// until StartBomb releases it.
			m_Bomb = Instantiate(Projectile, transform.position + ProjectileOffset, transform.rotation);
			m_Bomb.Initialize(gameObject, transform.forward.normalized, _controller.Speed);
            m_Bomb.transform.SetParent(transform);
			m_BombRigidbody2D = m_Bomb.GetComponent<Rigidbody2D>();
			m_BombRigidbody2D.bodyType = RigidbodyType2D.Kinematic;
		}

		public override void Reinit(bool _reset)
		{
			base.Reinit(_reset);
			// SetStartValues runs again so a Fly crow gets a fresh bomb and a Kamikaze crow
			// measures its start height again.
			SetStartValues();

			m_Player = null;
            m_KamikazePlayerStartPosY = 1f;
		}

        public override void ChangeActiveUpdate(bool _active)
        {
            // The direction is computed before the base activation, so movement starts with a
            // valid heading.
            if (_active)
                CalcNextFlightPoint();

            base.ChangeActiveUpdate(_active);
        }

        protected virtual void StartBomb()
		{
			if (m_Bomb == null)
			{
				CDralaviaDebug.LogWarning("Crow StartBomb: no Bomb!");
				return;
			}

			// Detaching and switching to a dynamic body lets physics take over the fall; clearing
			// m_Bomb stops Update and OnDieStart from releasing it twice.
			m_Bomb.transform.SetParent(null);
			m_BombRigidbody2D.bodyType = RigidbodyType2D.Dynamic;
			m_Bomb = null;
		}

        /// <summary>
        /// Override, to spawn crow only in special mode
        /// </summary>
        public override bool CanSpawn() => true;

        public override void DeactivateIdleMode()
		{
            // While a season is required and it is not the current one, the crow stays idle.
            if (WaitForSpecialSeason != CDralaviaSeasonManager.Season.None && !CDralaviaSeasonManager.Instance.IsCurrentSeason(WaitForSpecialSeason))
                return;

			IdleMode = false;
			_animator.SetBool("Idle", false);
            
            // Spawning crows are not resumed here.
            if (!DoSpawn)
            WalkResume();

			if (Type == CrowType.Kamikaze)
				OptimizedMode = false;
		}

		protected void CalcNextFlightPoint()
		{
            if (Type != CrowType.Kamikaze)
                return;

            if (m_KamikazeDown)
			{
                _direction = CalcPlayerDirection();
                _animator.SetBool("Kamikaze", true);
            }
            else
            {
                // Half the kamikaze distance is the horizontal climb offset, with a floor of 6;
                // KamikazeDistance 10 gives 5, which is raised to 6.
                float diffX = KamikazeDistance / 2f;
                if (diffX < 6f)
                    diffX = 6f;

                if (!m_Player)
                    SetPlayer();
                if (!m_Player)
                    return;

                // Each climb goes to the side opposite the last target. The height is 5 above the
                // player's y minus 1; with the player at y = 2, the target y is 6.
                if (m_KamikazeNextPos.x - transform.position.x > 0f)
                    m_KamikazeNextPos = new Vector2(transform.position.x - diffX, 5f + (m_Player.transform.position.y - m_KamikazePlayerStartPosY));
                else
                    m_KamikazeNextPos = new Vector2(transform.position.x + diffX, 5f + (m_Player.transform.position.y - m_KamikazePlayerStartPosY));

                _direction = (m_KamikazeNextPos - transform.position).normalized;
                _animator.SetBool("Kamikaze", false);
            }
		}

        protected Vector2 CalcPlayerDirection()
        {
            if (!m_Player)
                SetPlayer();

            return (m_Player.transform.position + m_KamikaseOffset - transform.position).normalized;
        }

        protected float CalcPlayerDistanceX()
        {
            if (!m_Player)
                SetPlayer();

            // Positive when the crow is to the right of the player.
            return transform.position.x - m_Player.position.x;
        }

        protected float CalcPlayerDistance()
        {
            if (!m_Player)
                SetPlayer();

            return Vector2.Distance(transform.position, m_Player.position);
        }
        
        protected void CheckCalcDirection()
        {
            // The facing is left unchanged before the first update and while paused.
            if (!m_UpdateCalled || m_walkPaused)
                return;

            // A positive x scale faces left. The scale is mirrored whenever it disagrees with the
            // horizontal direction, for example when moving right with a positive scale.
            if ((_direction.x <= 0.0f && transform.localScale.x < 0.0f) || (_direction.x > 0.0f && transform.localScale.x > 0.0f))
                transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
        }

		protected override void Update()
        {
            base.Update();

            // Season-gated kamikaze crows do nothing further after the base update.
            if (Type == CrowType.Kamikaze && WaitForSeasonChange)
                return;
            if (!m_ActiveUpdate)
                return;

            if (!m_Player || m_Player == null)
                SetPlayer();

            if (!m_Player)
                return;

            if (Type == CrowType.Fly)
            {
                float distanceX = CalcPlayerDistanceX();
                // The first time the crow comes within range it starts flying and plays its call;
                // the bomb is checked only on later frames.
                if (m_walkPaused && distanceX < FlyStartDistance)
                {
                    WalkResume();
                    CAudioManager.Instance.PlayAndFadeIn("sfx_eny_crow_blue_00", PlayType.PreInGame);
                }
                else if (m_Bomb != null && ((GetDirection().x < 0f && distanceX <= 0f) || (GetDirection().x > 0f && distanceX >= 0f)))
                {
                        StartBomb();
                }

                if (CGenerals.IsOutOfLeftScreen(transform, new Vector3(1f, 0f, 0f)))
                    DestroyObject();
            }
            else if (Type == CrowType.Kamikaze)
            {
                if (IdleMode && Mathf.Abs(CalcPlayerDistance()) < KamikazeDistance)
                    DeactivateIdleMode();

                if (m_walkPaused)
                    return;

                if (m_KamikazeDown)
                {
                    // Within 2 units horizontally the crow keeps its heading, so it does not turn
                    // sharply over the player.
                    if (Mathf.Abs(transform.position.x - m_Player.position.x) > 2f)
                        _direction = CalcPlayerDirection();

                    // The crow switches to climbing once it reaches or drops below one unit above
                    // the player.
                    if (m_Player.transform.position.y + m_KamikaseOffset.y - transform.position.y >= 0f)
                    {
                        m_KamikazeDown = false;
                        CalcNextFlightPoint();
                        CAudioManager.Instance.PlayAndFadeIn("sfx_eny_crow_00", PlayType.PreInGame);
                    }
                }
                else
                {
                    // The crow dives again once it reaches the height of the climb target.
                    if (m_KamikazeNextPos.y - transform.position.y <= 0f)
                    {
                        m_KamikazeDown = true;
                        CalcNextFlightPoint();
                    }
                }

                // Only the vertical speed is driven here, scaled by the y part of the direction.
                _controller.SetVerticalForce(_direction.y * Speed);
                CheckCalcDirection();
            }
		}

        /// <summary>
        /// Override on die event
        /// </summary>
		public override void OnDieStart()
        {
			// A crow killed while still carrying its bomb drops it.
			if (m_Bomb)
				StartBomb();
		}
    }
}
