// Stands in for the Corgi Engine asset's AIShootOnSight, as the studio forked it onto its CDralaviaAI.
using UnityEngine;
using MoreMountains.Tools;
using DRALAVIA;

namespace MoreMountains.CorgiEngine
{
	/// <summary>
	/// Fires its projectile along its facing every FireRate seconds while a ray sees the player
	/// within ShootDistance.
	/// </summary>
	public partial class AIShootOnSight : CDralaviaAI
	{
		public float FireRate = 1f;
		public Projectile Projectile;
		public float ShootDistance = 10f;
		public Vector2 RaycastOriginOffset;

		protected float _canFireIn;
		protected Vector2 _direction;
		protected Vector2 _directionLeft;
		protected Vector2 _directionRight;

		protected virtual void Start()
		{
			_controller = GetComponent<CDralaviaCorgiController>();
			_directionLeft = Vector2.left;
			_directionRight = Vector2.right;
		}

		protected override void Update()
		{
			if ((_canFireIn -= Time.deltaTime) > 0f)
			{
				return;
			}
			_direction = transform.localScale.x < 0f ? _directionLeft : _directionRight;
			Vector2 rayOrigin = (Vector2)transform.position + RaycastOriginOffset;
			if (!MMDebug.RayCast(rayOrigin, _direction, ShootDistance, 1 << LayerMask.NameToLayer("Player"), Color.gray, true))
			{
				return;
			}
			Projectile projectile = (Projectile)Instantiate(Projectile, transform.position, transform.rotation);
			projectile.Initialize(gameObject, _direction, Vector2.zero);
			_canFireIn = FireRate;
		}
	}
}
