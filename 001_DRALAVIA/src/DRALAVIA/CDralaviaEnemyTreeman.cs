using System.Collections.Generic;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;
using INodeData = System.Collections.IEnumerator;


namespace DRALAVIA
{
	public class CDralaviaEnemyTreeman : CDralaviaAIWalk
	{
	    public override void Init()
	    {
	        m_initSpeed = 1.0f;
	        base.Init();
	    }

        protected override void SetConfigData() {
            // The base speed of 1.0 from Init is scaled by difficulty, so a difficulty factor of
            // 1.5 gives speed 1.5.
            Speed = m_initSpeed * CDralaviaGameDataManager.Instance.DifficultySpeed ();
            // damage from the creatures (apply when "touching" the player)
            SetBalancingDataAP ( "APEnemyTreemanGroup" );

            // the creatures hp
            SetBalancingDataHP ( "HPEnemyTreeman" );

            // the creatures value for the creature inventar
            SetBalancingDataVC ( "VCEnemyTreemanGroup" );
        }
			
	}
}
