using System.Runtime.CompilerServices;
using MoreMountains.Tools;
using UnityEngine;

namespace MoreMountains.CorgiEngine
{
	/// <summary>
	/// Hides the player avatar in the GUI when started
	/// </summary>
	public class HipsterGUI : MonoBehaviour
	{
		/// <summary>
		/// Runs once at start, so the avatar stays hidden until something re-enables it.
		/// </summary>
		private void Start()
		{
			GUIManager.Instance.SetAvatarActive(false);
		}
	}
}
