/*
 * A stationary walker-derived enemy that shoots at the player. Awake switches off active updates,
 * idle mode and path mode, so it stays in place, and FireProjectile launches a projectile aimed at
 * the player's current position. The attack range is a plain distance check in two dimensions.
 */
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;

namespace DRALAVIA
{
    /// <summary>
    /// Components for the caterpillar
    /// </summary>
    [System.Serializable]
    public class CDralaviaEnemyCaterpillar : CDralaviaAIAttackWalk
    {
        public Projectile Projectile;
        public Vector2 ProjectileOffset;

        public CDralaviaEnemyCaterpillar() { }

        protected override void SetConfigData()
        {
            SetBalancingDataAP("APEnemyCaterpillarGroup");
            SetBalancingDataHP("HPEnemyCaterpillar");
            SetBalancingDataVC("VCEnemyCaterpillarGroup");
        }

        protected override void Awake()
		{
			base.Awake();
            // Starts with active updates off and with no idle or path movement.
            ChangeActiveUpdate(false);
            IdleMode = false;
            PathModeActivated = false;
		}

		protected override bool CheckPlayerInAttackRange()
		{
            // Straight-line distance, so a player high above or below counts the same as one at
            // the same height.
            float distance = Vector2.Distance(CDralaviaGameManager.GetInstance().Player.transform.position, transform.position);
            if (Mathf.Abs(distance) > AttackDistance)
				return false;

			return true;
		}

		public void FireProjectile()
		{
			if (Projectile != null)
			{
				Vector3 position = ProjectileOffset;
				// The offset is authored for a left-facing caterpillar and mirrored when it faces
				// right; for example, (0.5, 0.2) becomes (-0.5, 0.2).
				if (GetDirection() == Vector2.right)
					position.x *= -1;

				Projectile projectile = Instantiate(Projectile, transform.position + position, Projectile.transform.rotation);
				// The direction runs from the muzzle point to the player and is normalized, so
				// only the controller speed decides how fast the shot leaves.
				projectile.Initialize(gameObject, (CDralaviaGameManager.GetInstance().Player.transform.position - (transform.position + position)).normalized, _controller.Speed);

                CAudioManager.Instance.PlayAndFadeIn("sfx_eny_worm_fire_00", PlayType.PreInGame);
            }
		}

		protected override void Update()
		{
			base.Update();

            if (m_Attacking)
                CheckPlayerInAttackRange();
        }

        public override void OnDieStart() =>
            CAudioManager.Instance.PlayAndFadeIn("sfx_eny_worm_die_00", PlayType.PreInGame);
    }
}
