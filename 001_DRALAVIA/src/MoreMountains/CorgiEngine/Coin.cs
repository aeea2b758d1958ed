using UnityEngine;
using MoreMountains.Tools;

namespace MoreMountains.CorgiEngine
{
	/// <summary>
	/// Add this class to a collectible coin and it'll handle points, and the effect to instantiate when the player collects it.
	/// </summary>
	public class Coin : MonoBehaviour, IPlayerRespawnListener 
	{
		/// the effect to instantiate when the coin is collected
		public GameObject Effect;
		/// the amount of points to add when collecting the coin
		public int PointsToAdd = 10;

		/// <summary>
		/// Triggered when something enters the coin's trigger collider
		/// </summary>
		/// <param name="collider">Collider.</param>	
		public virtual void OnTriggerEnter2D(Collider2D collider)
		{
			// if what's colliding with the coin ain't a characterBehavior, we do nothing and exit
			CharacterBehavior characterBehavior=collider.GetComponent<CharacterBehavior>();
			// Only objects carrying a CharacterBehavior collect the coin. Any other collider
			// passes through without scoring.
			if (characterBehavior==null)
			{
				return; 
			}
			
			// we add points to the game manager
			GameManager.Instance.AddPoints(PointsToAdd);
			// and instantiate the effect
			Instantiate(Effect,transform.position,transform.rotation);
			// we deactivate our game object
			this.gameObject.SetActive(false);
		}

		/// <summary>
		/// Triggers reappearance if needed
		/// </summary>
		/// <param name="checkpoint">The checkpoint at which the player has respawned.</param>
		/// <param name="player">The player character that respawns.</param>
		public virtual void onPlayerRespawnInThisCheckpoint(CheckPoint checkpoint, CharacterBehavior player)
		{
			// The coin is only deactivated on pickup, so every respawn brings it back at any
			// checkpoint. Collecting it again adds PointsToAdd once more.
			this.gameObject.SetActive(true);
		}
	}
}
