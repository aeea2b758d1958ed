// Stands in for the Corgi Engine asset's GiveDamageToPlayer, with the studio's knockback forces.
using UnityEngine;

namespace MoreMountains.CorgiEngine
{
	/// <summary>
	/// Touching it hurts the player and knocks it away.
	/// </summary>
	public partial class GiveDamageToPlayer : MonoBehaviour
	{
		public int DamageToGive = 10;
		// DRALAVIA >>>
		public float m_xForce = 10f;
		public float m_yForce = 5f;
		public float m_yForceDown = 5f;
		// DRALAVIA <<<

		protected virtual void Awake()
		{
		}

		protected virtual void OnTriggerEnter2D(Collider2D collider)
		{
			CharacterBehavior player = collider.GetComponent<CharacterBehavior>();
			if (player == null || collider.tag != "Player")
			{
				return;
			}
			SetCollisionForce(player.GetComponent<CorgiController>());
			player.TakeDamage(DamageToGive, gameObject, DamageType.Normal);
		}

		// DRALAVIA >>>
		protected virtual void SetCollisionForce(CorgiController _controller)
		{
			SetCollisionForce(transform.position, _controller, m_xForce, m_yForce, m_yForceDown);
		}

		/// <summary>
		/// Pushes the controller away from the position: xForce sideways, and up by yForceUp when
		/// it is above, or down by yForceDown when below.
		/// </summary>
		public static void SetCollisionForce(Vector3 _position, CorgiController _controller, float _xForce, float _yForceUp, float _yForceDown)
		{
			Vector3 position = _controller.transform.position;
			_controller.SetForce(new Vector2(position.x >= _position.x ? _xForce : -_xForce, position.y >= _position.y ? _yForceUp : -_yForceDown));
		}
		// DRALAVIA <<<
	}
}
