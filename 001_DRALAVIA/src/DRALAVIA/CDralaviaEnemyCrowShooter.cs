/*
 * A flying shooter that waits paused until a point one unit left of its spawn comes on screen,
 * then flies and is destroyed once it leaves the left edge. Raycasts are turned off in Start, and
 * Reinit pauses it again.
 */
using UnityEngine;

namespace DRALAVIA
{
    /// <summary>
    /// Components for the simple enemy crow shooter
    /// </summary>
    [System.Serializable]
	public class CDralaviaEnemyCrowShooter : CDralaviaAIAttackFlight
	{
		public float FlyStartDistance = 13f;

		protected BoxCollider2D m_collider;
        /// <summary>
        /// The point checked for on-screen entry, one unit to the left of where the crow starts.
        /// </summary>
        protected Vector2 m_StartPos;

		public CDralaviaEnemyCrowShooter() { }

        /// <summary>
        /// Override function
        /// </summary>
        protected override void SetConfigData()
        {
            // It neither spawns nor idles; it only waits for the on-screen trigger.
            DoSpawn = false;
            IdleMode = false;

            SetBalancingDataAP("APEnemyCrowAGroup");
            SetBalancingDataHP("HPEnemyCrowAShooter");
            SetBalancingDataVC("VCEnemyCrowAGroup");
        }

        protected override void Start()
		{
			base.Start();

			_controller.ActiceRaycast = false;
			m_collider = GetComponent<BoxCollider2D>();
			m_StartPos = transform.position + new Vector3(-1f, 0f);

			SetStartValues();
        }

		protected void SetStartValues()
		{
			WalkPause();
		}

		protected override void Update()
		{
			base.Update();

			if (!m_ActiveUpdate)
				return;

			// Resumes flying as soon as the trigger point becomes visible.
			if (m_walkPaused && CGenerals.IsOnScreen(m_StartPos))
				WalkResume();
				
            // Removes the crow once it is one unit past the left edge of the screen.
            if (CGenerals.IsOutOfLeftScreen(transform, new Vector3(1f, 0f, 0f)))
                DestroyObject();
        }

		public override void Reinit(bool _reset)
		{
			base.Reinit(_reset);
			SetStartValues();
		}
	}
}
