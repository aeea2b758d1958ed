// Stands in for the Corgi Engine asset's MoreMountains.Tools.PersistentSingleton<T>.
using UnityEngine;

namespace MoreMountains.Tools
{
	/// <summary>
	/// Singleton that survives scene loads. The first instance stays; later copies destroy their
	/// object.
	/// </summary>
	public partial class PersistentSingleton<T> : MonoBehaviour where T : Component
	{
		protected static T _instance;

		public static T Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = FindObjectOfType<T>();
					if (_instance == null)
					{
						GameObject obj = new GameObject(typeof(T).Name);
						_instance = obj.AddComponent<T>();
					}
				}
				return _instance;
			}
		}

		protected virtual void Awake()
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
