/*
 * A mana pickup that adds ManaToAdd to the player's mana. It starts hidden and is shown only while
 * it is within the camera's player scope.
 */
using UnityEngine;

using MoreMountains.CorgiEngine;
using MoreMountains.Tools;

namespace DRALAVIA
{
	public class CDralaviaPickupMana : CDralaviaPickup
	{
		public float ManaToAdd = 10f;

		#region CDralaviaPickup
		protected override void DoPickupLogic()
		{
			base.DoPickupLogic();


			CAudioManager.Instance.PlayAndFadeIn("sfx_ui_pickup_mana_00");
			CDralaviaGameManager.GetInstance().AddMana(ManaToAdd);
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
			// The animator's enabled flag doubles as the visibility state, so this pickup needs an
			// Animator. Hiding it on leaving range does not check m_playerFound.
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
