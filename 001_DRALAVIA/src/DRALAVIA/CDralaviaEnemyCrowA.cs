/*
 * A crow that always flies, configured by BombType. Bone crows carry Projectile2 from the start
 * and fly without idling or waiting for a season. Nut crows start idle and spawning and wait for
 * Autumn, and they get no preloaded bomb. The Update override holds Nut crows in place until the
 * player is within KamikazeDistance in the right season and only then runs the base Fly logic.
 * StartBomb also switches a Bone projectile into its flying state before the base release.
 */
using UnityEngine;

namespace DRALAVIA
{
    /// <summary>
    /// Components for the simple enemy crow A
    /// that flies around and if in special mode can drop a bomb
    /// </summary>
    [System.Serializable]
    public class CDralaviaEnemyCrowA : CDralaviaEnemyCrow
    {
        public CrowBombType BombType;

        public MoreMountains.CorgiEngine.Projectile Projectile2;
        public Vector3 Projectile2Offset;

        public CDralaviaEnemyCrowA() { }

        /// <summary>
        /// Override, to spawn crow A
        /// </summary>
        public override bool CanSpawn() => true;

        /// <summary>
        /// Override function
        /// </summary>
        protected override void SetConfigData()
        {
			Speed = 4f;
            m_SpawnStartDetection = true;
            // Type is forced to Fly, so any Kamikaze setting from the inspector is replaced.
            Type = CrowType.Fly;

            if (BombType == CrowBombType.Bone)
            {
                DoSpawn = false;
                IdleMode = false;
                WaitForSeasonChange = false;
                WaitForSpecialSeason = CDralaviaSeasonManager.Season.None;
                // A Bone crow carries its bomb from the start.
                m_preInitBomb = true;
            }
            if (BombType == CrowBombType.Nut)
            {
                DoSpawn = true;
                IdleMode = true;
                WaitForSeasonChange = true;
                WaitForSpecialSeason = CDralaviaSeasonManager.Season.Autumn;
                // A Nut crow gets no bomb at start.
                m_preInitBomb = false;
            }

            SetBalancingDataAP("APEnemyCrowAGroup");
            SetBalancingDataHP("HPEnemyCrowA");
            SetBalancingDataVC("VCEnemyCrowAGroup");
        }

		protected override void Update()
        {
            // Returns before base.Update, so none of the base per-frame logic runs while inactive.
            if (!m_ActiveUpdate)
                return;

            if (Type == CrowType.Fly && BombType == CrowBombType.Nut)
            {
                if (!m_Player || m_Player == null)
                    SetPlayer();

                if (!m_Player)
                    return;

                // Leaves idle mode only when the player is within KamikazeDistance and any
                // required season is current.
                if (IdleMode && Mathf.Abs(CalcPlayerDistance()) < KamikazeDistance)
                {
                    if (WaitForSpecialSeason == CDralaviaSeasonManager.Season.None ||
                       (WaitForSpecialSeason != CDralaviaSeasonManager.Season.None && CDralaviaSeasonManager.Instance.IsCurrentSeason(WaitForSpecialSeason)))
                        DeactivateIdleMode();
                }

                // Returns before base.Update, so a paused Nut crow neither moves nor releases a
                // bomb.
                if (m_walkPaused)
                    return;
            }

			base.Update();
        }

        public override void InitBomb()
        {
            // Bone crows use the second prefab and offset; all other crows use the base ones.
            MoreMountains.CorgiEngine.Projectile projectile = Projectile;
            Vector3 projectileOffset = ProjectileOffset;
            if (BombType == CrowBombType.Bone) {
                projectile = Projectile2;
                projectileOffset = Projectile2Offset;
            }

            if (projectile == null)
            {
                CDralaviaDebug.LogWarning("Crow InitBomb 1: no Projectile!");
                return;
            }

            m_Bomb = Instantiate(projectile, transform.position + projectileOffset, transform.rotation);
            m_Bomb.Initialize(gameObject, transform.forward.normalized, _controller.Speed);
            m_Bomb.transform.SetParent(transform);
            m_BombRigidbody2D = m_Bomb.GetComponent<Rigidbody2D>();
            m_BombRigidbody2D.bodyType = RigidbodyType2D.Kinematic;
            // Corrects the facing right after the bomb is attached.
            CheckCalcDirection();
        }

        /// <summary>
        /// Override, to start the correct underlaying projectile object
        /// </summary>
        protected override void StartBomb()
        {
            if (m_Bomb == null)
                return;

            // Bone projectiles are put into their flying state before being detached.
            if (BombType == CrowBombType.Bone && m_Bomb as CDralaviaProjectileCrowB != null)
                (m_Bomb as CDralaviaProjectileCrowB).SetState(CDralaviaProjectileCrowB.ProjectileState.Fly);

            base.StartBomb();
        }

        public override void DeactivateIdleMode()
        {
           if (WaitForSpecialSeason != CDralaviaSeasonManager.Season.None && !CDralaviaSeasonManager.Instance.IsCurrentSeason(WaitForSpecialSeason))
               return;

            IdleMode = false;
            _animator.SetBool("Idle", false);
            // Unlike the base version, the crow resumes whether or not it spawns.
            WalkResume();

            if (Type == CrowType.Kamikaze)
                OptimizedMode = false;

            // A player to the right turns the crow and mirrors its scale so it faces the player.
            if (CDralaviaGameManager.GetInstance().Player.transform.position.x > transform.position.x)
            {
                ChangeDirectionManual(false);
                transform.localScale = new Vector3(transform.localScale.x * -1f, transform.localScale.y, transform.localScale.z);
            }
        }
    }
}
