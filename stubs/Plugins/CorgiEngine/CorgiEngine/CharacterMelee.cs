// Stands in for the Corgi Engine asset's CharacterMelee ability.
using System.Collections;
using UnityEngine;

namespace MoreMountains.CorgiEngine
{
	/// <summary>
	/// Turns the melee collider on for MeleeAttackDuration seconds.
	/// </summary>
	public partial class CharacterMelee : MonoBehaviour
	{
		public GameObject MeleeCollider;
		public float MeleeAttackDuration = 0.3f;

		protected CharacterBehavior _characterBehavior;

		protected virtual void Start()
		{
			_characterBehavior = GetComponent<CharacterBehavior>();
			if (MeleeCollider != null)
			{
				MeleeCollider.SetActive(false);
			}
		}

		public virtual void Melee()
		{
			if (!_characterBehavior.Permissions.MeleeAttackEnabled || !_characterBehavior.BehaviorState.CanMelee)
			{
				return;
			}
			_characterBehavior.BehaviorState.MeleeAttacking = true;
			MeleeCollider.SetActive(true);
			StartCoroutine(MeleeEnd());
		}

		protected virtual IEnumerator MeleeEnd()
		{
			yield return new WaitForSeconds(MeleeAttackDuration);
			MeleeCollider.SetActive(false);
			_characterBehavior.BehaviorState.MeleeAttacking = false;
		}
	}
}
