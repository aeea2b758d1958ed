using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;

namespace DRALAVIA
{
    /// <summary>
    /// Components for the simple enemy dragonfly
    /// </summary>
    [System.Serializable]
    public class CDralaviaEnemyDragonfly : CDralaviaAIFlight
    {
        public CDralaviaEnemyDragonfly() { }

        /// <summary>
        /// Override, to spawn Dragonflies only in special mode
        /// </summary>
        public override bool CanSpawn()
        {
            return true;
        }

        protected override void SetConfigData()
        {
            SetBalancingDataAP("APEnemyDragonflyGroup");
            SetBalancingDataHP("HPEnemyDragonfly");
            SetBalancingDataVC("VCEnemyDragonflyGroup");
        }

        protected override void Start()
        {
            base.Start();

            // Dragonflies fly without collision raycasts.
            _controller.ActiceRaycast = false;
        }
    }
}
