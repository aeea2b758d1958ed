/*
 * A flying enemy built on the walking AI that shoots projectiles at the player. Update runs the
 * base update first, then counts down a cooldown. Once the cooldown has run out and the player is
 * within ShootDistance, it calls Attack, which spawns a projectile aimed at the player, and
 * restarts the cooldown from FireRate. Pausing saves and zeroes the path movement speed when that
 * component is attached, otherwise the AI's own Speed.
 */
using UnityEngine;
using MoreMountains.CorgiEngine;

namespace DRALAVIA
{
    public class CDralaviaAIAttackFlight : CDralaviaAIWalk
    {
		public Projectile Projectile;
        public float FireRate = 1f;
        public float ShootDistance = 10f;
        public bool NoAttack = false;
		protected float _canFireIn;

        protected CDralaviaPathMovement m_PathMovement;

        protected override void Awake()
        {
			// Looked up once here; WalkPause and WalkResume both branch on it, so they always act
			// on the same speed holder.
			m_PathMovement = GetComponent<CDralaviaPathMovement>();

            base.Awake();
        }

        protected override void Update()
        {
            // update superclass ( sets animation to false otherwise )
            base.Update();

			if (!m_ActiveUpdate) return;

            // if the walk is paused
            if (m_walkPaused)
            {
                return;
            }

            if (Died || Spawning)
            {
                return;
            }

			// A negative FireRate turns firing off entirely.
			if ( FireRate <0f) 
			{
				return;
			}

			// if it's not time to fire yet, we update the timer and do nothing
			if ((_canFireIn -= Time.deltaTime) > 0)
			{
				return;
			}

            // Start attack when close to player source
            if (Vector2.Distance(CDralaviaGameManager.GetInstance().Player.transform.position, transform.position) > ShootDistance) return;

			// While the player is out of range the timer stays at or below zero, so the shot fires
			// on the first frame the player comes within ShootDistance; with FireRate 1 the next
			// shot follows about one second later.
			Attack((Vector2)CDralaviaGameManager.GetInstance().Player.transform.position, (Vector2)transform.position);
            if ( this.HasParameterAttackTrigger )
            {
                _animator.SetTrigger(CDralaviaAnimationStrings.AttackHash);
            }
			// otherwise we create a projectile and reset the timer
			_canFireIn = FireRate;
        }

        protected override void WalkPause()
        {
            // This guard keeps a second pause from overwriting the saved speed with zero.
            if (m_walkPaused)
                return;

            m_walkPaused = true;

            if (m_PathMovement != null)
            {
                m_savedSpeed = m_PathMovement.Speed;
                m_PathMovement.Speed = 0.0f;
            }
			else
			{
				m_savedSpeed = this.Speed;
				this.Speed = 0.0f;
			}
        }

        protected override void WalkResume()
        {
            if (!m_walkPaused)
                return;

            if (m_PathMovement != null)
            {
                m_PathMovement.Speed = m_savedSpeed;
            }
			else
			{
				this.Speed = m_savedSpeed;
			}


            m_walkPaused = false;
        }

        public override void DeactivateIdleMode()
        {
            base.DeactivateIdleMode();

            // immediately resume walk
            WalkResume();
        }

		/// <summary>
		/// Triggers the ranged attack.
		/// </summary>
		protected virtual void Attack(Vector2 _target, Vector2 _start)
		{
            if (Died) return;

			if (Projectile != null)
			{
				Projectile newProjectile = (Projectile)Instantiate(Projectile, _start, transform.rotation);
				// The direction is the unit vector from this object to the target, and the
				// controller's current speed is passed on to the projectile.
				newProjectile.Initialize(gameObject, ( _target - (Vector2)transform.position).normalized, _controller.Speed);
			}

            if (this.HasParameterAttackTrigger)
            {
                _animator.SetTrigger(CDralaviaAnimationStrings.AttackHash);
            }
		}
    }
}
