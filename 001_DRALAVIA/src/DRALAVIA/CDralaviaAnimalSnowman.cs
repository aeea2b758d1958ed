/*
 * Snowman walker that passes the season-change flag to its Animator's SeasonChange bool.
 */
using UnityEngine;
using FullSerializer;
using MoreMountains.CorgiEngine;


namespace DRALAVIA
{
	[System.Serializable]
	public class CDralaviaAnimalSnowman : CDralaviaAIAttackWalk 
	{

		/// <summary>
		/// Initialization
		/// </summary>
		protected override void Awake () 
		{
			base.Awake();
		}

		protected override void Start()
		{
			base.Start();
			CDralaviaSeasonManager.Instance.AddListener(OnSeaonChange);
		}

		protected  void OnDisable()
		{
		}

		public  void OnSeaonChange(bool _seasonChange)
		{
			// Unity's null check stops the listener from using a destroyed snowman or a missing
			// Animator.
			if (this == null || _animator == null) return;
			_animator.SetBool ("SeasonChange", _seasonChange);	
		}
	}
}
