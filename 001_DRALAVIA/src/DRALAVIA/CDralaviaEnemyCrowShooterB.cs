namespace DRALAVIA
{
	/// <summary>
	/// Components for the simple enemy crow shooter B
	/// </summary>
	[System.Serializable]
	public class CDralaviaEnemyCrowShooterB : CDralaviaEnemyCrowShooter
	{
        /// <summary>
        /// Same behaviour as CrowShooter, with only the balancing keys changed.
        /// </summary>
        protected override void SetConfigData()
        {
            DoSpawn = false;
            IdleMode = false;

            SetBalancingDataAP("APEnemyCrowBGroup");
            SetBalancingDataHP("HPEnemyCrowBShooter");
            SetBalancingDataVC("VCEnemyCrowBGroup");
        }
    }
}
