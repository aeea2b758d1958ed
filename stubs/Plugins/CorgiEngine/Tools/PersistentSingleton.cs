// Stands in for the Corgi Engine asset's MoreMountains.Tools.PersistentSingleton<T>.
using UnityEngine;

namespace MoreMountains.Tools
{
	/// <summary>
	/// Singleton that survives scene loads. The first instance stays; later copies destroy their
	/// object.
	/// </summary>
	public partial class PersistentSingleton<T> : Singleton<T> where T : Component
	{
		protected override void Awake()
		{
			if (_instance == null)
			{
				_instance = this as T;
				DontDestroyOnLoad(transform.gameObject);
			}
			else if (this != _instance)
			{
				Destroy(gameObject);
			}
		}
	}
}
