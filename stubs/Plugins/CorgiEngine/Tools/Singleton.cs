// Stands in for the Corgi Engine asset's MoreMountains.Tools.Singleton<T>.
using UnityEngine;

namespace MoreMountains.Tools
{
	/// <summary>
	/// Scene singleton: the first access finds the component in the scene, or creates an object
	/// holding one.
	/// </summary>
	public partial class Singleton<T> : MonoBehaviour where T : Component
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
			_instance = this as T;
		}
	}
}
