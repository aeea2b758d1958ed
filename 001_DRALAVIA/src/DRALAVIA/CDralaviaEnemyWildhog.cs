/*
 * Sets up a walking attacker that uses balancing data, always leaves idle and homes, and resumes
 * walking when idle mode ends.
 */
namespace DRALAVIA
{
    public class CDralaviaEnemyWildhog : CDralaviaAIAttackWalk
    {
		protected override void SetConfigData()
		{
			SetBalancingDataAP("APEnemyWildHogGroup");
			SetBalancingDataHP("HPEnemyWildHog");
			SetBalancingDataVC("VCEnemyWildHogGroup");
		}

		public override bool CanEndIdle()
		{
			return true;
		}

		public override bool CanHoming()
		{
			return true;
		}

		protected override void Awake()
		{
			base.Awake();
		}

		/// <summary>
		/// The attack range is checked only in idle mode.
		/// </summary>
		protected override bool CheckPlayerInAttackRange()
		{
			if (IdleMode)
			{
				return base.CheckPlayerInAttackRange();
			}

			return false;
		}

		public override void DeactivateIdleMode()
		{
			base.DeactivateIdleMode();

			WalkResume();
		}

		public override void InitDirection()
		{
			// Direction follows GoesRight; the start direction and scale are stored.
			_direction = GoesRight ? UnityEngine.Vector2.right : -UnityEngine.Vector2.right;
			_initialDirection = _direction;
			_initialScale = transform.localScale;
		}
	}
}
