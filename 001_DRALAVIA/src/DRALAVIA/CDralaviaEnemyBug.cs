/*
 * Bug enemy whose speed and balancing keys are set in SetConfigData.
 */
using UnityEngine;
using FullSerializer;

namespace DRALAVIA
{
	[System.Serializable]
	public class CDralaviaEnemyBug : CDralaviaAIWalk 
	{
		public override void Init()
		{
			// A negative start speed becomes 1.5 before base Init calls SetConfigData; at
			// difficulty speed 1.2, Speed is 1.8.
			if (m_initSpeed < 0)
			{
				m_initSpeed = 1.5f;
			}
			base.Init ();
		}

		protected override void SetConfigData()
		{
			Speed = m_initSpeed * CDralaviaGameDataManager.Instance.DifficultySpeed();
			SetBalancingDataAP("APEnemyBugAGroup");
			SetBalancingDataHP("HPEnemyBugA");
			SetBalancingDataVC("VCEnemyBugAGroup");
		}
	}
}
