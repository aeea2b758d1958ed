using UnityEngine;
using MoreMountains.Tools;

namespace MoreMountains.CorgiEngine
{	
	/// <summary>
	/// Add this class to an item that can be collected by a character to give it a new weapon
	/// </summary>
	public class WeaponUpgrade : MonoBehaviour,IPlayerRespawnListener 
	{
		/// the effect to instantiate when the item is collected
		public GameObject Effect;
		/// the weapon that gets assigned to the player
		public Weapon WeaponToGive;

		/// <summary>
		/// Triggered when something collides with the weapon upgrade
		/// </summary>
		/// <param name="collider">what's colliding with the weapon upgrade.</param>
		public virtual void OnTriggerEnter2D(Collider2D collider)
		{
			// if what's colliding with the weapon upgrade ain't a characterBehavior, we do nothing and exit
			CharacterBehavior characterBehavior=collider.GetComponent<CharacterBehavior>();
			if (characterBehavior==null)
			{
				return; 
			}
			
			Instantiate(Effect,transform.position,transform.rotation);
			// The colliding object must also carry a CharacterShoot. The effect has already been
			// spawned by the time this runs.
			collider.GetComponent<CharacterShoot>().ChangeWeapon(WeaponToGive);
			this.gameObject.SetActive(false);
		}

		/// <summary>
		/// Triggers reappearance if needed
		/// </summary>
		/// <param name="checkpoint">The checkpoint at which the player has respawned.</param>
		/// <param name="player">The player character that respawns.</param>
		public virtual void onPlayerRespawnInThisCheckpoint(CheckPoint checkpoint, CharacterBehavior player)
		{
			// Reactivation on any respawn lets the weapon be picked up again.
			this.gameObject.SetActive(true);
		}
	}
}
