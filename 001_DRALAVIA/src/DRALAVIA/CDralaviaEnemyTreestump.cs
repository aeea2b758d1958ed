using System;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;

namespace DRALAVIA
{
    /// <summary>
    /// Stationary shooter. It looks along its facing, fires when the player is in range and the
    /// cooldown is over, and can only be hurt while in attack mode.
    /// </summary>
    [Serializable]
    public class CDralaviaEnemyTreestump : AIShootOnSight
    {
		#region PUBLIC_VARIABLEN

        [HideInInspector]
		public bool OrientationRight;

        protected bool m_AttackMode;

		[ReadOnly]
        public bool vulnerable = true;

		public Vector2 ProjectileOffset = new Vector2( -0.43f, -0.43f );


        protected Animator m_animator;

        #endregion
        #region PRIVATE_VARIABLEN
      
        protected Vector2 raycastOrigin;
        #endregion
	    #region PROPERTIES
        public bool AttackMode
	    {
	        get { return m_AttackMode; }
	        set
	        {
	            m_AttackMode = value;

                // let's update the animator's state
                if ( m_animator != null ) m_animator.SetBool( "AttackMode", m_AttackMode );

	            // vulnerable always mirrors AttackMode.
	            if ( m_AttackMode ) vulnerable = true;
	            else vulnerable = false;

	        }
	    }
        #endregion

        #region METHODEN

	    protected virtual void SetConfigData()
	    {
            // mirror if necessary
	        if ( OrientationRight ) {
	            ProjectileOffset.x *= -1f;
	        }

            // damage from the creatures (apply when "touching" the player)
            SetBalancingDataAP ( "APEnemyTreestumpAGroup" );

            // the creatures hp
            SetBalancingDataHP ( "HPEnemyTreestumpA" );

            // the creatures value for the creature inventar
            SetBalancingDataVC ( "VCEnemyTreestumpAGroup" );

            // Starts invulnerable until its first attack.
            vulnerable = false;
        }
	    public override void Init()
	    {
            base.Init();
	    }

        /// <summary>
        /// Awake is called on script load
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            // Config runs in Awake, before Start has looked up the animator.
            SetConfigData();
        }
        protected override void Start()
		{
            base.Start();

            // init animator
		    Animator aMm = GetComponent<Animator>();
		    // The animator on this object is preferred over one on a child; m_animator may stay
		    // null.
		    if ( aMm != null ) {
		        m_animator = aMm;
		    }
		    else {
		        aMm = GetComponentInChildren < Animator > ();
		        if ( aMm != null ) {
		            m_animator = aMm;
		        }
		    }
		}

		/// <summary>
		/// At every frame, we determine the direction to go to, and ask the controller to move on this axis, at the speed set in the inspector.
		/// </summary>
		protected override void Update()
		{
            // determine direction
            if ( transform.localScale.x < 0f ) {
                // The cast goes along the negation of the named side, so a negative x scale casts
                // along -_directionLeft.
                _direction = -_directionLeft;
            }
            else {
                _direction = -_directionRight;
            }

		    // The cooldown only counts down outside attack mode, so a new shot waits until attack
		    // mode is reset.
		    if ( !AttackMode && _canFireIn > 0 ) {
               _canFireIn -= Time.deltaTime;
            }

            raycastOrigin = new Vector2( transform.position.x + RaycastOriginOffset.x, transform.position.y + RaycastOriginOffset.y );
            // Only colliders on the Player layer trigger an attack.
            var hit = MMDebug.RayCast( raycastOrigin, _direction, ShootDistance, 1 << LayerMask.NameToLayer( "Player" ), Color.yellow );

            if ( !hit ) {
                return;
            }

            if ( _canFireIn > 0 ) {
                return;
            }

            Attack();

            
		}

		/// <summary>
		/// Causes the character to throw a projectile
		/// </summary>
        protected virtual void Attack()
		{
			// turn on attack mode (vulnerable => platform to platform switch overrule )
		    if ( m_animator != null ) {
		        m_animator.SetTrigger( CDralaviaAnimationStrings.AttackHash );
                CAudioManager.Instance.PlayAndFadeIn( "sfx_eny_treestump_appear_00", PlayType.sfx, 0 );
            }

			_canFireIn = FireRate;

            AttackMode = true;
		}

        public virtual void FireProjectile()
        {
            CAudioManager.Instance.PlayAndFadeIn( "sfx_eny_treestump_shoot_00", PlayType.sfx, 0 );

            var offset = ProjectileOffset;
            if ( _direction == _directionRight ) {
                offset = new Vector2( offset.x * -1f, offset.y );
            }

            // The projectile spawns from the ray origin of the last Update plus the mirrored
            // offset.
            var currentProjectile = Instantiate( Projectile, raycastOrigin + offset, transform.rotation ) ;
            // determine our projectile
            currentProjectile.Initialize( gameObject, _direction, _controller.Speed );

            var mySimpleProjectile = currentProjectile as SimpleProjectile;
            // The cast expects Projectile to be a SimpleProjectile.
            mySimpleProjectile.Damage = GetProjectileAP();

        }

	    protected virtual int GetProjectileAP()
	    {
            int projectileDamage = CStaticDataManager.Instance.GetInt( "APEnemyTreestumpAProjectile" );
            projectileDamage = (int)(projectileDamage * CDralaviaGameDataManager.Instance.DifficultyAPProjectile ());
            // Damage never drops below 10. A base of 8 at a 0.9 factor gives 7, which is raised to
            // 10.
            return projectileDamage >= 10 ? projectileDamage : 10; //die magic 10er (0.1.. invincible)
        }
        public override void ResetToState( CDralaviaObjectState State )
		{      
			base.ResetToState( State );
			// Leaving attack mode makes it invulnerable again and lets the cooldown resume.
			AttackMode = false;
		}
        #endregion
    }
}
