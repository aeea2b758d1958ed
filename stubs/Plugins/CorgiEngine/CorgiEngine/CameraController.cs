// Stands in for the Corgi Engine asset's CameraController.
using UnityEngine;

namespace MoreMountains.CorgiEngine
{
	/// <summary>
	/// Keeps the camera on its target (the player unless changed) plus CameraOffset; z stays.
	/// </summary>
	public partial class CameraController : MonoBehaviour
	{
		public Vector3 CameraOffset;
		public bool FollowsPlayer { get; set; }

		protected Transform _target;

		public CameraController()
		{
			FollowsPlayer = true;
		}

		protected virtual void LateUpdate()
		{
			if (_target == null && GameManager.Instance.Player != null)
			{
				_target = GameManager.Instance.Player.transform;
			}
			if (!FollowsPlayer || _target == null)
			{
				return;
			}
			Vector3 position = _target.position + CameraOffset;
			position.z = transform.position.z;
			transform.position = position;
		}

		public virtual void ChangeTarget(Transform newTarget)
		{
			_target = newTarget;
		}
	}
}
