using MoreMountains.CorgiEngine;
using UnityEngine;

namespace DRALAVIA
{
    /// <summary>
    /// Components for the simple enemy crow B
    /// that dives into the ground and then flies away
    /// </summary>
    [System.Serializable]
    public class CDralaviaEnemyCrowB : CDralaviaEnemyCrow
    {
        public CDralaviaEnemyCrowB() { }

        /// <summary>
        /// Override, to spawn crow only in special mode
        /// </summary>
        public override bool CanSpawn() => false;

        /// <summary>
        /// Override function
        /// </summary>
        protected override void SetConfigData()
        {
			Speed = 4f;
            m_SpawnStartDetection = true;
            WaitForSeasonChange = false;

            SetBalancingDataAP("APEnemyCrowBGroup");
            SetBalancingDataHP("HPEnemyCrowB");
            SetBalancingDataVC("VCEnemyCrowBGroup");
        }

        /// <summary>
        /// Override, to start the correct underlaying projectile object
        /// </summary>
        protected override void StartBomb()
        {
            if (m_Bomb == null)
                return;

            // Only CrowB projectiles get the Fly state; other projectile types are just released.
            if (m_Bomb as CDralaviaProjectileCrowB != null)
                (m_Bomb as CDralaviaProjectileCrowB).SetState(CDralaviaProjectileCrowB.ProjectileState.Fly);

            base.StartBomb();
        }
    }
}
