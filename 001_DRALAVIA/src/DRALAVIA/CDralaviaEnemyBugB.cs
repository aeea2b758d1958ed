/*
 * A walking attacker that jumps and briefly speeds up each time it attacks. Init records the
 * authored Speed once, and SetConfigData always rescales from that stored value. Attack starts the
 * jump and the SpeedUp coroutine, which restores the scaled speed 0.6 seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;

namespace DRALAVIA
{
    /// <summary>
    /// Components for the simple enemy jump bug B
    /// </summary>
    public class CDralaviaEnemyBugB : CDralaviaAIAttackWalk
    {
        /// <summary>
        /// Negative means the authored Speed has not been captured yet; it is set only once, so
        /// later Init calls do not multiply an already scaled speed.
        /// </summary>
        private float m_originalSpeed = -1f;

        public CDralaviaEnemyBugB() { }

        public override void Init()
        {
            if (m_originalSpeed < 0f)
                m_originalSpeed = Speed;

            base.Init();
        }

        protected override void SetConfigData()
        {
            Speed = m_originalSpeed * CDralaviaGameDataManager.Instance.DifficultySpeed();
            SetBalancingDataAP("APEnemyBugBGroup");
            SetBalancingDataHP("HPEnemyBugB");
            SetBalancingDataVC("VCEnemyBugBGroup");
        }

        protected override void Attack()
        {
            base.Attack();
            // Uses v = sqrt(2·|g|·h) with h = 1, so the jump rises about one unit; with gravity
            // -30 the force is sqrt(60) ≈ 7.75.
            _controller.SetVerticalForce(Mathf.Sqrt(2f * Mathf.Abs(_controller.Parameters.Gravity)));
            StartCoroutine(SpeedUp());
        }

        /// <summary>
        /// Gives a short burst to speed 3 for 0.6 seconds, then restores the difficulty-scaled speed.
        /// </summary>
        protected virtual IEnumerator SpeedUp()
        {
            Speed = 3f;
            yield return new WaitForSeconds(0.6f);
            Speed = m_originalSpeed * CDralaviaGameDataManager.Instance.DifficultySpeed();
        }
        protected override void AttackSound() =>
            CAudioManager.Instance.PlayAndFadeIn("sfx_eny_spider_jump_00", PlayType.PreInGame);
    }
}
