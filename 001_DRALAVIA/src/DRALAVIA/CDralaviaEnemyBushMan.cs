using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;

namespace DRALAVIA
{
    /// <summary>
    /// Components for the simple enemy walk attacker jump preset
    /// </summary>
    [System.Serializable]
    public class CDralaviaEnemyBushman : CDralaviaAIAttackWalk
    {
		public GameObject m_spawnParticle;

		public CDralaviaEnemyBushman() { }

        /// <summary>
        /// Override, to spawn Bushman only in special mode
        /// </summary>
        public override bool CanSpawn()
		{
			return true;
		}

		protected override void Awake()
		{
			base.Awake();

            // Cached once, so the animator parameter is only set on controllers that define it.
            HasParameterActiveWalk = _animator.HasParameterOfType("ActiveWalk", AnimatorControllerParameterType.Bool);
		}

		public override void Init()
		{
            // Stores the prefab speed only on the first Init, so the difficulty scaling below
            // always starts from the unscaled value.
            if (m_initSpeed < 0)
                m_initSpeed = Speed;

			base.Init();
		}

		/// <summary>
		/// Override, so AIAttack object can jump on holes while chasing the player with homing ability
		/// </summary>
		public override bool CanHoming()
		{
			return true;
		}

		protected override void SetConfigData()
        {
            // Scales from the stored prefab speed. For example, an initial speed of 2 with a
            // difficulty factor of 1.5 gives 3.
            Speed = m_initSpeed * CDralaviaGameDataManager.Instance.DifficultySpeed();
            SetBalancingDataAP("APEnemyBushmanGroup");
            SetBalancingDataHP("HPEnemyBushman");
            SetBalancingDataVC("VCEnemyBushmanGroup");
		}

		/// <summary>
		/// Override of display logic, to test for active walk if needed
		/// </summary>
		public override void ChangeActiveUpdate(bool _active)
		{
			base.ChangeActiveUpdate(_active);
			if (HasParameterActiveWalk)
				_animator.SetBool(CDralaviaAnimationStrings.ActiveWalkHash, _active);

            // Spawn effects play only when the enemy becomes active, spawning is enabled and a
            // particle prefab is assigned. The sound plays only if the enemy is on screen.
            if (_active && DoSpawn && m_spawnParticle)
            {
                if (CGenerals.IsOnScreen(transform.position))
                    CAudioManager.Instance.PlayAndFadeIn("sfx_eny_spawn_00", PlayType.PreInGame);

                Vector3 pos = transform.position;
                pos.y += 0.5f;
                GameObject go = Instantiate(m_spawnParticle, pos, Quaternion.identity) as GameObject;
                // The particle instance removes itself after 1.5 seconds.
                Destroy(go, 1.5f);
            }
        }

        protected override void AttackSound() =>
            CAudioManager.Instance.PlayAndFadeIn("sfx_eny_vineman_attack_00", PlayType.PreInGame);
    }
}
