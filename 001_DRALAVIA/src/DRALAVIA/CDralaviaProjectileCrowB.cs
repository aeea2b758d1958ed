/*
 * Falling projectile driven by an animator state. SetState fires Fly or Break only when the state
 * changes, and switching to Destroy also plays a crash sound. Any trigger contact or physical
 * collision spawns DestroyedEffect and switches to Destroy, but nothing here destroys the
 * GameObject. Damage is applied at most once per projectile, guarded by m_SetDamage.
 */
using MoreMountains.CorgiEngine;
using UnityEngine;

namespace DRALAVIA
{
	/// <summary>
	/// Free-fall projectile based on the SimpleProjectile. defines its trajectory based on gravity 
	/// for creating a parabolic path.
	/// </summary>
	public class CDralaviaProjectileCrowB : CDralaviaProjectileFalling
    {
        public Animator ProjectileAnimator;
        private Animation DestroyAnimation;

        private ProjectileState m_State = ProjectileState.Idle;
        private bool m_SetDamage = false;

        public enum ProjectileState
        { 
            Idle,
            Fly,
            Destroy
        };

        public void SetState(ProjectileState _state)
        {
            // Repeating a state does nothing, so the sound and Break trigger play once, though
            // DestroyedEffect spawns on every DestroyProjectile call. Idle fires no trigger.
            if(m_State != _state)
            {
                if(_state == ProjectileState.Fly)
                {
                    ProjectileAnimator.SetTrigger(CDralaviaAnimationStrings.FlyHash);
                }
                else if(_state == ProjectileState.Destroy)
                {
                    CAudioManager.Instance.PlayAndFadeIn("sfx_eny_crow_bone_crash_00", PlayType.SFX);
                    ProjectileAnimator.SetTrigger(CDralaviaAnimationStrings.BreakHash);
                }
            }
            m_State = _state;
        }

	    protected override void OnCollideOther(Collider2D collider)
        {
		    DestroyProjectile();
	    }

	    protected void OnCollisionEnter2D(Collision2D _col)
	    {
		    DestroyProjectile();
	    }

        protected override void DestroyProjectile()
        {
            if (DestroyedEffect != null)
            {
                Instantiate(DestroyedEffect, transform.position, transform.rotation);
            }
            SetState(ProjectileState.Destroy);
        }

        protected override void OnCollideTakeDamage(Collider2D collider, CanTakeDamage takeDamage)
        {
            if (m_SetDamage)
                return;

            m_SetDamage = true;
            base.OnCollideTakeDamage(collider, takeDamage);
        }
	}
}
