// Stands in for the studio's moving-platform interface in its fork of the Corgi Engine asset.
using UnityEngine;

namespace MoreMountains.CorgiEngine
{
	/// <summary>
	/// A platform that carries the CorgiController standing on it by its CurrentSpeed, and is told
	/// when a controller lands on it or leaves it.
	/// </summary>
	public partial interface IMovingObject
	{
		Vector3 CurrentSpeed { get; }
		void OnControllerLanded(CorgiController Controller);
		void OnControllerDetached(CorgiController Controller);
	}
}
