/*
 * Flying enemy that CanSpawn never allows to spawn, and that drops a gear projectile each time its
 * component is disabled. The gear appears at its position plus ProjectileOffset, under the level's
 * enemies container when one is found and otherwise at the scene root. It is launched along the
 * forward axis at the controller's speed, with damage from static data. Unity calls OnDisable
 * before OnDestroy, so destroying the spider creates a gear that OnDestroy then removes.
 */
using System;
using UnityEngine;
using MoreMountains.CorgiEngine;

namespace DRALAVIA
{
	/// <summary>
	/// PT-77-9 (TA-77-9)
	/// </summary>
	[Serializable]
	public class CDralaviaEnemyGearspider : CDralaviaAIFlight
	{
		public Projectile GearProjectile;

		public Vector2 ProjectileOffset;

		private Projectile m_GearObj;

		private Transform m_LevelEnemies;

		#region Init
		public CDralaviaEnemyGearspider()
		{}

		public override bool CanSpawn ()
		{
			return false;
		}

		protected override void SetConfigData()
		{
			SetBalancingDataAP("APEnemyGearSpiderGroup");
			SetBalancingDataHP("HPEnemyGearSpider");
			SetBalancingDataVC("VCEnemyGearSpiderGroup");
		}
		#endregion
		#region Basic Update
		protected override void Start ()
		{
			base.Start();

			_controller.ActiceRaycast = false;
		}
		#endregion

		#region Produce Gear
		/// <summary>
		/// Inits the gear.
		/// </summary>
		protected virtual void InitGear()
		{
			if (GearProjectile == null)
			{
				CDralaviaDebug.LogWarning("Crow InitBomb: no Projectile!");
				return;
			}

			m_LevelEnemies = CGenerals.GetEnemiesParent(this.gameObject);
			if (m_LevelEnemies)
			{
				m_GearObj = Instantiate(GearProjectile, this.transform.position + (Vector3)ProjectileOffset, GearProjectile.transform.rotation, m_LevelEnemies);
			}
			else
			{
				m_GearObj = Instantiate(GearProjectile, this.transform.position + (Vector3)ProjectileOffset, GearProjectile.transform.rotation, this.transform);
				// Detaching right after creation leaves the gear at the scene root while keeping
				// its computed world spawn position.
				m_GearObj.transform.SetParent(null);
			}

			m_GearObj.Initialize(this.gameObject, transform.forward.normalized, _controller.Speed);
			(m_GearObj as SimpleProjectile).Damage = CStaticDataManager.Instance.GetInt("APEnemyGearSpiderProjectile");
		}

		/// <summary>
		/// Raises the disable event.
		/// </summary>
		protected void OnDisable()
		{
			InitGear();
		}

		protected void OnDestroy()
		{
			// Only the most recent gear is tracked; each new InitGear call overwrites the
			// reference.
			if (m_GearObj)
			{
				Destroy(m_GearObj.gameObject);
			}
		}
		#endregion
	}
}
