// Stands in for the Corgi Engine asset's ButtonActivated.
using UnityEngine;

namespace MoreMountains.CorgiEngine
{
	/// <summary>
	/// A zone whose action runs when the player in it presses Up.
	/// </summary>
	public partial class ButtonActivated : MonoBehaviour
	{
		public virtual void TriggerButtonAction()
		{
		}

		protected virtual void OnTriggerStay2D(Collider2D collider)
		{
			if (collider.GetComponent<CharacterBehavior>() != null && InputManager.Instance.m_playerActions.Up.WasPressed)
			{
				TriggerButtonAction();
			}
		}
	}
}
