using UnityEngine;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using FullSerializer;

namespace DRALAVIA
{
	/// <summary>
	/// Walking enemy that can spawn through an animation, idle until it sees the player, turn
	/// through an animation, follow a path, home in on the player and respawn at its start
	/// position.
	/// </summary>
	public class CDralaviaAIWalk : AISimpleWalk 
	{
		public  GameObject		ItemVisualObject;		// optional, object with the sprite renderer that should be deactivated on death	

		[HideInInspector]
		public CDralaviaAnimationStart 	ItemAnimationStartScript;

		public  bool			PathModeActivated;		// if set to true the enemy will walk up to the specifief end points and turn around there
		public 	Vector3			PathLeftEnd;			// left/lower end of the path (relative to the objects original position)
		public 	Vector3			PathRightEnd; 			// right/upper end of the path (relative to the objects original position)

		[HideInInspector]
		public  bool			GoesRight;

		[ReadOnly]
		public  Vector3			_OriginalTransformPosition;
		[ReadOnly]
		public  bool			_OriginalTransformPositionSet;
		/// <summary>
		/// Copy of IdleMode taken in Awake so that a resetting Reinit can restore the idle state
		/// from the scene.
		/// </summary>
		protected  bool			m_StartIdleMode = false;

		public bool 			IdleMode;
		public bool 			SightPlayerCheck;
		public bool				WaitForSeasonChange;
		public bool				WaitForPlayer;

		public 	BoxCollider2D		WaitForPlayerCollider;

		public CDralaviaSeasonManager.Season		WaitForSpecialSeason;


		protected bool 			m_walkPaused;
		/// <summary>
		/// Speed held back while walking is paused; zero means nothing is held.
		/// </summary>
		protected float 		m_savedSpeed;

		protected bool			m_Turning = false;
		protected bool			m_TurningAnimation = false;

		public string			TurnAnimationName = string.Empty;
		public string			TurnRequiredAnimationName = string.Empty;
		public string			SpawnAnimationName = string.Empty;

		[ReadOnly]
		public  bool			vulnerable = true;
		public	bool			ChangeSpriteDirection = true;		// should the sprite direction flipped when changing the movement direction?
		public  bool			WalkOnGround = true;			// should the enemy terminate movement when waling off edges

		public bool				DoSpawn = true;
		protected bool			_active;
		protected bool			m_SpawnStartDetection = false;
		protected bool			m_Spawning = false;
		protected bool			m_SpawningStarted = false;
		protected bool			m_SpawningFinished = false;
		protected Vector3 		m_SpawnStartPosition;
		public float			ReSpawnTime = 2.0f;

		public float 			SightDistance = 4;     	 		// The distance the ray should extend to
		public Vector2			RaycastOriginOffset = new Vector2(0, 0);

		protected bool			m_Homing = false;
		public float			HomingDistance = 3; 	  		// The distance the ray should extend to
		protected GameObject	m_HomingObject;
		public float			HomingMinDistToChangeDirection = 1.0f;
		protected bool			m_HomingRestrictedToPathRange = false;

		public bool	Spawning { get { return m_Spawning; } }
		public bool	Paused { get { return m_walkPaused; } }  //is the AI paused?
		public bool	Homing { get { return m_Homing; } }

		/// <summary>
		/// Set by RequestDeactivateIdleMode; Update only acts on it once spawning has finished, so
		/// idle is not left mid-spawn.
		/// </summary>
		private bool			m_requestEndIdle = false;

		/// <summary>
		/// The four Can* hooks all return false here; subclasses switch on spawning, back sight,
		/// homing and ending idle.
		/// </summary>
		public virtual bool CanSpawn()
		{
			return false;
		}

		public virtual bool CanCheckBack()
		{
			return false;
		}

		public virtual bool CanHoming()
		{
			return false;
		}

		public virtual bool CanEndIdle()
		{
			return false;
		}

		/// <summary>
		/// Initialization
		/// </summary>
		protected override void Awake () 
		{
			LevelManager.Instance.AddEnemyScript(this, GetComponent<CDralaviaCorgiController>() );
			OptimizedMode = true;

			// Must be read before Init, which pauses walking based on IdleMode.
			m_StartIdleMode = IdleMode;

			if (CanSpawn())
				m_SpawnStartPosition = transform.position;

			Init ();

			// sets the default values of WalkOnGround depending on the start position of the enemy
			if (transform.position.y > 1)
			{
				WalkOnGround = false;
			}
			else 
			{
				WalkOnGround = true;
			}           

			SetHoleDetectionValues ();
		}

		public virtual void SetHoleDetectionValues()
		{
			if (WalkOnGround)
			{
				HoleDetectionOffset = new Vector3 (0, 1f, 0);
				HoleDetectionRaycastLength = 1.5f;
			}
			else 
			{
				HoleDetectionOffset = new Vector3 (0, 1f, 0);
				HoleDetectionRaycastLength = 1f;
			}
		}

		public override void Init()
		{
			base.Init ();
			SetConfigData ();

			// base.Awake runs after SetConfigData so that the configured values are in place
			// before the base setup and the animator lookups below.
			base.Awake ();

			HasParameterAttackTrigger = _animator.HasParameterOfType("Attack",AnimatorControllerParameterType.Trigger);
			HasParameterSpawn= _animator.HasParameterOfType("Spawn",AnimatorControllerParameterType.Bool);
			HasParameterIdle = _animator.HasParameterOfType("Idle",AnimatorControllerParameterType.Bool);
			HasParameterResetAni = _animator.HasParameter("ResetAni");
			HasParameterActiveWalk = _animator.HasParameterOfType("ActiveWalk",AnimatorControllerParameterType.Bool);

			// pause walking here
			if (IdleMode || (DoSpawn && !string.IsNullOrEmpty(SpawnAnimationName)))
			{
				WalkPause();
			}

			if (ItemSpriteCollider == null)
			{
				ItemSpriteCollider = gameObject.GetComponent<BoxCollider2D>();

			}

			if (ItemSpriteCollider != null)
			{
				ItemSpriteCollider.enabled = true;
			}

			// Layer 0 is forced on every init, whatever layer the scene gave the object.
			gameObject.layer = 0;
			if (SpawnAnimationName != null && SpawnAnimationName != string.Empty)
			{
				if (DoSpawn)
				{
					if (!m_SpawnStartDetection)
					{
						m_Spawning = true;
					}

					if (_controller != null)
					{
						// The controller stays off while spawning and is only re-enabled by
						// CheckSpawnAnimation when the spawn animation ends.
						_controller.enabled = false;
					}
				}
			}

			if (HasParameterIdle)
			{
				if (IdleMode)
				{
					_animator.SetBool(CDralaviaAnimationStrings.IdleHash, true);
				}
				else 
				{
					_animator.SetBool(CDralaviaAnimationStrings.IdleHash, false);
				}
			}

			if (HasParameterSpawn)
			{
				if (DoSpawn )
				{
					_animator.SetBool(CDralaviaAnimationStrings.SpawnHash, true);

                    if (CGenerals.IsOnScreen(transform.position))
                    {
                        CAudioManager.Instance.PlayAndFadeIn("sfx_eny_spawn_00");
                    }
				}
				else 
				{
					_animator.SetBool(CDralaviaAnimationStrings.SpawnHash, false);
				}
			}
		}

		public override void Reinit(bool _reset)
		{
			if (_reset)
			{
				IdleMode = m_StartIdleMode;
				m_Homing = false;
				m_HomingObject = null;
			}

			m_walkPaused = false;
			// A saved speed of zero means walking was not paused, so the current speed is kept.
			if (m_savedSpeed != 0 )
			{
				if (m_PathMovementScript != null)
				{
					m_PathMovementScript.Speed = m_savedSpeed;
				}
				else 
				{
					Speed = m_savedSpeed;
				}
			}
			m_savedSpeed = 0;

			if (HasParameterResetAni)
			{
				_animator.SetTrigger (CDralaviaAnimationStrings.ResetAniHash);
			}

			m_Turning = false;
			m_TurningAnimation = false;

			m_Spawning = false;
			m_SpawningStarted = false;
			m_SpawningFinished = false;

			m_requestEndIdle = false;

			// Only true after Start, so a Reinit before Start leaves the position unchanged.
			if (_OriginalTransformPositionSet)
			{
				transform.position = _OriginalTransformPosition;
			}
			_direction = _initialDirection;
			transform.localScale = _initialScale;

			base.Reinit(_reset);
		}

		public override void ChangeActiveUpdate(bool _active)
		{
			base.ChangeActiveUpdate(_active);

			if (HasParameterActiveWalk)
			{
				_animator.SetBool (CDralaviaAnimationStrings.ActiveWalkHash, _active);
			}
		}

		protected virtual void SetConfigData()
		{
			SetBalancingDataAP("APEnemyVinemanAGroup");
			SetBalancingDataHP("HPEnemyVinemanA");
			SetBalancingDataVC("VCEnemyVinemanAGroup");
		}

		protected virtual void Start() 
		{
			// activate walk
			_active = true;

			// save the enemies original position once for path calculations
			_OriginalTransformPositionSet = true;
			_OriginalTransformPosition = transform.position;
		}

		/// <summary>
		/// Called every frame, basically handles the enemies main logic.
		/// </summary>
		protected override void Update () 
		{
			// While waiting, nothing else runs until season B is current; the check happens in the
			// frame the season is seen, and that frame still returns.
			if (WaitForSeasonChange)
			{
				if (CDralaviaSeasonManager.Instance.IsCurrentSeason(CDralaviaSeasonManager.Instance.SeasonB))
				{
					WaitForSeasonChange = false;
				}
				return;
			}


			if (!m_ActiveUpdate)
			{	
				return;
			}

			// Spawning blocks all other behaviour, including base movement, until the spawn
			// animation has played and left.
			if (m_Spawning || (DoSpawn && m_SpawnStartDetection))
			{
				CheckSpawnAnimation();
				return;
			}

			if (m_SpawningFinished && m_requestEndIdle)
			{
				DeactivateIdleMode();
				m_requestEndIdle = false;
			}

			if (m_Turning)
			{
				// check turn animation 
				CheckTurn();
			}

			bool isOnPathEnd = false;
			if (PathModeActivated)
			{
				isOnPathEnd = CheckForPathEnd();
			}

			// check sight back 
			if (CanCheckBack())
			{
				if (CheckPlayerInBackRange())
				{
					ChangeDirectionManual(false);
					return;
				}
			}

			// check sight 
			if (IdleMode && !m_Turning && !Spawning && SightPlayerCheck)
			{
				// check sight front
				if (CheckPlayerInSightRange())
				{
					ActivateWalk();
				}
			}

			// check homing 
			if (CanHoming () && !IdleMode)
			{
				// With homing tied to the path range, reaching a path end skips homing for that
				// frame, so the path turn takes priority.
				if (!m_HomingRestrictedToPathRange || isOnPathEnd == false)
				{
					if (m_HomingObject == null)
					{
						// check homing range
						CheckPlayerInHomingRange();
					}

					// A homing turn replaces the base update for this frame.
					if (CheckHomingObject())
					{
						return;
					}
				}
			}

			base.Update ();
		}

		/// <summary>
		/// Spawn state machine: wait for the spawn animation to start, then for it to end, then
		/// resume walking and re-enable the controller. With start detection on, entering the
		/// animation is what starts spawning.
		/// </summary>
		protected void CheckSpawnAnimation()
		{
			bool inAnimation = _animator.GetCurrentAnimatorStateInfo(0).IsName(SpawnAnimationName);
			if (!m_Spawning && m_SpawnStartDetection && inAnimation == true)
			{
				m_Spawning = true;
				return;
			}

			if (!m_Spawning)
			{
				return;
			}

			// Before the animation has been seen, its absence means it has not started yet, not
			// that it has finished.
			if (!m_SpawningStarted && inAnimation)
			{
				m_SpawningStarted = true;
			}
			else if (!m_SpawningStarted && !inAnimation)
			{
				return;
			}

			if (inAnimation == true)
			{
				return;
			}

			m_Spawning = false;
			m_SpawningFinished = true;

			if (m_SpawnStartDetection)
			{
				// With start detection, spawning is one-off, so DoSpawn is cleared to stop Update
				// from re-entering the spawn check.
				DoSpawn = false;
			}

			if (!IdleMode)
			{
				WalkResume();
			}

			if (_controller != null)
			{
				_controller.enabled = true;
			}
		}
		protected override void CheckForHoles()
		{
			// The ray starts half the collider width ahead of centre in the walking direction,
			// lifted by HoleDetectionOffset.y and lowered by half the scale height. Example: width
			// 1, offset (0,1), scale y 1, x 0, y 0, moving right gives (0.5, 0.5).
			Vector2 rayOrigin = new Vector2 (transform.position.x + _direction.x * (HoleDetectionOffset.x + Mathf.Abs(GetComponent<BoxCollider2D>().bounds.size.x)/2.0f), transform.position.y + HoleDetectionOffset.y - transform.localScale.y / 2.0f);

			LayerMask mask = (1 << 8) | (1 << 11) | (1 << 18) | (1 << 20) | (1 << 25) | (1 << 30);
 
			// Only ground on these layers counts; no hit within the ray length means an edge
			// ahead.
			RaycastHit2D raycast = MMDebug.RayCast (rayOrigin,  Vector2.down, HoleDetectionRaycastLength, mask, Color.yellow);

			// if the sight check doesn't hit anything, we change our moving direction
			if (!raycast)
			{
				ChangeDirection();
			}
		}

		protected virtual bool CheckForPathEnd()
		{
			if (!PathModeActivated || !_OriginalTransformPositionSet)
			{
				return false;
			}

			// Path ends are offsets from the start position. Example: start x 10 and PathLeftEnd.x
			// -3 turns a left-moving enemy at x <= 7.
			if ((_direction.x < 0 && transform.position.x <= (_OriginalTransformPosition.x + PathLeftEnd.x)) ||
				(_direction.x > 0 && transform.position.x >= (_OriginalTransformPosition.x + PathRightEnd.x)) )
			{
				// if the object is going left and its position is further left (smaller) than the left path end or its going right and its position is further right (greater) than the right path end, then change directions and go the way back
				ChangeDirection();

				if (m_HomingRestrictedToPathRange)
				{
					DeactivateHoming();
				}
				return true;
			}
			return false;
		}

		protected virtual bool CheckPlayerInSightRange()
		{
			if (CGenerals.OptimizedAIRaycasts && ActivatedRaycasts == false)
				return false;

			Vector2 rayOrigin = new Vector2 (transform.position.x + RaycastOriginOffset.x, transform.position.y + RaycastOriginOffset.y);

			// Only the Player layer is tested, so walls between the enemy and the player do not
			// block sight.
			int playerLayer = 1 << LayerMask.NameToLayer("Player");
			RaycastHit2D raycast = MMDebug.RayCast (rayOrigin, _direction, SightDistance, playerLayer, Color.yellow) ;
        
			// if the sight check hits no player - we go back		
			if(!raycast )
			{
				return false;
			}

			return true;
		}

		protected bool CheckPlayerInHomingRange()
		{
			float dist = Vector2.Distance((Vector2)CDralaviaGameManager.GetInstance().Player.transform.position, (Vector2)transform.position);
			if (dist > HomingDistance)
			{
				return false;
			}

			if (CanHoming())
			{
				ActivateHoming(CDralaviaGameManager.GetInstance().Player.gameObject);
			}
			return true;
		}

		protected virtual bool CheckPlayerInBackRange()
		{
			if (!CanCheckBack())
			{
				return false;
			}

			if (CGenerals.OptimizedAIRaycasts && ActivatedRaycasts == false)
				return false;

			Vector2 rayOrigin = new Vector2 (transform.position.x + RaycastOriginOffset.x, transform.position.y + RaycastOriginOffset.y);

			Vector2 dir = _direction;
			dir.x *= -1;
			int playerLayer = 1 << LayerMask.NameToLayer("Player");
			// The back ray uses HomingDistance, not SightDistance.
			RaycastHit2D raycast = MMDebug.RayCast (rayOrigin, dir, HomingDistance, playerLayer, Color.yellow) ;

			// if the sight check hits no player - we go back		
			if(!raycast )
			{
				return false;
			}

			return true;
		}

		 protected  bool CheckHomingObject()
		{
			if (!CanHoming())
			{
				return false;
			}

			// Unity's null check also treats a destroyed target as not set.
			if (m_HomingObject == null)
			{
				return false;
			}

			float dist = m_HomingObject.transform.position.x - transform.position.x;
			// Gap in x below this distance keeps the current direction, which avoids flipping back
			// and forth when the enemy is level with its target.
			if (Mathf.Abs(dist) < HomingMinDistToChangeDirection)
			{
				// no changes
				return false;
			}

			if (m_HomingObject.transform.position.x > transform.position.x)
			{
				if (_direction.x < 0)
				{
					// to far away from destination, just change the moving direction 
					ChangeDirectionManual(false);
					return true;
				}
			}
			else if (m_HomingObject.transform.position.x < transform.position.x)
			{
				if (_direction.x > 0)
				{
					// to far away from destination, just change the moving direction 
					ChangeDirectionManual(false);
					return true;
				}
			}

			return false;
		}

		protected virtual void ActivateWalk()
		{
			DeactivateIdleMode ();

			WalkResume();

			if (CanHoming())
			{
				ActivateHoming (CDralaviaGameManager.GetInstance().Player.gameObject);
			}
		}

		public virtual void ActivateHoming(GameObject _target)
		{
			if (!CanHoming())
			{
				return;
			}

			// An existing target is kept; a new one is only taken after DeactivateHoming or Reinit
			// clears it.
			if (m_HomingObject == null)
			{
				m_HomingObject = _target;
			}
			m_Homing = true;
		}

		protected virtual void DeactivateHoming()
		{
			m_HomingObject = null;
			m_Homing = false;
		}

		public virtual void ChangeDirectionManual(bool _force)
		{
			ChangeDirection (_force);
		}

		/// <summary>
		/// returns the current moving direction of the AI as a vector
		/// </summary>
		/// <returns></returns>
		 public Vector2 GetDirection() 
		{
			return _direction;
		}

		// pause walking and store previous values so that walking can continue after re-/spawns	
		protected virtual void WalkPause()
		{
			// Guard against pausing twice, which would overwrite the saved speed with 0.
			if (m_walkPaused)
			{
				return;
			}
			m_walkPaused = true;
			m_savedSpeed = Speed;
			Speed = 0;
		}

		// resume walking and reset previous values	
		protected virtual void WalkResume()
		{
			if (!m_walkPaused)
			{
				return;
			}
			Speed = m_savedSpeed;
			m_walkPaused = false;
		}

		/// <summary>
		/// Changes the direction of the movement, usually from left to right and vice versa, and resets the enemy's path.
		/// </summary>
		protected override void ChangeDirection()
		{
			// While homing, hole and path turns from the base class are ignored; only
			// CheckHomingObject turns the enemy.
			if (m_Homing)
			{
				return;
			}

			ChangeDirection (false);
		}

		protected virtual void ChangeDirection(bool _force)
		{
			ChangeDirection (_force, false);
		}

		protected virtual void ChangeDirection(bool _force, bool _forceChangeSpriteDirection)
		{
			// return of the enemy is currently turning
			if (m_Turning)
			{
				return;
			}

			// Forced turns skip the animation and flip straight away.
			if (TurnAnimationName != null 
				&& TurnAnimationName != string.Empty
				&& IsTurnAllowed()
				&& !_force)
			{
				Turn();
			}
			else 
			{
				// change direction 
				_direction = -_direction;
				if (ChangeSpriteDirection || _forceChangeSpriteDirection)
				{
					// Negating the x scale mirrors the sprite in step with the new direction.
					transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
				}
			}
		}

		protected bool IsTurnAllowed()
		{
			if (TurnAnimationName == null || TurnAnimationName == string.Empty)
			{
				return false;
			}

			if (TurnRequiredAnimationName != null && TurnRequiredAnimationName != string.Empty)
			{
				if (!_animator.GetCurrentAnimatorStateInfo(0).IsName(TurnRequiredAnimationName))
				{
					// reqired animation is not active -  abort turing
					return false;
				}
			}
			return true;
		}

		protected void Turn()
		{
			m_Turning = true;
			// trigger turn animation
			_animator.SetTrigger (CDralaviaAnimationStrings.TurnHash);

			// change direction 
			base.ChangeDirection();

			// stop walk 
			WalkPause();
		}

		protected void CheckTurn()
		{
			if (!m_Turning)
			{
				return;	
			}

			// With no animation name, TurnEnd runs but the checks below still run in the same
			// frame.
			if (TurnAnimationName == null || TurnAnimationName == string.Empty)
			{
				TurnEnd();
			}
				
			// wait till animation is running
			if (!m_TurningAnimation)
			{
				if (_animator.GetCurrentAnimatorStateInfo(0).IsName(TurnAnimationName))
				{
					m_TurningAnimation = true;
				}
				else 
				{
					return;
				}
			}

			// wait till animation is done
			if (!_animator.GetCurrentAnimatorStateInfo(0).IsName(TurnAnimationName))
			{
				// finished 
				TurnEnd();
			}
		}

		protected void TurnEnd()
		{		
			// stop turning
			m_Turning = false;
			m_TurningAnimation = false;

			// resume walk
			WalkResume();
		}

		public override void onPlayerRespawnInThisCheckpoint(CheckPoint checkpoint, CharacterBehavior player)
		{
		}

		protected virtual void OnDrawGizmos() 
		{
			if (!PathModeActivated)
			{
				return;
			}
		}

		public void RequestDeactivateIdleMode()
		{
			m_requestEndIdle = true;
		}

		public virtual void DeactivateIdleMode()
		{
			IdleMode = false;
			if (HasParameterIdle)
			{
				_animator.SetBool(CDralaviaAnimationStrings.IdleHash, false);
			}
		}

		public void Respawn()
		{
			if (!CanSpawn() || !DoSpawn || !ReSpawn)
			{
				return;
			}

			transform.position = m_SpawnStartPosition;
			// A forced change restores the start facing instantly, without a turn animation.
			if (_direction != _initialDirection)
			{
				ChangeDirectionManual(true);
			}
			// Reinit without reset keeps IdleMode and the homing target.
			Reinit(false);

			SetBalancingDataVCDirect("CoinsEnemyGroupReSpawn");
		}

		public virtual void OnDieStart()
		{
		}
	}
}
