// Stands in for the Corgi Engine asset's CharacterBehaviorPermissions, with the studio's potion switch.
using System;

namespace MoreMountains.CorgiEngine
{
	[Serializable]
	public partial class CharacterBehaviorPermissions
	{
		public bool ShootEnabled = true;
		public bool MeleeAttackEnabled = true;
		// DRALAVIA >>>
		public bool PotionEnabled = true;
		// DRALAVIA <<<
	}
}
