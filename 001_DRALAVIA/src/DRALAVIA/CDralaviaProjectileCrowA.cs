/*
 * Falling projectile that starts counting down LifeTime after any physical collision. It flickers
 * once LifeTime drops to FlickerTime or below, then destroys itself. Hitting a damageable target
 * applies the base damage and destroys it at once, and so does touching an object on layer 31;
 * other trigger contacts do nothing.
 */
using MoreMountains.CorgiEngine;
using UnityEngine;

namespace DRALAVIA
{
	/// <summary>
	/// Free-fall projectile based on the SimpleProjectile. defines its trajectory based on gravity 
	/// for creating a parabolic path.
	/// </summary>
	public class CDralaviaProjectileCrowA : CDralaviaProjectileFalling 
	{
		private bool m_isGrounded = false;		
		private bool m_activeFlicker = false;

		public float FlickerTime = 0.9f;
		public float LifeTime = 8f;

		//==============================================================================
		protected override void Update()
		{
			// Nothing here counts down before landing. With 8 and 0.9, the flicker begins 7.1
			// seconds after landing and the object is destroyed at 8.
			if(m_isGrounded && LifeTime > 0)
			{
				LifeTime -= Time.deltaTime;
				if(LifeTime <= FlickerTime)
				{
					ActivateFlicker(FlickerTime);
				}

				if(LifeTime <= 0)
				{
					// Destroy the projectile
					gameObject.SetActive(false);
					Destroy(gameObject);
				}
			}
		}

		//==============================================================================
		private void ActivateFlicker(float _duration)
		{
			// The flag makes the flicker coroutine start once, though the calling condition stays
			// true on every later frame.
			if(m_activeFlicker)
			{
				return;
			}

			m_activeFlicker = true;
			Color32 col_blink = new Color32(255, 255, 255, 0);
			StartCoroutine(MoreMountains.Tools.MMImage.Flicker(this.GetComponentInChildren<Renderer>(), col_blink, 0.15f, _duration));
		}

		protected override void OnCollideTakeDamage(Collider2D collider, CanTakeDamage takeDamage)
		{
			base.OnCollideTakeDamage(collider, takeDamage);
			DestroyProjectile();
			Destroy(this.gameObject);
        }

		protected override void OnCollideOther(Collider2D collider)
        {
			if(collider.gameObject.layer == 31)
            {
				DestroyProjectile();
				Destroy(this.gameObject);
			}
        }

		protected void OnCollisionEnter2D(Collision2D _col)
        {
			m_isGrounded = true;
        }

		protected override void DestroyProjectile()
        {
			if (DestroyedEffect != null)
			{
				Instantiate(DestroyedEffect, transform.position, transform.rotation);
			}
        }
	}

}
