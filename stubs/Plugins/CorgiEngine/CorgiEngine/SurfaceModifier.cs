// Stands in for the Corgi Engine asset's SurfaceModifier.
using UnityEngine;

namespace MoreMountains.CorgiEngine
{
	/// <summary>
	/// A zone (treadmill, wind) that pushes every controller inside it by AddedForce.
	/// </summary>
	public partial class SurfaceModifier : MonoBehaviour
	{
		public float Friction;
		public Vector2 AddedForce = Vector2.zero;

		protected virtual void OnTriggerStay2D(Collider2D collider)
		{
			CorgiController controller = collider.GetComponent<CorgiController>();
			if (controller != null)
			{
				controller.AddForce(AddedForce);
			}
		}
	}
}
