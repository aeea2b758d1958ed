/*
 * A walking, homing enemy that shoots at the player. FireProjectile aims at the player's position
 * plus ProjectileTargetOffset and sets the projectile's damage from balancing data. CheckForHoles
 * raises HoleDetected when no ground is found ahead, and while it is set WalkResume does nothing,
 * so a homing hunter with AvoidFalling waits at an edge instead of walking off.
 */
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;

namespace DRALAVIA
{
    /// <summary>
    /// Components for the deerhunter enemy preset
    /// </summary>
    [System.Serializable]
    public class CDralaviaEnemyDeerHunter : CDralaviaAIAttackWalk
    {
        public Projectile Projectile;
        public Vector2 ProjectileOffset;
        public Vector2 ProjectileTargetOffset;

        /// <summary>
        /// Set in each CheckForHoles call and read by WalkResume.
        /// </summary>
        private bool HoleDetected;
        private bool IdleModeActivated;
        private Vector2 IdleMoveLastPos;
        private float IdleMoveDistance = 1f;

        public CDralaviaEnemyDeerHunter() { }

        public override bool CanHoming() => true;

        protected override void SetConfigData()
        {
            SetBalancingDataAP("APEnemyDeerHunterGroup");
            SetBalancingDataHP("HPEnemyDeerHunter");
            SetBalancingDataVC("VCEnemyDeerHunterGroup");

			// Lets the hunter attack while it is chasing the player.
			AttackInHomingRange = true;
        }

        public void FireProjectile()
		{
			if (Projectile != null)
			{
				Vector3 position = ProjectileOffset;
				// The offset is mirrored when facing right, as in the caterpillar's shot.
				if (GetDirection() == Vector2.right)
					position.x *= -1;

				Projectile projectile = Instantiate(Projectile, transform.position + position, Projectile.transform.rotation);
				// Aims at the player's position shifted by ProjectileTargetOffset, for example
				// toward the chest rather than the feet.
				projectile.Initialize(gameObject, (CDralaviaGameManager.GetInstance().Player.transform.position + (Vector3)ProjectileTargetOffset - (transform.position + position)).normalized, _controller.Speed);

				CAudioManager.Instance.PlayAndFadeIn("sfx_eny_deerHunter_shoot_00", PlayType.PreInGame);

				SimpleProjectile _as = projectile as SimpleProjectile;
				_as.Damage = GetBalancingDataProjectile("APEnemyDeerHunterProjectile");
			}
		}

        public override void OnDieStart()
        {
			base.OnDieStart();
            CAudioManager.Instance.PlayAndFadeIn("sfx_eny_deerHunter_die_00", PlayType.PreInGame);
        }

        public override void ChangeDirectionManual(bool _force)
        {
            ChangeDirection(_force);

            // Turning around while chasing restarts a paused walk, unless a hole is still
            // detected.
            if (Homing && m_walkPaused)
                WalkResume();
        }

		protected override void CheckForHoles()
		{
			HoleDetected = false;
			// The probe starts in front of the collider edge in the walking direction and below
			// the centre by half the y scale plus the vertical offset.
			Vector2 down = new Vector2(transform.position.x + _direction.x * (HoleDetectionOffset.x + Mathf.Abs(GetComponent<BoxCollider2D>().bounds.size.x) / 2f),
										transform.position.y + HoleDetectionOffset.y - transform.localScale.y / 2f);
			LayerMask mask = 1108609280;
			RaycastHit2D hit = MMDebug.RayCast(down, Vector2.down, HoleDetectionRaycastLength, mask, Color.yellow, false);
			// No ground under the probe means a hole.
			if (!hit)
			{
				HoleDetected = true;

				// A patrolling hunter turns back; a homing one stops when AvoidFalling is set and
				// otherwise walks on.
				if (!m_Homing)
					ChangeDirection();
				else if (AvoidFalling)
					WalkPause();
			}
		}

		protected override void WalkResume()
		{
			// Stays paused until a later CheckForHoles finds ground and clears the flag.
			if (HoleDetected)
				return;

			base.WalkResume();

            // Resuming also ends idle mode.
            if (IdleMode)
                IdleMode = false;
        }
    }
}
