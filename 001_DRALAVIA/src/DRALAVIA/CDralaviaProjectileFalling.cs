using MoreMountains.CorgiEngine;
using UnityEngine;

namespace DRALAVIA
{
	/// <summary>
	/// Free-fall projectile based on the SimpleProjectile. defines its trajectory based on gravity 
	/// for creating a parabolic path.
	/// </summary>
	public class CDralaviaProjectileFalling : SimpleProjectile 
	{
        /// <summary>
        /// Empty on purpose: the base straight-line movement is dropped and the fall is left to
        /// physics.
        /// </summary>
        protected override void Update()
        {}

        /// <summary>
        /// Empty so hitting scenery does not end the projectile by default.
        /// </summary>
        protected override void OnCollideOther(Collider2D collider){}

        protected override void DestroyProjectile()
        {
            if (DestroyedEffect != null)
            {
                Instantiate(DestroyedEffect, transform.position, transform.rotation);
            }
        }
    }
}
