/*
 * A breakable platform whose deactivation hides the ground collider's object and plays a
 * rock-break sound. It acts only while m_Activated is set and clears the flag afterwards.
 */
using UnityEngine;
using DragonBones;

using MoreMountains.Tools;
using Com.LuisPedroFonseca.ProCamera2D;
using MoreMountains.CorgiEngine;

namespace DRALAVIA
{
	public class CDralaviaItemWell : CDralaviaItemBreakablePlatform
	{
		protected override void DeactivatePlatform()
		{
			if (!m_Activated)
				return;
			
			
			if (GroundCollider != null)
			{
				GroundCollider.gameObject.SetActive(false);
			}

			CAudioManager.Instance.PlayAndFadeIn("sfx_dst_floor_rock_00");
			m_Activated = false;
		}
	}
}
