/*
 * Passes hits on this collider to the witch health found in a parent. A melee weapon takes
 * priority over a projectile, and a projectile over a potion, so one entering collider deals
 * damage once. A potion uses the Damage overload, which receives the potion itself.
 */
using MoreMountains.CorgiEngine;
using UnityEngine;

public class CDralaviaWitchNose : MonoBehaviour
{
	private CDralaviaHealthWitheringWitch m_health;

	private void Start()
	{
		this.m_health = base.GetComponentInParent<CDralaviaHealthWitheringWitch>();
	}

	private void OnTriggerEnter2D(Collider2D _col)
	{
		SimpleProjectile component = _col.GetComponent<SimpleProjectile>();
		DRALAVIA.CDralaviaPotion component2 = _col.GetComponent<DRALAVIA.CDralaviaPotion>();
		MeleeWeapon component3 = _col.GetComponent<MeleeWeapon>();
		if (component3)
		{
			this.m_health.TakeDamage(component3.Damage, base.gameObject, DamageType.Normal);
		}
		else if (component)
		{
			this.m_health.TakeDamage(component.Damage, base.gameObject, DamageType.Normal);
		}
		else if (component2)
		{
			this.m_health.Damage(component2.Damage, base.gameObject, component2);
		}
	}
}
