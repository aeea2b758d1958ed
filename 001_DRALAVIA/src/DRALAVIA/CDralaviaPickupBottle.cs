/*
 * A pickup that counts a bottle and plays a sound when collected. Its collider is disabled in
 * Awake and turned back on after DelayUntilTriggerActive seconds, so a freshly spawned bottle
 * can't be taken at once.
 */
using UnityEngine;

namespace DRALAVIA
{
	public class CDralaviaPickupBottle : CDralaviaPickup
	{
		[Tooltip("Delay until the item can be picked up after spawning.")]
		public float DelayUntilTriggerActive = 2.0f;

		#region CDralaviaPickup
		protected override void DoPickupLogic()
		{
			base.DoPickupLogic();
			CDralaviaGameManager.GetInstance().CollectBottle();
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
				// Objects without a Collider2D skip the delay entirely.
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
