/*
 * Flying attacker that homes on the player: while homing it skips direction changes, pulls itself
 * vertically toward a point below the player and plays a sound on each attack. The Shrine type
 * leaves idle mode only in winter and copies that season rule to a child animation starter so both
 * wait on it together. The Fly type passes true to the base direction change, and the Shrine type
 * passes false.
 */
using System;
using UnityEngine;

namespace DRALAVIA
{
	/// <summary>
	/// PT-77-10 (TA-77-10)
	/// </summary>
	[Serializable]
	public class CDralaviaEnemyGhost : CDralaviaAIAttackFlight
	{
		public enum GhostType
		{
			Fly = 0,
			Shrine = 1
		}
		public GhostType Type;

		protected Transform m_Player;

		//radi offset for homing
		public Vector2 m_HomingOffset;

		protected float m_freeMoveChangeTimer;
		protected float m_freeMoveYSpeed;

		#region Init
		protected override void Start ()
		{
			base.Start();

			m_Player = CDralaviaGameManager.GetInstance().Player.transform;

			_controller.ActiceRaycast = false;
		}

		public override bool CanSpawn()
		{
			return true;
		}

		/// <summary>
		/// Determines whether this instance can homing.
		/// </summary>
		/// <returns><c>true</c> if this instance can homing; otherwise, <c>false</c>.</returns>
		public override bool CanHoming()
		{
			return true;
		}

		protected override void SetConfigData()
		{
			Speed = 2;
			// Replaces any inspector value, aiming at a point 0.75 units below the player's pivot.
			m_HomingOffset = new Vector2(0, -0.75f);

			//shrine
			if (Type == GhostType.Shrine)
			{
				WaitForSeasonChange = false;
				WaitForSpecialSeason = CDralaviaSeasonManager.Season.Winter;

				CDralaviaAnimationStart animationStart = this.gameObject.GetComponentInChildren<CDralaviaAnimationStart>();
				if (animationStart)
				{
					animationStart.WaitForSpecialSeason = WaitForSpecialSeason;
					animationStart.WaitForSeasonChange = WaitForSeasonChange;
				}
			}

			SetBalancingDataAP("APEnemyGhostGroup");
			SetBalancingDataHP("HPEnemyGhost");
			SetBalancingDataVC("VCEnemyGhostGroup");
		}
		#endregion
		#region Update

		protected override void Update()
		{
			base.Update();

			if (m_Homing)
			{
				// The direction is normalized, so with Speed 2 the force stays within -0.6 to 0.6;
				// a target straight below gives y = -1 and a force of -0.6.
				_controller.SetVerticalForce(CalcPlayerDirection().y * Speed * 0.3f);
			}
		}

		protected Vector2 CalcPlayerDirection()
		{
			return (m_Player.transform.position + (Vector3)m_HomingOffset - transform.position).normalized;
		}
		#endregion

		#region Idle
		/// <summary>
		/// Deactivates the idle mode.
		/// </summary>
		public override void DeactivateIdleMode ()
		{
			// NONE means no season is required; otherwise the base method runs only while the
			// required season is current.
			if (WaitForSpecialSeason != CDralaviaSeasonManager.Season.NONE && !CDralaviaSeasonManager.Instance.IsCurrentSeason(WaitForSpecialSeason))
			{
				return;
			}

			base.DeactivateIdleMode();

		}
		#endregion

		protected override void ChangeDirection()
		{
			if (m_Homing)
			{
				return;
			}

			ChangeDirection(Type == GhostType.Fly);
		}

		protected override void Attack(Vector2 _target, Vector2 _start)
		{
			base.Attack(_target, _start);

			if (m_Homing)
			{
				CAudioManager.Instance.PlayAndFadeIn("sfx_eny_ghost_00");
			}
		}
	}
}
