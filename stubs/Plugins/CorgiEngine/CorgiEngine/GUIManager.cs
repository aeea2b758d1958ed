// Stands in for the Corgi Engine asset's GUIManager.
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace MoreMountains.CorgiEngine
{
	/// <summary>
	/// The HUD: points text, pause screen, avatar and the screen fader. Found in the scene, never
	/// created: Instance is null when the scene has none.
	/// </summary>
	public partial class GUIManager : MonoBehaviour
	{
		public GameObject HUD;
		public GameObject PauseScreen;
		public Image Fader;
		public Text PointsText;

		protected static GUIManager _instance;

		public static GUIManager Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = FindObjectOfType<GUIManager>();
				}
				return _instance;
			}
		}

		protected virtual void Awake()
		{
			_instance = this;
		}

		protected virtual void Start()
		{
			RefreshPoints();
		}

		public virtual void SetPause(bool state)
		{
			if (PauseScreen != null)
			{
				PauseScreen.SetActive(state);
			}
		}

		public virtual void SetAvatarActive(bool state)
		{
			Transform avatar = HUD != null ? HUD.transform.Find("Avatar") : null;
			if (avatar != null)
			{
				avatar.gameObject.SetActive(state);
			}
		}

		public virtual void RefreshPoints()
		{
			if (PointsText != null)
			{
				PointsText.text = GameManager.Instance.Points.ToString();
			}
		}

		/// <summary>
		/// Fades the fader image to black (true) or to clear (false) over duration real seconds.
		/// </summary>
		public virtual void FaderOn(bool state, float duration)
		{
			if (Fader == null)
			{
				return;
			}
			Fader.gameObject.SetActive(true);
			StartCoroutine(Fade(state ? 1f : 0f, duration));
		}

		protected virtual IEnumerator Fade(float targetAlpha, float duration)
		{
			Color color = Fader.color;
			float startAlpha = color.a;
			float t = 0f;
			while (t < duration)
			{
				t += Time.unscaledDeltaTime;
				color.a = Mathf.Lerp(startAlpha, targetAlpha, t / duration);
				Fader.color = color;
				yield return null;
			}
			color.a = targetAlpha;
			Fader.color = color;
		}
	}
}
