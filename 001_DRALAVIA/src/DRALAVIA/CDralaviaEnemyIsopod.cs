/*
 * Ground-walking attacker that scales its stored base speed by the difficulty factor when config
 * data is applied, loads its balancing keys, and plays a rolling sound on attack.
 */
using UnityEngine;

namespace DRALAVIA
{
    [System.Serializable]
    public class CDralaviaEnemyIsopod : CDralaviaAIAttackWalk
    {
		#region BaseFunctions

		public override void Init()
		{
			// A negative m_initSpeed means no base speed is stored yet, so the inspector Speed is
			// captured once and later scaling always starts from it.
			if(m_initSpeed < 0)
			{
				m_initSpeed = Speed;
			}
			base.Init();
		}

		protected override void SetConfigData ()
		{
			Speed = m_initSpeed * CDralaviaGameDataManager.Instance.DifficultySpeed();
			SetBalancingDataAP("APEnemyIsopodGroup");
			SetBalancingDataHP("HPEnemyIsopod");
			SetBalancingDataVC("VCEnemyIsopodGroup");
		}
		
		protected override void AttackSound()
		{
			CAudioManager.Instance.PlayAndFadeIn("sfx_eny_isopod_roll_00");
		}
		#endregion
    }
}
