// Stands in for the Corgi Engine asset's Health.
using System.Collections;
using UnityEngine;

namespace MoreMountains.CorgiEngine
{
	/// <summary>
	/// Health of an enemy or object: hits lower it and flicker the sprite; at none the object is
	/// destroyed (effect, points, deactivated).
	/// </summary>
	public partial class Health : MonoBehaviour, CanTakeDamage
	{
		public int CurrentHealth;
		public int InitialHealth = 10;
		public GameObject HurtEffect;
		public GameObject DestroyEffect;
		public int PointsWhenDestroyed;

		protected Color _initialColor = Color.white;

		protected virtual void OnEnable()
		{
			CurrentHealth = InitialHealth;
		}

		protected virtual void Start()
		{
			CurrentHealth = InitialHealth;
			Renderer renderer = GetComponent<Renderer>();
			if (renderer != null && renderer.material.HasProperty("_Color"))
			{
				_initialColor = renderer.material.color;
			}
		}

		public virtual void TakeDamage(int damage, GameObject instigator, DamageType _damageType)
		{
			if (HurtEffect != null)
			{
				Instantiate(HurtEffect, instigator.transform.position, transform.rotation);
			}
			CurrentHealth -= damage;
			if (CurrentHealth <= 0)
			{
				DestroyObject();
				return;
			}
			StartCoroutine(Flicker(_initialColor, new Color32(255, 20, 20, 255), 0.05f));
		}

		protected virtual IEnumerator Flicker(Color initialColor, Color flickerColor, float flickerSpeed)
		{
			Renderer renderer = GetComponent<Renderer>();
			if (renderer == null)
			{
				yield break;
			}
			for (int i = 0; i < 10; i++)
			{
				renderer.material.color = flickerColor;
				yield return new WaitForSeconds(flickerSpeed);
				renderer.material.color = initialColor;
				yield return new WaitForSeconds(flickerSpeed);
			}
		}

		protected virtual void DestroyObject()
		{
			if (DestroyEffect != null)
			{
				Instantiate(DestroyEffect, transform.position, transform.rotation);
			}
			if (PointsWhenDestroyed != 0)
			{
				GameManager.Instance.AddPoints(PointsWhenDestroyed);
			}
			gameObject.SetActive(false);
		}
	}
}
