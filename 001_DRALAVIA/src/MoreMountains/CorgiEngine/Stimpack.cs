using UnityEngine;
using MoreMountains.Tools;

namespace MoreMountains.CorgiEngine
{	
	/// <summary>
	/// Add this class to a stimpack item to be able to collect it and give the player some health back.
	/// </summary>
	public class Stimpack : MonoBehaviour,IPlayerRespawnListener 
	{
		/// the effect to instantiate when the stimpack is collected
		public GameObject Effect;
		/// the amount of health we'll give to the character colliding with this stimpack
		public int HealthToGive;

		/// <summary>
		/// Triggered when something collides with the stimpack
		/// </summary>
		/// <param name="collider">what's colliding with the stimpack.</param>
		public virtual void OnTriggerEnter2D(Collider2D collider)
		{
			// if what's colliding with the stimpack ain't a characterBehavior, we do nothing and exit
			CharacterBehavior characterBehavior=collider.GetComponent<CharacterBehavior>();
			// Non-character colliders are ignored before any health is given or any effect is
			// spawned.
			if (characterBehavior==null)
			{
				return; 
			}

			// if what's colliding is a characterBehavior, we give it some health
			characterBehavior.GiveHealth(HealthToGive,this.gameObject);

			// and instantiate the effect
			Instantiate(Effect,transform.position,transform.rotation);
			// we destroy the stimpack, or more exactly, we deactivate it
			this.gameObject.SetActive(false);
		}

		/// <summary>
		/// Triggers reappearance if needed
		/// </summary>
		/// <param name="checkpoint">The checkpoint at which the player has respawned.</param>
		/// <param name="player">The player character that respawns.</param>
		public virtual void onPlayerRespawnInThisCheckpoint(CheckPoint checkpoint, CharacterBehavior player)
		{
			// Respawn re-enables the stimpack whichever checkpoint was reached, so it can heal
			// again. This works only because pickup deactivates the object rather than destroying
			// it.
			this.gameObject.SetActive(true);
		}
	}
}
