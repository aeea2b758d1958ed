// Stands in for the Corgi Engine asset's PlayerBounds.
using UnityEngine;

namespace MoreMountains.CorgiEngine
{
	/// <summary>
	/// On the player: keeps it between the level bounds' left and right, and kills it below them.
	/// </summary>
	public partial class PlayerBounds : MonoBehaviour
	{
		protected virtual void LateUpdate()
		{
			Bounds bounds = LevelManager.Instance.LevelBounds;
			CharacterBehavior character = GetComponent<CharacterBehavior>();
			if (transform.position.y < bounds.min.y)
			{
				if (!character.BehaviorState.IsDead)
				{
					LevelManager.Instance.KillPlayer();
				}
				return;
			}
			Vector3 position = transform.position;
			position.x = Mathf.Clamp(position.x, bounds.min.x, bounds.max.x);
			transform.position = position;
		}
	}
}
