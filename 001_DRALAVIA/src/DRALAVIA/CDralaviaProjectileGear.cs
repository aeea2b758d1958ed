/*
 * Falling projectile that lives 2.5 seconds and flickers rapidly during its final 0.5. It is
 * destroyed when it expires or falls below the level's lower bound. DestroyProjectile is emptied,
 * so the inherited effect spawn never happens.
 */
using MoreMountains.CorgiEngine;
using UnityEngine;


namespace DRALAVIA
{
	/// <summary>
	/// Free-fall projectile based on the SimpleProjectile. defines its trajectory based on gravity 
	/// for creating a parabolic path.
	/// </summary>
	public class CDralaviaProjectileGear : CDralaviaProjectileFalling
    {
        public float FlickerTime;
        public float LifeTime;

		private bool m_activeFlicker = false;


		//==============================================================================
		protected override void Awake()
		{
			base.Awake();

			// These override any inspector values, so every gear starts at 0.5 and 2.5.
			FlickerTime = 0.5f;
			LifeTime = 2.5f;
		}

		//==============================================================================
		protected override void Update()
		{
			base.Update();

			if(LifeTime > 0)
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


			// Checked every frame, independent of the LifeTime countdown.
			if(this.transform.position.y < LevelManager.Instance.LevelBounds.min.y)
			{
				Destroy(this.gameObject);
			}
		}

        protected override void DestroyProjectile(){}

		//==============================================================================
		private void ActivateFlicker(float _duration)
		{
			if(m_activeFlicker)
			{
				return;
			}

			m_activeFlicker = true;
			Color32 col_blink = new Color32(255, 255, 255, 0);
			StartCoroutine(MoreMountains.Tools.MMImage.Flicker(this.GetComponentInChildren<Renderer>(), col_blink, 0.05f, _duration));
		}
	}
}
