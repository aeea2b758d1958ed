using System;
using MoreMountains.CorgiEngine;
using UnityEngine;

namespace DRALAVIA
{
    [Serializable]
    public class CDralaviaEnemyTreestumpB : CDralaviaEnemyTreestump
    {

        protected override void SetConfigData()
	    {
	        // The base runs first, so the B keys replace the A values and the offset flip still
	        // applies.
	        base.SetConfigData();

            // damage from the creatures (apply when "touching" the player)
            SetBalancingDataAP ( "APEnemyTreestumpBGroup" );

            // the creatures hp
            SetBalancingDataHP ( "HPEnemyTreestumpB" );

            // the creatures value for the creature inventar
            SetBalancingDataVC ( "VCEnemyTreestumpBGroup" );
        }

        protected override int GetProjectileAP()
	    {
	        // Unlike the base, this value is neither scaled by difficulty nor clamped to 10.
	        return CStaticDataManager.Instance.GetInt( "APEnemyTreestumpBProjectile" );
	    }
    }
}
