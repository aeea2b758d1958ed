/*
 * Flying summoner that hovers at its start height and hops upward while a homing target is within
 * three units vertically, then falls back and hovers again. Each attack summons up to two walking
 * enemies on the ground to its left and right. The spots are clamped to its path range, and the
 * count is capped by how many summons are still active. Summons are tracked and destroyed on
 * Reinit and when the shaman is destroyed. Ending homing starts a two-second delay that blocks new
 * homing.
 */
using UnityEngine;
using MoreMountains.Tools;
using System.Collections.Generic;

namespace DRALAVIA
{
    [System.Serializable]
    public class CDralaviaEnemyShaman : CDralaviaAIAttackFlight
    {
		public CDralaviaAIWalk SummonEnemy;			// enemy that will be spawned
		public float MoveHeightDefault = 0.5f;	// height to hover
		public int MaxEnemySpawnCount = 4;		// max summoning
		/// <summary>
		/// Grows with every summon and is only cleared on Reinit, so it can hold destroyed or
		/// inactive entries.
		/// </summary>
		private List<CDralaviaAIWalk> m_SpawnedList = new List<CDralaviaAIWalk>();		// all spawned list
		private MoveState m_State;				// attack movement state
		private float m_CurrentMoveHeight;
		private Vector2 m_StartPosition;        // hover start position
		private float m_HomingDelayTimer;
		private Transform m_LevelEnemies;

		public enum MoveState
		{
			Hover,
			MoveUp,
			Peak,
			MoveDown
		}
		#region BaseFunctions
		// enemy data setup
		protected override void SetConfigData ()
		{
			m_HomingRestrictedToPathRange = true;
			SetBalancingDataAP("APEnemyShamanGroup");
			SetBalancingDataHP("HPEnemyShaman");
			SetBalancingDataVC("VCEnemyShamanGroup");
		}

		protected override void Awake ()
		{
			// The hover baseline is the position the shaman has on Awake; MoveDown stops the fall
			// once the shaman drops to this height.
			m_StartPosition = transform.position;
			base.Awake ();
		}

		protected override void Start()
		{
			base.Start();
			_controller.State.IsCollidingBelow = true;
			m_CurrentMoveHeight = MoveHeightDefault;
		}

		protected virtual void OnDestroy()
		{
			foreach(var temp in m_SpawnedList)
			{
				if(temp != null)
				{
					if(temp.gameObject != null)
					{
						Destroy(temp.gameObject);
					}
				}
			}
		}


		public override bool CanHoming()
		{
			return true;
		}

		public override void Reinit(bool _reset)
		{
			base.Reinit(_reset);
			foreach(var temp in m_SpawnedList)
			{
				if(temp != null)
				{
					Destroy(temp.gameObject);
				}
			}
			m_SpawnedList.Clear();
		}

		protected override void Update()
		{
			base.Update();
			UpdateBasePosition();
			switch(m_State)
			{
				case MoveState.Hover:
				break;
				case MoveState.MoveUp:
					// The rise ends at its apex, when vertical speed is no longer positive, or
					// when CGenerals reports the shaman outside the vertical screen bounds.
					if((_controller.Speed.y <= 0) || CGenerals.IsOutOfVerticalScreen(transform, new Vector3(2f, 2f, 0f)))
					{
						_controller.GravityActive(false);
						_controller.SetVerticalForce(0f);
						m_State = MoveState.Peak;
					}
				break;
				case MoveState.Peak:
					// Peak lasts a single frame: gravity is restored and the fall begins.
					_controller.GravityActive(true);
					m_State = MoveState.MoveDown;
				break;
				case MoveState.MoveDown:
					if(_controller.Parameters.Gravity != 0)
					{
						if (transform.position.y <= m_StartPosition.y) 
						{
							// Zeroing gravity and speed holds the shaman in hover until
							// UpdateBasePosition calls MoveUp again.
							_controller.Parameters.Gravity = 0f;
							_controller.SetSpeed(Vector2.zero);
							m_State = MoveState.Hover;
						}
					}
				break;
			}
			if(m_HomingDelayTimer > 0f)
			{
				m_HomingDelayTimer -= Time.deltaTime;
			}
		}

		// move in height function
		public void MoveUp()
		{
			if(m_CurrentMoveHeight > 0)
			{
				// Example: height 0.5 with gravity -3 gives an initial speed of sqrt(3) ≈ 1.73.
				_controller.Parameters.Gravity = -3;
				_controller.SetVerticalForce( Mathf.Sqrt( 2f * m_CurrentMoveHeight * Mathf.Abs(_controller.Parameters.Gravity) ) );
				m_State = MoveState.MoveUp;
			}
		}
		protected void UpdateBasePosition()
		{
			if(m_HomingObject == null)
			{
				return;
			}
			//retrict to player verticle position
			float dist = m_HomingObject.transform.position.y - transform.position.y;
			// The shaman only hops while the target is within three units above or below it.
			if(Mathf.Abs(dist) > 3f)
			{
				return;
			}
			// Called every frame; a new upward move only starts once the shaman hovers again.
			if(m_State != MoveState.Hover)
			{
				return;
			}
			MoveUp();
		}
		protected override void Attack (Vector2 _target, Vector2 _start)
		{
			float pathLeft = _OriginalTransformPosition.x + PathLeftEnd.x;
			float pathRight = _OriginalTransformPosition.x + PathRightEnd.x;
			// position calc
			Vector2 createLeftPos = _start + new Vector2(-5,0);			// spawn pos...left pos in front of shaman
			// Example: with _start.x 10 and a path from 7 to 20, the left spot is max(5, 7) = 7
			// and the right spot is min(15, 20) = 15.
			if(pathLeft > createLeftPos.x)
			{
				createLeftPos.x = pathLeft;
			}
			Vector2 createRightPos = _start + new Vector2(5,0);			// right pos behind shaman
			if(pathRight < createRightPos.x)
			{
				createRightPos.x = pathRight;
			}
			InitalizeSummonEnemy(createLeftPos,true);
			InitalizeSummonEnemy(createRightPos,false);
			CAudioManager.Instance.PlayAndFadeIn("sfx_eny_shaman_00");
		}

		protected void InitalizeSummonEnemy(Vector2 _pos,bool _rightOrientation)
		{
			// Once the list reaches the cap, only entries that still exist and are active are
			// counted, so destroyed or deactivated summons free a slot.
			if(m_SpawnedList.Count >= MaxEnemySpawnCount)
			{
				int count = 0;
				foreach(var temp in m_SpawnedList)
				{
					if(temp != null)
					{
						if(temp.gameObject.activeSelf)
						{
							++count;
						}
					}
				}
				if(count >= MaxEnemySpawnCount)
				{
					return;
				}
			}
			if(SummonEnemy != null)
			{
				Vector2 rayOrigin = _pos;					// calculate spawn pos with raycast offset and ground-constant
				Vector2 rayDirection = new Vector2(0f,-1f);
				// Casts straight down over layers 8 and 25 with a length of the shaman's y plus 3.
				// With no hit, nothing is spawned at that spot.
				RaycastHit2D spawnHit = MMDebug.RayCast(rayOrigin,rayDirection,transform.position.y + 3,(1 << 8) | (1 << 25), Color.yellow,false);
				if(!spawnHit)
				{
					return;
				}

				if(!m_LevelEnemies)
				{
					m_LevelEnemies = CGenerals.GetEnemiesParent(gameObject);
				}
				// temporal deactivate SummonEnemy object
				bool activeDummy = SummonEnemy.gameObject.activeSelf;
				// Deactivating the prefab creates the clone inactive, so it can be configured
				// before its Awake runs; the prefab's earlier active state is restored afterwards.
				SummonEnemy.gameObject.SetActive(false);
				CDralaviaAIWalk tempEnemy = null;
				if(m_LevelEnemies)
				{
					tempEnemy = Instantiate(SummonEnemy, spawnHit.point + new Vector2(0f,0.2f), transform.rotation, m_LevelEnemies);
				}
				else
				{
					tempEnemy = Instantiate(SummonEnemy, spawnHit.point + new Vector2(0f,0.2f), transform.rotation, transform);
					// Without an enemies parent, the clone is briefly parented to the shaman and
					// then detached to the scene root.
					tempEnemy.transform.SetParent(null);
				}
				//configure
				tempEnemy.DoSerialize = false;
				tempEnemy.DoSpawn = true;
				tempEnemy.IdleMode = false;
				tempEnemy.ReSpawn = false;
				if(_rightOrientation)
				{
					// Facing right is set by negating the x scale and setting both direction flags
					// before InitDirection runs.
					tempEnemy.transform.localScale = new Vector3(tempEnemy.transform.localScale.x * -1,tempEnemy.transform.localScale.y,tempEnemy.transform.localScale.z);
					tempEnemy.GoesRightInitially = true;
					tempEnemy.GoesRight = true;
				}
				tempEnemy.gameObject.SetActive(true);
				tempEnemy.Init();
				tempEnemy.InitDirection();
				tempEnemy.SetBalancingDataVCDirect("CoinsEnemyGroupReSpawn");
				SummonEnemy.gameObject.SetActive(activeDummy);

				// spawned enemies dont have idlemode...set animation component inactive
				CDralaviaAnimationStart aniStart = tempEnemy.GetComponentInChildren<CDralaviaAnimationStart>();
				if(aniStart)
				{
					aniStart.enabled = false;
					aniStart.gameObject.SetActive(false);
				}
				m_SpawnedList.Add(tempEnemy);
			}
		}
		public override void ActivateHoming(GameObject _target)
		{
			if(m_HomingDelayTimer > 0f)
			{
				return;
			}
			base.ActivateHoming(_target);
            if (!m_HomingRestrictedToPathRange)
            {
                if (PathModeActivated)
                {
                    PathModeActivated = false;
                }
            }
		}
		protected override void DeactivateHoming()
		{
			base.DeactivateHoming();
			// After homing ends, ActivateHoming is ignored for two seconds while Update counts
			// this timer down.
			m_HomingDelayTimer = 2f;
		}
		#endregion
    }
}
