/*
 * A heart pickup that heals the player by HealToAdd and refreshes the health display. It starts
 * hidden. Update shows it while it is inside the camera's player scope and hides it again outside,
 * using the animator's enabled flag as the visibility state.
 */
using UnityEngine;

using MoreMountains.CorgiEngine;
using MoreMountains.Tools;

namespace DRALAVIA
{
	public class CDralaviaPickupHealth : CDralaviaPickup
	{
		public int HealToAdd = 20;

		#region CDralaviaPickup
		protected override void DoPickupLogic()
		{
			base.DoPickupLogic();

			CAudioManager.Instance.PlayAndFadeIn("sfx_ui_pickup_heart_00");
			CDralaviaGameManager.GetInstance().Player.GiveHealth(HealToAdd, null);
			CDralaviaGUIManager.GetInstance().RefreshHealth();
		}
		#endregion

		#region Unity
		protected override void Start()
		{
			base.Start();
			m_animator = GetComponent<Animator>();
			if (m_animator)
			{
				m_animator.enabled = false;
			}
			m_sprite = GetComponent<SpriteRenderer>();
			if (m_sprite)
			{
				m_sprite.enabled = false;
			}
			m_collider = GetComponent<Collider2D>();
			if (m_collider)
			{
				m_collider.enabled = false;
			}
		}
		void Update()
		{
			// Requires an Animator, since m_animator is dereferenced every frame.
			if (m_playerFound && !m_animator.enabled && PlayerInRange())
			{
				SetActive(true);
			}
			else if(m_animator.enabled && !PlayerInRange())
			{
				SetActive(false);
			}
		}
    	#endregion
	}
}
