// Stands in for the Corgi Engine asset's GameManager.
using UnityEngine;
using MoreMountains.Tools;

namespace MoreMountains.CorgiEngine
{
	/// <summary>
	/// Keeps the points, the player, the pause state and the time scale.
	/// </summary>
	public partial class GameManager : PersistentSingleton<GameManager>
	{
		public CharacterBehavior Player { get; set; }
		public int Points { get; protected set; }
		public bool Paused { get; set; }

		protected float _savedTimeScale = 1f;

		protected virtual void Start()
		{
			_savedTimeScale = Time.timeScale;
		}

		public virtual void Reset()
		{
			Points = 0;
			Time.timeScale = 1f;
			Paused = false;
			if (GUIManager.Instance != null)
			{
				GUIManager.Instance.RefreshPoints();
			}
		}

		public virtual void AddPoints(int pointsToAdd)
		{
			SetPoints(Points + pointsToAdd);
		}

		public virtual void SetPoints(int points)
		{
			Points = points;
			if (GUIManager.Instance != null)
			{
				GUIManager.Instance.RefreshPoints();
			}
		}

		public virtual void SetTimeScale(float newTimeScale)
		{
			_savedTimeScale = Time.timeScale;
			Time.timeScale = newTimeScale;
		}

		public virtual void ResetTimeScale()
		{
			Time.timeScale = _savedTimeScale;
		}

		/// <summary>
		/// Stops time and shows the pause screen; when already stopped, resumes.
		/// </summary>
		public virtual void Pause()
		{
			if (Time.timeScale > 0f)
			{
				SetTimeScale(0f);
				Paused = true;
				if (GUIManager.Instance != null)
				{
					GUIManager.Instance.SetPause(true);
				}
			}
			else
			{
				UnPause();
			}
		}

		public virtual void UnPause()
		{
			ResetTimeScale();
			Paused = false;
			if (GUIManager.Instance != null)
			{
				GUIManager.Instance.SetPause(false);
			}
		}
	}
}
