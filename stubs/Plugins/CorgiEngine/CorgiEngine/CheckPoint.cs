// Stands in for the Corgi Engine asset's CheckPoint, with the studio's Activated flag.
using System.Collections.Generic;
using UnityEngine;

namespace MoreMountains.CorgiEngine
{
	/// <summary>
	/// A respawn point. It respawns the player at itself and tells its assigned listeners.
	/// </summary>
	public partial class CheckPoint : MonoBehaviour
	{
		public int OrderId;
		/// set once the player has bought or shot the checkpoint; respawns use the furthest one
		public bool Activated;

		protected List<IPlayerRespawnListener> _listeners = new List<IPlayerRespawnListener>();

		public virtual void SpawnPlayer(CharacterBehavior player)
		{
			player.RespawnAt(transform);
			foreach (IPlayerRespawnListener listener in _listeners)
			{
				listener.onPlayerRespawnInThisCheckpoint(this, player);
			}
		}

		public virtual void AssignObjectToCheckPoint(IPlayerRespawnListener listener)
		{
			_listeners.Add(listener);
		}
	}
}
