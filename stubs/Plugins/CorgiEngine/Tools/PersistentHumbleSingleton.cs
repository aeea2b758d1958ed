// Stands in for the Corgi Engine asset's MoreMountains.Tools.PersistentHumbleSingleton<T>.
using UnityEngine;

namespace MoreMountains.Tools
{
	/// <summary>
	/// Persistent singleton where the newest instance wins: older copies are destroyed when a new
	/// one wakes.
	/// </summary>
	public partial class PersistentHumbleSingleton<T> : MonoBehaviour where T : Component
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
