using UnityEngine;
using System.Collections;
using MoreMountains.Tools;

namespace MoreMountains.CorgiEngine
{
	/// <summary>
	/// Add this script to a trigger object to change the game speed when it collects it. 
	/// </summary>
	public class TimeModifier : MonoBehaviour,IPlayerRespawnListener 
	{
		/// the effect to instantiate when the time modifier is collected
		public GameObject Effect;
		/// the speed to set the time to when the player collides with the speed changer
		public float TimeSpeed=0.5f;
		/// the duration of the speed change
		public float Duration=1f;

		/// <summary>
		/// Triggered when something enters the trigger zone
		/// </summary>
		/// <param name="collider">the thing that collides with the speed changer, we check that it's a characterBehavior to proceed.</param>
		protected virtual void OnTriggerEnter2D(Collider2D collider)
		{
			// if what's colliding with the time modifier ain't a characterBehavior, we do nothing and exit
			CharacterBehavior characterBehavior=collider.GetComponent<CharacterBehavior>();
			if (characterBehavior==null)
			{
				return; 
			}
			// The coroutine runs on this object, so the object must stay active until it ends.
			// Hiding the sprite and collider instead keeps it running and prevents a second pickup
			// meanwhile.
			StartCoroutine(ChangeTime());
			
			Instantiate(Effect,transform.position,transform.rotation);
			this.GetComponent<SpriteRenderer>().enabled=false;
			this.GetComponent<CircleCollider2D>().enabled=false;
		}

		/// <summary>
		/// Changes the game speed 
		/// </summary>
		/// <returns>The time.</returns>
		protected virtual IEnumerator ChangeTime()
		{
			PersistentSingleton<GameManager>.Instance.SetTimeScale(TimeSpeed);
			// WaitForSeconds counts scaled time. With the time scale at TimeSpeed, waiting
			// Duration*TimeSpeed lasts Duration real seconds: 1 * 0.5 = 0.5 scaled seconds at half
			// speed is 1 real second.
			yield return new WaitForSeconds(Duration*TimeSpeed);
			PersistentSingleton<GameManager>.Instance.ResetTimeScale();
			// Renderer and collider are restored before deactivating, so the object is whole when
			// a respawn reactivates it.
			this.GetComponent<SpriteRenderer>().enabled=true;
			this.GetComponent<CircleCollider2D>().enabled=true;
			this.gameObject.SetActive(false);
		}

		/// <summary>
		/// Triggers reappearance if needed
		/// </summary>
		/// <param name="checkpoint">The checkpoint at which the player has respawned.</param>
		/// <param name="character">The player character that respawns.</param>
		public virtual void onPlayerRespawnInThisCheckpoint(CheckPoint checkpoint, CharacterBehavior character)
		{
			this.gameObject.SetActive(true);
		}
	}
}
