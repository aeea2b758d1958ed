using UnityEngine;
using MoreMountains.Tools;

namespace MoreMountains.CorgiEngine
{
	/// <summary>
	/// Add this class to a button and it'll load the target level when it gets activated.
	/// </summary>
	public class FinishLevel : ButtonActivated 
	{	
		/// the name of the level that needs to be loaded if the button gets activated
		public string LevelName;

		/// <summary>
		/// Loads the target level when the button gets activated
		/// </summary>
		public override void TriggerButtonAction()
		{			
			GoToNextLevel();
		}
		
		/// <summary>
		/// Sends the player to the specified new level
		/// </summary>
		public virtual void GoToNextLevel()
		{
			// Without a LevelManager in the scene, the level is loaded directly through the
			// loading scene. Either way LevelName must name a loadable scene.
			if (LevelManager.Instance!=null)
			{
				LevelManager.Instance.GotoLevel(LevelName);
			}
			else
			{
				LoadingSceneManager.LoadScene(LevelName);
			}
		}
	}
}
