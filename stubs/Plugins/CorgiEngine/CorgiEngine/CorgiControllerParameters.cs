// Stands in for the Corgi Engine asset's CorgiControllerParameters.
using System;

namespace MoreMountains.CorgiEngine
{
	[Serializable]
	public partial class CorgiControllerParameters
	{
		/// the game's normal gravity; its stomp doubles it
		public float Gravity = -25f;
	}
}
