/*
 * SimpleProjectile subclass with no members of its own; behaves as its base.
 */
using UnityEngine;
using MoreMountains.CorgiEngine;

namespace DRALAVIA
{
	public class CDralaviaProjectileCaterpillar: SimpleProjectile
	{
	}
}
