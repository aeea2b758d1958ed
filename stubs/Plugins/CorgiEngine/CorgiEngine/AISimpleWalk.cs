// Stands in for the Corgi Engine asset's AISimpleWalk, as the studio forked it onto its CDralaviaAI.
using UnityEngine;
using MoreMountains.Tools;
using DRALAVIA;

namespace MoreMountains.CorgiEngine
{
	/// <summary>
	/// Walks at Speed in its direction and turns at walls and, with AvoidFalling, at holes.
	/// </summary>
	public partial class AISimpleWalk : CDralaviaAI, IPlayerRespawnListener
	{
		public float Speed;
		public bool GoesRightInitially = true;
		public bool AvoidFalling = true;
		public Vector3 HoleDetectionOffset = new Vector3(0f, 1f, 0f);
		public float HoleDetectionRaycastLength = 1f;

		// DRALAVIA >>>
		/// the speed before difficulty scaling; negative until a subclass takes it
		protected float m_initSpeed = -1f;
		protected bool HasParameterAttackTrigger;
		protected bool HasParameterSpawn;
		protected bool HasParameterIdle;
		protected bool HasParameterResetAni;
		protected bool HasParameterActiveWalk;
		protected bool HasParametervSpeed;
		protected bool HasParameterAttackBool;
		// DRALAVIA <<<

		protected Vector2 _direction;
		protected Vector2 _initialDirection;
		protected Vector3 _initialScale;
		protected Animator _animator;

		protected override void Awake()
		{
			base.Awake();
			_controller = GetComponent<CDralaviaCorgiController>();
			_animator = GetComponentInChildren<Animator>();
			InitDirection();
			HasParametervSpeed = _animator.HasParameterOfType("vSpeed", AnimatorControllerParameterType.Float);
			HasParameterAttackBool = _animator.HasParameterOfType("Attack", AnimatorControllerParameterType.Bool);
		}

		// DRALAVIA >>>
		public virtual void InitDirection()
		{
			_direction = GoesRightInitially ? Vector2.right : Vector2.left;
			_initialDirection = _direction;
			_initialScale = transform.localScale;
		}
		// DRALAVIA <<<

		protected override void Update()
		{
			_controller.SetHorizontalForce(_direction.x * Speed);
			if ((_direction.x < 0f && _controller.State.IsCollidingLeft) || (_direction.x > 0f && _controller.State.IsCollidingRight))
			{
				ChangeDirection();
			}
			if (AvoidFalling && _controller.State.IsGrounded)
			{
				CheckForHoles();
			}
			UpdateAnimator();
		}

		protected virtual void CheckForHoles()
		{
			Vector2 rayOrigin = new Vector2(transform.position.x + _direction.x * HoleDetectionOffset.x, transform.position.y + HoleDetectionOffset.y);
			RaycastHit2D raycast = MMDebug.RayCast(rayOrigin, Vector2.down, HoleDetectionRaycastLength, _controller.PlatformMask, Color.gray);
			if (!raycast)
			{
				ChangeDirection();
			}
		}

		protected virtual void ChangeDirection()
		{
			_direction = -_direction;
			transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
		}

		protected virtual void UpdateAnimator()
		{
			MMAnimator.UpdateAnimatorFloat(_animator, "Speed", Mathf.Abs(_controller.Speed.x));
		}

		public virtual void onPlayerRespawnInThisCheckpoint(CheckPoint checkpoint, CharacterBehavior player)
		{
			_direction = _initialDirection;
			transform.localScale = _initialScale;
			gameObject.SetActive(true);
		}
	}
}
