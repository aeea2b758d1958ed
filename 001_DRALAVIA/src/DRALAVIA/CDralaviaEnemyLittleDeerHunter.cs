/*
 * Walking enemy that, in caller mode, blows a horn instead of walking off when woken. The horn
 * activates a list of called enemies, takes them out of idle and sends them homing on the player.
 * The called enemies are kept inactive from Start and after every Reinit. Idle deactivation, walk
 * activation and walk resume are all held back while a spawn is still unfinished.
 */
using UnityEngine;

namespace DRALAVIA
{
    [System.Serializable]
    public class CDralaviaEnemyLittleDeerHunter : CDralaviaAIWalk
    {
		public bool CallerMode;
		public CDralaviaAIWalk[] CalledEnemies;
		private bool m_startedHorn;

		#region BaseFunctions
		public override bool CanSpawn()
		{
			return true;
		}

		public override bool CanHoming()
		{
			return true;
		}

		public override bool CanEndIdle()
		{
			return true;
		}

		protected override void SetConfigData ()
		{
			Speed = m_initSpeed * CDralaviaGameDataManager.Instance.DifficultySpeed();
			SightPlayerCheck = true;
			SetBalancingDataAP("APEnemyLittleDeerHunterGroup");
			SetBalancingDataHP("HPEnemyLittleDeerHunter");
			SetBalancingDataVC("VCEnemyLittleDeerHunterGroup");
		}

		public override void Init()
		{
			if(m_initSpeed < 0)
			{
				m_initSpeed = Speed;
			}
			base.Init();
			m_startedHorn = false;
		}

		protected override void  Start()
		{
			base.Start();
			SetActiveScoutEnemies(false);
		}

		public override void Reinit(bool _reset)
		{
			base.Reinit (_reset);
			SetActiveScoutEnemies(false);
			// Clearing the spawn-finished flag makes the walk gates below block again until
			// spawning completes.
			m_SpawningFinished = false;
		}

		protected override void ActivateScripts(bool _reset)
		{
			if(!_controller)
			{
				_controller = GetComponent<CDralaviaCorgiController>();
			}
			enabled = true;
			_controller.enabled = true;
			_controller.SetSpeed(Vector2.zero);
			_controller.SetForce(Vector2.zero);
			if(ItemSpriteCollider)
			{
				ItemSpriteCollider.enabled = true;
			}
			ChangeActiveUpdate(true);
			_controller.ChangeActiveUpdate(true);
		}

		private void StartHorn()
		{
			// m_startedHorn limits the horn to once per Init, so repeated wake calls don't
			// retrigger the animation, sound or summons.
			if(m_startedHorn == false)
			{
				_animator.SetTrigger(CDralaviaAnimationStrings.HornHash);
				m_startedHorn = true;
				CAudioManager.Instance.PlayAndFadeIn("sfx_eny_horn_play_00");
				SetActiveScoutEnemies(true);
			}
		}

		private void SetActiveScoutEnemies(bool _active)
		{
			if(CalledEnemies != null && CalledEnemies.Length > 0)
			{
				for(int i=0; i < CalledEnemies.Length; i++)
				{
					CalledEnemies[i].gameObject.SetActive(_active);
					CDralaviaAnimationStart temp = CalledEnemies[i].GetComponentInChildren<CDralaviaAnimationStart>();
					// The called enemy's start-animation child is switched off whenever it is
					// found active, on both activation and deactivation.
					if(temp && temp.gameObject.activeSelf)
					{
						temp.gameObject.SetActive(false);
					}
					if(_active)
					{
						CalledEnemies[i].DeactivateIdleMode();
						CalledEnemies[i].ActivateHoming(CDralaviaGameManager.GetInstance().Player.gameObject);
					}
				}
			}
		}
		#endregion
		#region AIWalkBaseFunctions

		public override void DeactivateIdleMode()
		{
			if(DoSpawn && !m_SpawningFinished)
			{
				// While spawning is unfinished, the request is deferred rather than dropped.
				RequestDeactivateIdleMode();
				return;
			}
			if(CallerMode)
			{
				StartHorn();
			}
			else
			{
				base.DeactivateIdleMode();
				WalkResume();
			}
		}

		protected override void ActivateWalk()
		{
			if(DoSpawn && !m_SpawningFinished)
			{
				return;
			}
			if(CallerMode)
			{
				// In caller mode a walk request goes into the horn path instead of the base walk.
				DeactivateIdleMode();
			}
			else
			{
				base.ActivateWalk();
			}
		}

		protected override void WalkResume()
		{
			if(DoSpawn && !m_SpawningFinished)
			{
				return;
			}
			base.WalkResume();
		}

		#endregion
    }
}
