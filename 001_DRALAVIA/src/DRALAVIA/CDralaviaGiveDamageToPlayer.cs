using UnityEngine;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
	 
namespace DRALAVIA {

public class CDralaviaGiveDamageToPlayer : GiveDamageToPlayer {

		protected override void OnTriggerEnter2D(Collider2D collider)
		{
				// we check if what's colliding with this object has a CharacterBehavior component
				var character = collider.GetComponent<CharacterBehavior>();
			
				// if what touches this object is indeed a character, we process what to do with it
				if (character==null)
				{
						return;
				}
			
				// if we have a character and it's the player, we give it damage
				if (collider.tag=="Player")
				{		
						CorgiController controller = ((Component)character).GetComponent<CorgiController>();
						// Knockback only while health is above zero, but damage is applied
						// regardless, so a dead player is hit without being pushed.
						if(character.Health > 0)
						{
								this.SetCollisionForce(controller);
						}
						character.TakeDamage(DamageToGive, ((Component)this).gameObject, DamageType.Normal);
				}
		}
}

}//end namespace
