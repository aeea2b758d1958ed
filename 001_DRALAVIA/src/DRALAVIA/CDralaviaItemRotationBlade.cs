/*
 * Implements a rotation pole whose child damage component takes its damage amount from the static
 * data entry "APEnvironment" at start; an error is logged when no such child component exists.
 */
using UnityEngine;

namespace DRALAVIA {
	[System.Serializable]
    public class CDralaviaItemRotationBlade : CDralaviaItemRotationPole
    {
		protected override void Start() {
            base.Start();
            CDralaviaGiveDamageToPlayer giveDMG = GetComponentInChildren<CDralaviaGiveDamageToPlayer>();
            if (giveDMG)
            {
                giveDMG.DamageToGive = CStaticDataManager.Instance.GetInt("APEnvironment");
            } else
            {
                CDralaviaDebug.LogError("Rotation Blades Error: invalid balancing value!");
            }
        }
    }
}
