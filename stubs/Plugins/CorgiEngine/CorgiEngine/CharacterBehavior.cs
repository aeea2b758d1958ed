// Stands in for the Corgi Engine asset's CharacterBehavior, with the studio's additions to it.
using System.Collections;
using UnityEngine;
using MoreMountains.Tools;

namespace MoreMountains.CorgiEngine
{
	/// <summary>
	/// The player character: walks and jumps through its CorgiController by the moves the
	/// InputManager sets, takes damage, dies and respawns.
	/// </summary>
	public partial class CharacterBehavior : MonoBehaviour, CanTakeDamage
	{
		public CharacterBehaviorParameters DefaultBehaviorParameters = new CharacterBehaviorParameters();
		public CharacterBehaviorPermissions Permissions = new CharacterBehaviorPermissions();
		public ParticleSystem HurtEffect;
		public AudioClip PlayerJumpSfx;
		public AudioClip PlayerHitSfx;

		// DRALAVIA >>>
		public int MaxHealthC = 100;
		public bool LadderDown;
		public bool m_OneWayPlatformJumpDown;
		// DRALAVIA <<<

		public CharacterBehaviorState BehaviorState { get; protected set; }
		public int Health { get; set; }

		public CharacterBehaviorParameters BehaviorParameters
		{
			get { return _overrideBehaviorParameters ?? DefaultBehaviorParameters; }
		}

		protected CorgiController _controller;
		protected Animator _animator;
		protected bool _isFacingRight = true;
		protected float _normalizedHorizontalSpeed;
		protected float _horizontalMove;
		protected float _verticalMove;
		protected int _numberOfJumpsLeft;
		protected CharacterBehaviorParameters _overrideBehaviorParameters;

		protected virtual void Awake()
		{
			BehaviorState = new CharacterBehaviorState();
			_controller = GetComponent<CorgiController>();
			_animator = GetComponent<Animator>();
		}

		protected virtual void Start()
		{
			_isFacingRight = transform.localScale.x > 0;
			_numberOfJumpsLeft = BehaviorParameters.NumberOfJumps;
			Health = MaxHealthC;
		}

		protected virtual void Update()
		{
			if (!BehaviorState.IsDead)
			{
				HorizontalMovement();
				VerticalMovement();
			}
			// A jump started this frame has an upward speed, so it is not taken for a landing.
			if (_controller.State.IsGrounded && _controller.Speed.y <= 0f)
			{
				BehaviorState.Jumping = false;
				BehaviorState.DoubleJumping = false;
				_numberOfJumpsLeft = BehaviorParameters.NumberOfJumps;
			}
			UpdateAnimator();
		}

		protected virtual void HorizontalMovement()
		{
			if (!BehaviorState.CanMoveFreely)
			{
				return;
			}
			if (_horizontalMove > 0.1f)
			{
				_normalizedHorizontalSpeed = _horizontalMove;
				if (!_isFacingRight)
				{
					Flip();
				}
			}
			else if (_horizontalMove < -0.1f)
			{
				_normalizedHorizontalSpeed = _horizontalMove;
				if (_isFacingRight)
				{
					Flip();
				}
			}
			else
			{
				_normalizedHorizontalSpeed = 0f;
			}
			float acceleration = _controller.State.IsGrounded ? BehaviorParameters.SpeedAccelerationOnGround : BehaviorParameters.SpeedAccelerationInAir;
			_controller.SetHorizontalForce(Mathf.Lerp(_controller.Speed.x, _normalizedHorizontalSpeed * BehaviorParameters.WalkSpeed, Time.deltaTime * acceleration));
		}

		/// <summary>
		/// Sets the up/down input flags and picks the collider: jump collider in the air, duck
		/// collider when holding down on the ground, the original one otherwise.
		/// </summary>
		protected virtual void VerticalMovement()
		{
			BehaviorState.InputVerticalDown = _verticalMove < -0.1f;
			BehaviorState.InputVerticalUp = _verticalMove > 0.1f;
			if (!_controller.State.IsGrounded)
			{
				SetJumpCollider();
			}
			else if (BehaviorState.InputVerticalDown)
			{
				SetDuckCollider();
			}
			else
			{
				_controller.ResetColliderSize();
			}
		}

		protected virtual void SetDuckCollider()
		{
		}

		protected virtual void SetJumpCollider()
		{
		}

		protected virtual void UpdateAnimator()
		{
			if (_animator == null)
			{
				return;
			}
			MMAnimator.UpdateAnimatorBool(_animator, "Grounded", _controller.State.IsGrounded);
			MMAnimator.UpdateAnimatorFloat(_animator, "Speed", Mathf.Abs(_normalizedHorizontalSpeed));
			MMAnimator.UpdateAnimatorFloat(_animator, "vSpeed", _controller.Speed.y);
			MMAnimator.UpdateAnimatorBool(_animator, "Jumping", BehaviorState.Jumping);
			MMAnimator.UpdateAnimatorBool(_animator, "DoubleJumping", BehaviorState.DoubleJumping);
			MMAnimator.UpdateAnimatorBool(_animator, "Firing", BehaviorState.Firing);
			MMAnimator.UpdateAnimatorBool(_animator, "MeleeAttacking", BehaviorState.MeleeAttacking);
		}

		public virtual void SetHorizontalMove(float value)
		{
			_horizontalMove = value;
		}

		public virtual void SetVerticalMove(float value)
		{
			_verticalMove = value;
		}

		/// <summary>
		/// Jumps to JumpHeight; a second jump in the air is a double jump.
		/// </summary>
		public virtual void JumpStart()
		{
			if (BehaviorState.IsDead || !BehaviorState.CanMoveFreely || _numberOfJumpsLeft <= 0)
			{
				return;
			}
			if (BehaviorState.LadderClimbing)
			{
				LadderClimbingOff();
			}
			if (BehaviorState.Jumping)
			{
				BehaviorState.DoubleJumping = true;
			}
			BehaviorState.Jumping = true;
			BehaviorState.JustStartedJumping = true;
			_numberOfJumpsLeft--;
			_controller.SetVerticalForce(Mathf.Sqrt(2f * BehaviorParameters.JumpHeight * Mathf.Abs(_controller.Parameters.Gravity)));
			FXPlayJumpSound();
			BehaviorState.JustStartedJumping = false;
		}

		public virtual void LadderClimbingOff()
		{
			BehaviorState.LadderClimbing = false;
			_controller.GravityActive(true);
		}

		public virtual void Flip()
		{
			transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
			_isFacingRight = transform.localScale.x > 0;
		}

		/// <summary>
		/// Stops the character where it is: no gravity, no speed, no free movement.
		/// </summary>
		public virtual void Freeze()
		{
			_controller.GravityActive(false);
			_controller.SetForce(Vector2.zero);
			BehaviorState.CanMoveFreely = false;
		}

		public virtual void GiveHealth(int health, GameObject instigator)
		{
			Health = Mathf.Min(Health + health, MaxHealthC);
		}

		public virtual void ResetParameters()
		{
			_overrideBehaviorParameters = DefaultBehaviorParameters;
		}

		/// <summary>
		/// Loses the damage; at no health the level kills the player. Enemies and their
		/// projectiles (layers 12 and 13) pass through the player (layer 9) for half a second.
		/// </summary>
		public virtual void TakeDamage(int damage, GameObject instigator, DamageType _damageType)
		{
			if (BehaviorState.IsDead)
			{
				return;
			}
			Physics2D.IgnoreLayerCollision(9, 12, true);
			Physics2D.IgnoreLayerCollision(9, 13, true);
			StartCoroutine(ResetLayerCollision(0.5f));
			FXPlayHitSound();
			Health -= damage;
			if (Health <= 0)
			{
				LevelManager.Instance.KillPlayer();
			}
		}

		protected virtual IEnumerator ResetLayerCollision(float delay)
		{
			yield return new WaitForSeconds(delay);
			Physics2D.IgnoreLayerCollision(9, 12, false);
			Physics2D.IgnoreLayerCollision(9, 13, false);
		}

		public virtual void Kill()
		{
			BehaviorState.IsDead = true;
			Health = 0;
			_controller.SetForce(Vector2.zero);
		}

		/// <summary>
		/// Back at the spawn point, alive, still and at full health. The facing is kept.
		/// </summary>
		public virtual void RespawnAt(Transform spawnPoint)
		{
			_isFacingRight = transform.localScale.x > 0;
			BehaviorState.IsDead = false;
			BehaviorState.Jumping = false;
			BehaviorState.DoubleJumping = false;
			BehaviorState.LadderClimbing = false;
			BehaviorState.Firing = false;
			BehaviorState.MeleeAttacking = false;
			transform.position = spawnPoint.position;
			_controller.SetForce(Vector2.zero);
			Health = MaxHealthC;
		}

		public virtual void OnTriggerEnter2D(Collider2D collider)
		{
		}

		/// <summary>
		/// Sound hooks; the stand-in plays no sound of its own.
		/// </summary>
		protected virtual void FXPlayJumpSound()
		{
		}

		protected virtual void FXPlayHitSound()
		{
		}
	}
}
