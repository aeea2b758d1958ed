/*
 * Beehive that releases bees when a melee weapon touches it, keeping a pool of at most three bee
 * instances. It clears the pool when the player respawns at a checkpoint. With SeasonInverted set,
 * it swaps its season A and B elements and layers at Start.
 */
using UnityEngine;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;

namespace DRALAVIA
{
	[System.Serializable]
	public class CDralaviaAnimalBeehive : MonoBehaviour {

		public CDralaviaAnimalBees				BeesPrefab	= null;
		public bool							SeasonInverted = false;
		public Vector2						BeesOffset = new Vector2(-1, -1);

		/// <summary>
		/// Fixed pool of three slots; a slot is reused once its bees are deactivated.
		/// </summary>
		private CDralaviaAnimalBees[]			m_CreatedBees = new CDralaviaAnimalBees[3];
		private int							m_LastIdx = -1;


		protected  void Start()
		{
			LevelManager.Instance.OnPlayerRespawnedAtCheckpoint += Beehive_OnPlayerRespawnedAtCheckpoint;
			CDralaviaSeasonManager.Instance.AddListener(OnSeaonChange);

			// Swaps the season element objects, hides the new B set, moves colliders from layer 8
			// to 25 and exchanges sprite layers 28 and 29.
			if (SeasonInverted)
			{
				CDralaviaSeasonObject sObject = GetComponent<CDralaviaSeasonObject>();
				GameObject temp = sObject.ElementsSeasonB;
				sObject.ElementsSeasonB = sObject.ElementsSeasonA;
				sObject.ElementsSeasonA = temp;
				sObject.ElementsSeasonB.SetActive(false);
	
				BoxCollider2D[] boxColliders = GetComponentsInChildren<BoxCollider2D>();

				for (int i = 0; i < boxColliders.Length; i++)
				{
					if (boxColliders[i].gameObject.layer == 8)
					{
						boxColliders[i].gameObject.layer = 25;
					}
				}

				SpriteRenderer[] spriteRenderers = GetComponentsInChildren<SpriteRenderer>();

				for (int i = 0; i < spriteRenderers.Length; i++)
				{
					if (spriteRenderers[i].gameObject.layer == 28)
					{
						spriteRenderers[i].gameObject.layer = 29;
					}
					else if (spriteRenderers[i].gameObject.layer == 29)
					{
						spriteRenderers[i].gameObject.layer = 28;
					}
				}
			}
		}
	
		protected void OnDisable()
		{
		}

		public void OnSeaonChange(bool _seasonChange)
		{

		}

		private void CreateBees()
		{
			if (BeesPrefab == null)
			{
				return;
			}

			int freeIdx = -1;
			for (int i = 0; i <  m_CreatedBees.Length; i++)
			{
				// A slot is free when it is empty or its bees are inactive; bees deactivate
				// themselves when they touch the player.
				if (m_CreatedBees[i] == null || 
					(m_CreatedBees[i] != null && !m_CreatedBees[i].gameObject.activeSelf))
				{
					// found 
					freeIdx = i;
					break;
				}
			}

			// With all three swarms active, a hit spawns nothing.
			if (freeIdx < 0)
			{
				// not free bee instance found
				return;
			}

			if (m_CreatedBees[freeIdx] == null)
			{
				// New bees are parented to the hive's parent at the hive position plus BeesOffset,
				// by default one unit left and down.
				m_CreatedBees[freeIdx] = Instantiate(BeesPrefab, transform.position + (Vector3)BeesOffset, transform.rotation,transform.parent);
			}
			else {
				m_CreatedBees[freeIdx].transform.position = transform.position + (Vector3)BeesOffset;
				if (!m_CreatedBees[freeIdx].gameObject.activeSelf){
					m_CreatedBees[freeIdx].gameObject.SetActive(true);
				}
			}
			m_LastIdx = freeIdx;
		}

		public void OnTriggerEnter2D(Collider2D collider)
		{
			CDralaviaMeleeWeapon weapon = collider.GetComponent<CDralaviaMeleeWeapon>();
			if (weapon == null)
			{
				// not a weapon
				return;
			}

			// create bees
			CreateBees();
		}

		private void Beehive_OnPlayerRespawnedAtCheckpoint()
		{
			if (m_CreatedBees == null)
			{
				return;
			}

			for (int i = 0; i < m_CreatedBees.Length; i++)
			{
				if (m_CreatedBees[i] != null)
				{
					// Destroying each swarm and nulling its slot makes the next hit instantiate
					// fresh bees.
					Destroy(m_CreatedBees[i].gameObject);
					m_CreatedBees[i] = null;
				}
			}
		}
	}
}
