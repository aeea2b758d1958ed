/*
 * Base platform whose ActivatePlatform spawns the optional ActivateEffect at the platform. It
 * copies the platform's scale so a flipped or resized platform gets a matching effect.
 */
using MoreMountains.CorgiEngine;
using Com.LuisPedroFonseca.ProCamera2D;
using MoreMountains.Tools;

using UnityEngine;

namespace DRALAVIA
{
	public class CDralaviaPlatform : MonoBehaviour
	{
		public GameObject ActivateEffect;

		public virtual void ActivatePlatform()
		{
			if (ActivateEffect != null)
			{
				GameObject particles = (GameObject)Instantiate(ActivateEffect, transform.position, transform.rotation);
				particles.transform.localScale = transform.localScale;
			}
		}
	}
}
