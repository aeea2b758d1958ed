/*
 * Defines a melee walking enemy and a faster red variant, both reading damage, health and creature
 * value from balancing keys. The base class always allows spawning, sets attack distance 1.2 and
 * rate 1.0. It ends an attack once its animation has started and then left the named state. The
 * red class sets its speed before the base Init and replaces the A keys with B keys after the base
 * configuration.
 */
using System.Collections.Generic;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;
using INodeData = System.Collections.IEnumerator;


namespace DRALAVIA
{
	public class CDralaviaEnemyVineman : CDralaviaAIAttackWalk
	{

	    public override bool CanSpawn()
	    {
            return true;
	    }

        public override void Init()
	    {
	        // Only a negative speed is replaced by 1.2, so the 1.4 the red variant sets before
	        // calling this is kept.
	        if ( m_initSpeed < 0 ) m_initSpeed = 1.2f;
	        base.Init();
	    }

        protected override void SetConfigData() {

            // animation
            Speed = m_initSpeed * CDralaviaGameDataManager.Instance.DifficultySpeed ();
            AttackDistance = 1.2f;
            AttackRate = 1.0f;

            // damage from the creatures (apply when "touching" the player)
            SetBalancingDataAP ( "APEnemyVinemanAGroup" );

            // the creatures hp
            SetBalancingDataHP ( "HPEnemyVinemanA" );

            // the creatures value for the creature inventar
            SetBalancingDataVC ( "VCEnemyVinemanAGroup" );
        }


        protected override void CheckAttack() {

            if ( Attacking == false ) {
                return;
            }

            if ( AttackAnimationName == null || AttackAnimationName == string.Empty ) {
                AttackEnd ();
            }


            // The attack sound is scheduled once, 0.2 s after the attack state is first seen;
            // until then the check just waits.
            if ( m_AttackingAnimation == false ) {
                if ( _animator.GetCurrentAnimatorStateInfo ( 0 ).IsName ( AttackAnimationName ) ) {
                    // Invoke finds the method by name, so renaming PlaySound breaks this without a
                    // compile error.
                    Invoke ( "PlaySound", 0.2f );
                    m_AttackingAnimation = true;
                }
                else {
                    return;
                }
            }

            // Once started, the attack ends on the first frame the layer 0 state is no longer the
            // attack animation.
            if ( !_animator.GetCurrentAnimatorStateInfo ( 0 ).IsName ( AttackAnimationName ) ) {
                AttackEnd ();
                return;
            }

        }
        void PlaySound()
        {
            CAudioManager.Instance.PlayAndFadeIn( "sfx_eny_vineman_attack_00", PlayType.sfx, 0 );
        }
    }

    public class CDralaviaEnemyVinemanRed : CDralaviaEnemyVineman
    {
        public override void Init()
        {
            m_initSpeed = 1.4f;
            base.Init();
        }

        protected override void SetConfigData() {
            // The base call supplies AttackDistance and AttackRate; the keys set below replace its
            // A balancing values.
            base.SetConfigData();
            // animation
            Speed = m_initSpeed * CDralaviaGameDataManager.Instance.DifficultySpeed();
            // damage from the creatures (apply when "touching" the player)
            SetBalancingDataAP ( "APEnemyVinemanBGroup" );

            // the creatures hp
            SetBalancingDataHP ( "HPEnemyVinemanB" );

            // the creatures value for the creature inventar
            SetBalancingDataVC ( "VCEnemyVinemanBGroup" );
        }
    }
}
