/*
 * Each frame, scales a foreground sprite's width to the player's health divided by MaxHealthC,
 * skipping updates while no player is set.
 */
using System.Runtime.CompilerServices;
using MoreMountains.Tools;
using UnityEngine;

namespace MoreMountains.CorgiEngine
{
	public class HealthBar : MonoBehaviour
	{
		public Transform ForegroundSprite;
		protected CharacterBehavior _character;

		public Color MaxHealthColor = new Color32(255, 63, 63, 255);
		public Color MinHealthColor = new Color32(64, 137, 255, 255);

		protected virtual void Start()
		{
			_character = GameManager.Instance.Player;
		}

		protected virtual void Update()
		{
			if (_character == null)
			{
				return;
			}
			// For example, Health 30 and MaxHealthC 120 give 0.25, so the bar shows at a quarter
			// width.
			float healthPercentage = (float) _character.Health/(float) _character.MaxHealthC;
			
			this.ForegroundSprite.localScale = new Vector3(healthPercentage, 1, 1);
		}
	}
}
