using System;
using MoreMountains.Tools;
using UnityEngine;

namespace DRALAVIA
{
    public class CDralaviaAI : MonoBehaviour, IStateSerializer
    {
        protected bool m_UpdateCalled = false;

        [HideInInspector]
        public bool Died = false;
        protected bool m_tmpIsDied = false;

        public CDralaviaAnimationStart AnimationStart;
        protected CDralaviaCorgiController _controller; 

        [HideInInspector]
        public bool OptimizedMode = true;
        [HideInInspector]
        public bool DoSerialize = true;

        public bool ReSpawn = true;
        
        protected bool m_ActiveUpdate = true;

        public bool ActivatedRaycasts = true;

		[HideInInspector]
        public CDralaviaPathMovement m_PathMovementScript;
        public enum EnableState
        {
            Enable,
            DisableBlocked,
            Disable,
        };

		public Collider2D ItemSpriteCollider = null;
		[HideInInspector]
		public SpriteRenderer ItemVisualSpriteRenderer;
		[HideInInspector]
		public Animator ItemVisualSpriteAnimator;
#if UNITY_PS4 || UNITY_IOS
		public RuntimeAnimatedColliderSwitch ItemVisualSpriteRuntimeCollider;
#else
		[HideInInspector]
		public RuntimeAnimatedColliderSwitch ItemVisualSpriteRuntimeCollider;
#endif

        protected OptimizedState m_tempOptimizedState = OptimizedState.None;

        private bool Registered = false;
        // balancing logic - no need to optimize performance
        private CDralaviaGiveDamageToPlayer m_Balancing_giveDamage;
        private CDralaviaHealthEnemy m_Balancing_health;
        private EnableState m_AIPathmovementStatus = EnableState.Enable;

        public OptimizedState OptimizedState
        {
            get
            {
                return m_tempOptimizedState;
            }
        }

		public virtual void ChangeActiveUpdate(bool _active)
		{
			m_ActiveUpdate = _active;
		}

        public virtual void Init()
        {
            Died = false;

            if (_controller == null)
            {
                _controller = GetComponent<CDralaviaCorgiController>();
            }

            if (m_PathMovementScript == null)
            {
				m_PathMovementScript = GetComponent<CDralaviaPathMovement>();
            }
        }

        protected virtual void Awake()
        {
            if (!Registered && DoSerialize)
            {
                // register for level state serialization
                Registered = true;
                CDralaviaLevelState.Instance.RegisterSerializer(this);
            }
        }

        protected virtual void Update()
        {
        }

        protected virtual void LateUpdate()
        {
            // called after Awake!
            if (!m_UpdateCalled)
            {
                m_UpdateCalled = true;
            }
        }

        public virtual void Reinit(bool _reset)
        {
			ActivateScripts(_reset);

            Init();

            // use temp died to ensure that only object removal is called for normally dead npcs
            // spawn is possible for dieded npcs of specific type
            m_tmpIsDied = false;
            OptimizedMode = true;

            if (m_PathMovementScript)
            {
                m_PathMovementScript.Reset();
            }

            if (!m_Balancing_health)
            {
                m_Balancing_health = GetComponentInChildren<CDralaviaHealthEnemy>();
            }
            if (m_Balancing_health)
            {
                m_Balancing_health.Reset();
            }
        }

        protected virtual void ActivateScripts(bool _reset)
        {
            if (!_reset) return;
            if (!_controller)
            {
                _controller = GetComponent<CDralaviaCorgiController>();
            }

            if (m_tmpIsDied)
            {
                this.enabled = true;
                _controller.enabled = true;
                if (!m_PathMovementScript)
                {
					m_PathMovementScript = GetComponent<CDralaviaPathMovement>();
                }

                if (m_PathMovementScript)
                {
					m_PathMovementScript.enabled = true;
                }

                m_AIPathmovementStatus = EnableState.Enable;

                if (ItemSpriteCollider != null)
                {
                    ItemSpriteCollider.enabled = true;
                }

                if (ItemVisualSpriteRenderer != null)
                {
                    ItemVisualSpriteRenderer.enabled = true;
                }

                ChangeActiveUpdate(true);
                _controller.ChangeActiveUpdate(true);
            }
            else

            if (ReSpawn)
            {
                this.enabled = true;
                _controller.enabled = true;
                ChangeActiveUpdate(true);
                _controller.ChangeActiveUpdate(true);

                if (ItemVisualSpriteAnimator != null)
                {
                    ItemVisualSpriteAnimator.enabled = true;
                }

                if (m_PathMovementScript)
                {
					m_PathMovementScript.enabled = true;
                }

                m_AIPathmovementStatus = EnableState.Enable;

                if (ItemVisualSpriteRuntimeCollider != null)
                {
                    ItemVisualSpriteRuntimeCollider.enabled = true;
                }
            }
            _controller.SetSpeed(Vector2.zero);
            _controller.SetForce(Vector2.zero);
            SetOptimizedState(OptimizedState.None);
        }

        protected void SetBalancingDataAP(string _APStaticGroupName)
        {
            if (!m_Balancing_giveDamage)
            {
                m_Balancing_giveDamage = GetComponentInChildren<CDralaviaGiveDamageToPlayer>();
            }

            if (!m_Balancing_giveDamage)
            {
                CDralaviaDebug.LogError("Set balancing data ap Error!");
            }


			int damage = CGenerals.GetAPValue(CStaticDataManager.Instance.GetInt(_APStaticGroupName));



            damage = (int)(damage * CDralaviaGameDataManager.Instance.DifficultyAP());

			damage = ((damage > 10) && (damage < 20)) ? (damage = 20) /* 10 is useless at stage building start area, because it is handled like undamage*/
            : ((damage >= 10) ? damage : 10); // 10 = UNDAMAGE - no AP loss

			damage = (((damage > 40) && (damage < 50))  ? (damage = 40): damage); // 40 =DODGE - no AP loss , no vibration

			m_Balancing_giveDamage.DamageToGive = damage;
        }

		protected int GetBalancingDataProjectile(string _APStaticGroupName)
		{
			int damage = CStaticDataManager.Instance.GetInt(_APStaticGroupName);
			damage = (int)(damage * CDralaviaGameDataManager.Instance.DifficultyAP());

			damage = ((damage > 10) && (damage < 20)) ? (damage = 20) /* 10 is useless at stage building start area, because it is handled like undamage*/
            : ((damage >= 10) ? damage : 10); // 10 = UNDAMAGE - no AP loss

			damage = (((damage > 40) && (damage < 50)) ? (damage = 40) : damage); // 40 =DODGE - no AP loss , no vibration

			return damage;
		}

        protected void SetBalancingDataHP(string _HPStaticName)
        {
            if(!m_Balancing_health)
            {
                m_Balancing_health = GetComponentInChildren<CDralaviaHealthEnemy>();
            }

            if (!m_Balancing_health)
            {
                CDralaviaDebug.LogError("Set balancing data hp Error!");
            }

            int health = CStaticDataManager.Instance.GetInt(_HPStaticName);
            health = (int)(health * CDralaviaGameDataManager.Instance.DifficultyHP());

            m_Balancing_health.InitialHealth = health > 0 ? health : 1;
        }

        protected void SetBalancingDataVC(string _VCStaticGroupName)
        {
            if (!m_Balancing_health)
            {
                m_Balancing_health = GetComponentInChildren<CDralaviaHealthEnemy>();
            }

            if (!m_Balancing_health)
            {
                CDralaviaDebug.LogError("Set balancing data vc Error!");
            }

			m_Balancing_health.VC = CGenerals.GetLootValue(CStaticDataManager.Instance.GetInt(_VCStaticGroupName));
        }

        public void SetBalancingDataVCDirect(string _VCStaticName)
        {
            if (!m_Balancing_health)
            {
                m_Balancing_health = GetComponentInChildren<CDralaviaHealthEnemy>();
            }

            if (!m_Balancing_health)
            {
                CDralaviaDebug.LogError("Set balancing data vc direct Error!");
            }

            m_Balancing_health.VC = CStaticDataManager.Instance.GetInt(_VCStaticName);
        }

        public bool IsBlockedHorizontal()
        {
            bool bRet = false;

            if (!_controller)
            {
                _controller = GetComponent<CDralaviaCorgiController>();
            }

            bRet = _controller.State.IsCollidingRight || _controller.State.IsCollidingLeft;

            if (!bRet && ((object)this as CDralaviaAIWalk) != null)
            {
                // public change view state
                bRet = ((object)this as CDralaviaAIWalk).Paused;
            }
            return bRet;
        }

        public virtual void SetOptimizedState(OptimizedState _state)
        {
            m_tempOptimizedState = _state;
        }

        // state save

        public CDralaviaObjectState CaptureState()
        {
            CSerializedIASAI ret = new CSerializedIASAI();
            ret.Died = Died;
            return ret;
        }

        public virtual void ResetToState(CDralaviaObjectState State)
        {
            // state can be restored multipe times 
            // update must be called before restoring state
            if (!m_UpdateCalled) return;

            CSerializedIASAI obj = (CSerializedIASAI)State;
            if (!obj.Died)
            {
				try
				{
					var _health = GetComponentInChildren<CDralaviaHealthEnemy>(true);
					if (_health != null)
					{
                    	_health.OnStateReset();
					}
				}
				catch (Exception _e)
				{
					Debug.LogException( _e );
				}

				try
				{
                if(this.gameObject == null)
	                {
		                CDralaviaDebug.LogError( "ResetToState: gameobject invalid! ObjType: " + obj.GetType());
	                    return;
	                }

	                m_tmpIsDied = Died;
	                Died = false;
	                this.gameObject.SetActive(true);
	                this.enabled = true;
	                // call init to have correct values for deactivated npcs
	                Reinit(true);
				}
				catch (Exception _e)
				{
					Debug.LogException( _e );
				}
			}
            else
            {
                return;
            }
        }

        public virtual void DestroyObject()
        {
            gameObject.SetActive(false);
        }

        protected float GetPlayerDistance()
        {
            if (CDralaviaGameManager.GetInstance() == null || CDralaviaGameManager.GetInstance().Player == null) return -1000.0f;

            return Vector2.Distance(transform.position, CDralaviaGameManager.GetInstance().Player.transform.position);
        }

        public virtual bool IsEnvironmentDamageAllowed()
        {
            return false;
        }

        public virtual bool IsOptimizedModeAllowed()
        {
            return OptimizedMode;
        }

        public virtual bool IsAnimationStartLogicAllowed( CDralaviaAnimationStart _aniStartScript )
        {
            return true;
        }

        public void SetPathmovement(bool _state, bool _force)
        {
            if (!m_PathMovementScript) return;


            if (m_AIPathmovementStatus == EnableState.DisableBlocked && !_force) return;

            if (_state && _force)
            {
                m_AIPathmovementStatus = EnableState.Enable;
				m_PathMovementScript.enabled = true;
            }
            else if (_state && !_force && m_AIPathmovementStatus != EnableState.DisableBlocked)
            {
                m_AIPathmovementStatus = EnableState.Enable;
				m_PathMovementScript.enabled = true;
            }

            if (!_state && _force)
            {
                m_AIPathmovementStatus = EnableState.DisableBlocked;
				m_PathMovementScript.enabled = false;
            }
            else if (!_state && !_force && m_AIPathmovementStatus != EnableState.DisableBlocked)
            {
                m_AIPathmovementStatus = EnableState.Disable;
				m_PathMovementScript.enabled = false;
            }
        }
    }
}
