// Stands in for the Corgi Engine asset's CanTakeDamage interface (with the studio's DamageType).
using UnityEngine;

namespace MoreMountains.CorgiEngine
{
	public partial interface CanTakeDamage
	{
		void TakeDamage(int damage, GameObject instigator, DamageType _damageType);
	}
}
