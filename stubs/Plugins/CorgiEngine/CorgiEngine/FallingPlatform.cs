// Stands in for the Corgi Engine asset's FallingPlatform.
using UnityEngine;

namespace MoreMountains.CorgiEngine
{
	/// <summary>
	/// Counts TimeBeforeFall down while a controller stands on it, then falls at FallSpeed and
	/// is deactivated below the level bounds.
	/// </summary>
	public partial class FallingPlatform : MonoBehaviour
	{
		public float TimeBeforeFall = 2f;
		public float FallSpeed = 2f;
		public float ShakeIntensity = 0.02f;

		protected bool _shaking;
		protected Bounds _bounds;

		protected virtual void Start()
		{
			_bounds = LevelManager.Instance.LevelBounds;
		}

		protected virtual void FixedUpdate()
		{
			if (TimeBeforeFall > 0f)
			{
				return;
			}
			transform.Translate(new Vector3(0f, -FallSpeed * Time.deltaTime, 0f), Space.World);
			if (transform.position.y < _bounds.min.y)
			{
				DeactivateObject();
			}
		}

		protected virtual void DeactivateObject()
		{
			gameObject.SetActive(false);
		}

		public virtual void OnTriggerStay2D(Collider2D collider)
		{
			if (collider.GetComponent<CorgiController>() == null)
			{
				return;
			}
			if (TimeBeforeFall > 0f && collider.transform.position.y > transform.position.y)
			{
				TimeBeforeFall -= Time.deltaTime;
				_shaking = true;
			}
		}

		protected virtual void OnTriggerExit2D(Collider2D collider)
		{
			if (collider.GetComponent<CorgiController>() != null)
			{
				_shaking = false;
			}
		}
	}
}
