using UnityEngine;
using MoreMountains.CorgiEngine;

namespace DRALAVIA {
/// <summary>
/// A barrier that pushes the player back on every frame of contact, with double the horizontal
/// force.
/// </summary>
public class CDralaviaGiveDamageBarrier : CDralaviaGiveDamageToPlayer {

		protected virtual void OnTriggerStay2D(Collider2D collider)
		{
				// we check if what's colliding with the barrier has a CharacterBehavior component
				var character = collider.GetComponent<CharacterBehavior>();
            
				// if what touches the barrier is indeed a character, we process what to do with it
				if (character==null)
				{
						return;
				}
           
				// if we have a character and it's the player, we push it back
				if (collider.tag=="Player")
				{		
						CorgiController controller = ((Component)character).GetComponent<CorgiController>();
						SetCollisionForce(controller);
				}
		}
		
		protected override void SetCollisionForce(CorgiController _controller)
		{
				GiveDamageToPlayer.SetCollisionForce(transform.position, _controller, m_xForce * 2f, m_yForce, m_yForceDown);
		}
}

}
