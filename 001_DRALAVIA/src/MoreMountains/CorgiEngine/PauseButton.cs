using UnityEngine;
using MoreMountains.Tools;

namespace MoreMountains.CorgiEngine
{	
	/// <summary>
	/// Attach this script to a button and bind its PauseButtonAction() method via the inspector
	/// </summary>
	public class PauseButton : MonoBehaviour 
	{	
		/// <summary>
		/// Triggers a pause when the attached UI button gets pressed
		/// </summary>
		public virtual void PauseButtonAction()
		{
			// The UI sound is requested before the pause. The clip name must be one that
			// CAudioManager knows.
			CAudioManager.Instance.PlayAndFadeIn("sfx_ui_shop_buy_00");
			PersistentSingleton<GameManager>.Instance.Pause();		
		}
	}
}
