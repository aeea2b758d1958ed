// Stands in for the Corgi Engine asset's LoadingSceneManager.
using UnityEngine.SceneManagement;

namespace MoreMountains.CorgiEngine
{
	public static partial class LoadingSceneManager
	{
		/// <summary>
		/// Loads the scene. The asset went through a loading screen scene; here it is loaded without one.
		/// </summary>
		public static void LoadScene(string sceneToLoad)
		{
			SceneManager.LoadScene(sceneToLoad);
		}
	}
}
