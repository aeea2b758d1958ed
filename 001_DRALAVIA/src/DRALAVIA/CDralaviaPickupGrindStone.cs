/*
 * A pickup that reports ItemId to the game manager as a collected grindstone and plays a sound.
 * Its collider stays off for DelayUntilTriggerActive seconds after Awake.
 */
using UnityEngine;

namespace DRALAVIA
{
	public class CDralaviaPickupGrindStone : CDralaviaPickup
	{
		[Tooltip("Delay until the item can be picked up after spawning.")]
		public float DelayUntilTriggerActive = 2.0f;

		/// <summary>
		/// Hidden from the inspector, so the default of -1 holds unless other code assigns an ID.
		/// </summary>
		[HideInInspector]
		public int ItemId = -1;

		#region Grindstone
		protected override void DoPickupLogic()
		{
			base.DoPickupLogic();

			CDralaviaGameManager.GetInstance().CollectGrindStone(ItemId);
			CAudioManager.Instance.PlayAndFadeIn("sfx_ui_pickup_grindstone_00");
		}
		#endregion

		#region Unity
		protected override void Awake()
		{
			base.Awake();

			Collider2D _collider2D = GetComponent<Collider2D>();
			if (_collider2D != null)
			{
				Invoke("SetActive", DelayUntilTriggerActive);
				_collider2D.enabled = false;
			}
		}
    	#endregion

    	#region Logic
		private void SetActive()
		{
			Collider2D _collider2D = GetComponent<Collider2D>();
			if (_collider2D != null)
			{
				_collider2D.enabled = true;
			}
		}
    	#endregion
	}
}
