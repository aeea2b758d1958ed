// Stand-in for Camera Transitions' CameraTransition component (outside asset): a transition runs
// for its time in frames, then turns the first camera off and the second on and sends
// transitionEndEvent. Nothing is drawn during it.
using System;
using UnityEngine;

namespace CameraTransitions
{
	public enum CameraTransitionEffects
	{
		SmoothLine, CrossZoom
	}

	public partial class CameraTransition : MonoBehaviour
	{
		public event Action<CameraTransitionEffects> transitionEndEvent;

		private bool m_Running;
		private CameraTransitionEffects m_Effect;
		private Camera m_From;
		private Camera m_To;
		private float m_Time;
		private float m_Elapsed;

		/// <summary>The parameters tune the effect's look (for SmoothLine: angle and smoothness).</summary>
		public void DoTransition(CameraTransitionEffects transition, Camera from, Camera to, float time, params object[] parameters)
		{
			m_Effect = transition;
			m_From = from;
			m_To = to;
			m_Time = time;
			m_Elapsed = 0f;
			m_Running = true;
		}

		public void DoInstantSwitch(Camera from, Camera to)
		{
			SetCameraActive(from, false);
			SetCameraActive(to, true);
		}

		protected virtual void SetCameraActive(Camera cam, bool active)
		{
			if (cam != null)
			{
				cam.gameObject.SetActive(active);
			}
		}

		private void Update()
		{
			if (!m_Running)
			{
				return;
			}
			m_Elapsed += Time.deltaTime;
			if (m_Elapsed >= m_Time)
			{
				m_Running = false;
				DoInstantSwitch(m_From, m_To);
				if (transitionEndEvent != null)
				{
					transitionEndEvent(m_Effect);
				}
			}
		}
	}
}
