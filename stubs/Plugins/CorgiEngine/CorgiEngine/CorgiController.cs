// Stands in for the Corgi Engine asset's CorgiController, with the studio's raycast switch and moving platforms.
using UnityEngine;

namespace MoreMountains.CorgiEngine
{
	/// <summary>
	/// Moves its object by its speed and gravity once a frame, stopped by the platform colliders
	/// that rays cast from its BoxCollider2D find: solid platforms on every side, one-way
	/// platforms only from above. A platform that is an IMovingObject carries it.
	/// </summary>
	public partial class CorgiController : MonoBehaviour
	{
		public CorgiControllerParameters DefaultParameters = new CorgiControllerParameters();
		public LayerMask PlatformMask;
		public LayerMask OneWayPlatformMask;
		// DRALAVIA >>>
		/// off: no collision rays, the object moves freely (flying enemies)
		public bool ActiceRaycast = true;
		protected IMovingObject m_movingPlatform;
		// DRALAVIA <<<

		public CorgiControllerState State { get; protected set; }
		public GameObject StandingOn { get; protected set; }

		public Vector2 Speed
		{
			get { return _speed; }
		}

		public CorgiControllerParameters Parameters
		{
			get { return _overrideParameters ?? DefaultParameters; }
		}

		protected CorgiControllerParameters _overrideParameters;
		protected Vector2 _speed;
		protected Vector2 _newPosition;
		protected bool _gravityActive = true;
		protected BoxCollider2D _boxCollider;
		protected Vector2 _originalColliderSize;
		protected Vector2 _originalColliderOffset;
		protected Bounds _rayBounds;

		protected const float _skinWidth = 0.05f;
		protected const int _numberOfRays = 3;

		protected virtual void Awake()
		{
			State = new CorgiControllerState();
			_boxCollider = GetComponent<BoxCollider2D>();
			_originalColliderSize = _boxCollider.size;
			_originalColliderOffset = _boxCollider.offset;
			PlatformMask |= OneWayPlatformMask;
			SetRaysParameters();
		}

		protected virtual void LateUpdate()
		{
			EveryFrame();
		}

		protected virtual void EveryFrame()
		{
			if (_gravityActive)
			{
				_speed.y += Parameters.Gravity * Time.deltaTime;
			}
			_newPosition = _speed * Time.deltaTime;
			if (m_movingPlatform != null)
			{
				// the rider is carried first, so its own move is cast from where the platform took it
				transform.Translate(m_movingPlatform.CurrentSpeed * Time.deltaTime, Space.World);
			}
			State.WasGroundedLastFrame = State.IsCollidingBelow;
			if (ActiceRaycast)
			{
				State.Reset();
				SetRaysParameters();
				CastRaysToTheSides();
				CastRaysBelow();
				CastRaysAbove();
			}
			transform.Translate(_newPosition, Space.World);
			if ((State.IsCollidingBelow && _speed.y < 0f) || (State.IsCollidingAbove && _speed.y > 0f))
			{
				_speed.y = 0f;
			}
			if ((State.IsCollidingLeft && _speed.x < 0f) || (State.IsCollidingRight && _speed.x > 0f))
			{
				_speed.x = 0f;
			}
			UpdateMovingPlatform();
		}

		/// <summary>
		/// Takes the current collider box as the origin of the rays.
		/// </summary>
		protected virtual void SetRaysParameters()
		{
			_rayBounds = _boxCollider.bounds;
		}

		protected virtual void CastRaysToTheSides()
		{
			if (_newPosition.x == 0f)
			{
				return;
			}
			float direction = Mathf.Sign(_newPosition.x);
			float x = direction > 0f ? _rayBounds.max.x - _skinWidth : _rayBounds.min.x + _skinWidth;
			RaycastHit2D hit = CastRays(new Vector2(x, _rayBounds.min.y + 2f * _skinWidth), new Vector2(x, _rayBounds.max.y - _skinWidth),
				new Vector2(direction, 0f), Mathf.Abs(_newPosition.x) + _skinWidth, PlatformMask.value & ~OneWayPlatformMask.value);
			if (hit)
			{
				_newPosition.x = direction * (hit.distance - _skinWidth);
				State.IsCollidingLeft = direction < 0f;
				State.IsCollidingRight = direction > 0f;
			}
		}

		protected virtual void CastRaysBelow()
		{
			StandingOn = null;
			if (_newPosition.y > 0f)
			{
				return;
			}
			float y = _rayBounds.min.y + _skinWidth;
			RaycastHit2D hit = CastRays(new Vector2(_rayBounds.min.x + _skinWidth + _newPosition.x, y), new Vector2(_rayBounds.max.x - _skinWidth + _newPosition.x, y),
				Vector2.down, _skinWidth - _newPosition.y, PlatformMask.value);
			if (hit)
			{
				_newPosition.y = _skinWidth - hit.distance;
				State.IsCollidingBelow = true;
				StandingOn = hit.collider.gameObject;
			}
		}

		protected virtual void CastRaysAbove()
		{
			if (_newPosition.y <= 0f)
			{
				return;
			}
			float y = _rayBounds.max.y - _skinWidth;
			RaycastHit2D hit = CastRays(new Vector2(_rayBounds.min.x + _skinWidth + _newPosition.x, y), new Vector2(_rayBounds.max.x - _skinWidth + _newPosition.x, y),
				Vector2.up, _newPosition.y + _skinWidth, PlatformMask.value & ~OneWayPlatformMask.value);
			if (hit)
			{
				_newPosition.y = hit.distance - _skinWidth;
				State.IsCollidingAbove = true;
			}
		}

		/// <summary>
		/// Casts rays from points spread between from and to, and returns the nearest hit. A one-way
		/// platform the ray starts inside of is passed through.
		/// </summary>
		protected virtual RaycastHit2D CastRays(Vector2 from, Vector2 to, Vector2 direction, float length, int mask)
		{
			RaycastHit2D nearest = new RaycastHit2D();
			for (int i = 0; i < _numberOfRays; i++)
			{
				Vector2 origin = Vector2.Lerp(from, to, i / (float)(_numberOfRays - 1));
				RaycastHit2D hit = Physics2D.Raycast(origin, direction, length, mask);
				if (!hit || (nearest && nearest.distance <= hit.distance))
				{
					continue;
				}
				if (hit.distance < _skinWidth * 0.5f && (OneWayPlatformMask.value & (1 << hit.collider.gameObject.layer)) != 0)
				{
					continue;
				}
				nearest = hit;
			}
			return nearest;
		}

		/// <summary>
		/// Tells a moving platform when the controller lands on it or leaves it.
		/// </summary>
		protected virtual void UpdateMovingPlatform()
		{
			IMovingObject platform = StandingOn != null ? StandingOn.GetComponent(typeof(IMovingObject)) as IMovingObject : null;
			if (platform == m_movingPlatform)
			{
				return;
			}
			DetachFromMovingPlatform();
			m_movingPlatform = platform;
			if (platform != null)
			{
				platform.OnControllerLanded(this);
			}
		}

		public virtual void DetachFromMovingPlatform()
		{
			if (m_movingPlatform != null)
			{
				m_movingPlatform.OnControllerDetached(this);
			}
			m_movingPlatform = null;
		}

		public virtual void AddForce(Vector2 force)
		{
			_speed += force;
		}

		public virtual void SetForce(Vector2 force)
		{
			_speed = force;
		}

		public virtual void SetHorizontalForce(float x)
		{
			_speed.x = x;
		}

		public virtual void SetVerticalForce(float y)
		{
			_speed.y = y;
		}

		public virtual void GravityActive(bool state)
		{
			_gravityActive = state;
		}

		public virtual void ResetParameters()
		{
			_overrideParameters = DefaultParameters;
		}

		public virtual void ResetColliderSize()
		{
			_boxCollider.size = _originalColliderSize;
			_boxCollider.offset = _originalColliderOffset;
			SetRaysParameters();
		}
	}
}
