// Stands in for the Corgi Engine asset's MoreMountains.Tools.PersistentHumbleSingleton<T>.
using UnityEngine;

namespace MoreMountains.Tools
{
	/// <summary>
	/// Persistent singleton where the newest instance wins: older copies are destroyed when a new
	/// one wakes.
	/// </summary>
	public partial class PersistentHumbleSingleton<T> : Singleton<T> where T : Component
	{
		protected override void Awake()
		{
			DontDestroyOnLoad(gameObject);
			foreach (T other in FindObjectsOfType<T>())
			{
				if (other != this)
				{
					Destroy(other.gameObject);
				}
			}
			_instance = this as T;
		}
	}
}
