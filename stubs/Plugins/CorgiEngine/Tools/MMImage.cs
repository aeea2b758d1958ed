// Stands in for the Corgi Engine asset's MoreMountains.Tools.MMImage.
using System.Collections;
using UnityEngine;

namespace MoreMountains.Tools
{
	public static partial class MMImage
	{
		/// <summary>
		/// Swaps the renderer's material colour between the flicker colour and its own every
		/// flickerSpeed seconds for flickerDuration seconds, then restores it.
		/// </summary>
		public static IEnumerator Flicker(Renderer renderer, Color flickerColor, float flickerSpeed, float flickerDuration)
		{
			if (renderer == null || !renderer.material.HasProperty("_Color"))
			{
				yield break;
			}
			Color initialColor = renderer.material.color;
			float flickerStop = Time.time + flickerDuration;
			while (Time.time < flickerStop)
			{
				renderer.material.color = flickerColor;
				yield return new WaitForSeconds(flickerSpeed);
				renderer.material.color = initialColor;
				yield return new WaitForSeconds(flickerSpeed);
			}
			renderer.material.color = initialColor;
		}
	}
}
