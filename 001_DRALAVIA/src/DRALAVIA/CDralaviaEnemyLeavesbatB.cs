/*
 * Leaf bat variant that keeps all of its parent's behaviour and only reads its balancing values
 * under the B keys.
 */
using UnityEngine;
using MoreMountains.CorgiEngine;

namespace DRALAVIA
{
    [System.Serializable]
	public class CDralaviaEnemyLeavesbatB : CDralaviaEnemyLeavesbat
    {
		#region BaseFunctions
		protected override void SetConfigData ()
		{
			SetBalancingDataAP("APEnemyLeavesBatBGroup");
			SetBalancingDataHP("HPEnemyLeavesBatB");
			SetBalancingDataVC("VCEnemyLeavesBatBGroup");
		}
		#endregion

    }
}
