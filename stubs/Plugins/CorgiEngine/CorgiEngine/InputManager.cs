// Stands in for the Corgi Engine asset's InputManager, as the studio forked it (InControl actions, dialog and vibration flags).
using UnityEngine;
using MoreMountains.Tools;
using DRALAVIA;

namespace MoreMountains.CorgiEngine
{
	/// <summary>
	/// Reads the player actions each frame and drives the level's player character: pause, walk,
	/// jump, shoot, melee, and the studio's arrow, potion and season buttons. Nothing is read
	/// while there is no player, while paused or while a dialog is open.
	/// </summary>
	public partial class InputManager : PersistentSingleton<InputManager>
	{
		public PlayerActions m_playerActions;
		public bool m_dialogOpen;
		public bool m_witchFigth;
		public bool m_isHubArea;
		public bool m_blockMovementInputs;

		/// <summary>
		/// Pad rumble strength; no pad is attached, so it is only kept.
		/// </summary>
		protected float m_vibration;

		protected override void Awake()
		{
			base.Awake();
			ResetPlayerActions();
		}

		public void ResetPlayerActions()
		{
			m_playerActions = PlayerActions.CreateWithDefaultBindings();
		}

		protected virtual void Update()
		{
			CharacterBehavior player = GameManager.Instance.Player;
			if (player == null || m_playerActions == null)
			{
				return;
			}
			if (m_playerActions.Pause.WasPressed && !m_dialogOpen)
			{
				GameManager.Instance.Pause();
			}
			if (GameManager.Instance.Paused || m_dialogOpen)
			{
				return;
			}
			LevelManager level = Singleton<LevelManager>.Instance;
			if (!level.EnabledInputs)
			{
				return;
			}
			bool canWalk = !m_blockMovementInputs && level.EnabledWalkAttack && level.EnabledWalkHurt;
			player.SetHorizontalMove(canWalk ? m_playerActions.Move.X : 0f);
			player.SetVerticalMove(m_blockMovementInputs ? 0f : m_playerActions.Move.Y);

			if (m_playerActions.Jump.WasPressed)
			{
				player.JumpStart();
			}
			CharacterShoot shoot = player.GetComponent<CharacterShoot>();
			if (shoot != null && m_playerActions.Shoot.WasPressed)
			{
				if (player.GetComponent<CorgiController>().State.IsGrounded)
				{
					shoot.ShootOnce();
				}
				else
				{
					shoot.FlyShootOnce();
				}
			}
			CharacterMelee melee = player.GetComponent<CharacterMelee>();
			if (melee != null && m_playerActions.Melee.WasPressed)
			{
				melee.Melee();
				// a melee attack while holding down in a double jump falls faster (the stomp)
				CDralaviaCorgiController controller = player.GetComponent<CDralaviaCorgiController>();
				if (controller != null)
				{
					controller.SetGravityFallDown();
				}
			}
			CDralaviaCharacterShoot bowShoot = shoot as CDralaviaCharacterShoot;
			CDralaviaBow bow = bowShoot != null ? bowShoot.Weapon : null;
			if (bow != null && m_playerActions.SwitchShot.WasPressed && CDralaviaGUIManager.GetInstance() != null)
			{
				CDralaviaGUIManager.GetInstance().SwitchShot(bow.SwitchArrowType());
			}
			if (m_playerActions.SetPotion.WasPressed && CDralaviaGUIManager.GetInstance() != null)
			{
				CDralaviaGUIManager.GetInstance().SwitchPotion();
			}
			if (m_playerActions.UsePotion.WasPressed && player.Permissions.PotionEnabled)
			{
				UsePotion(player);
			}
			if (m_playerActions.SwitchSeason.WasPressed && CDralaviaSeasonManager.Instance != null)
			{
				CDralaviaSeasonManager.Instance.SwitchSeason();
			}
		}

		/// <summary>
		/// Drinks the potion selected in the HUD and empties its slot.
		/// </summary>
		protected virtual void UsePotion(CharacterBehavior player)
		{
			CDralaviaCharacterPotion potion = player.GetComponentInChildren<CDralaviaCharacterPotion>();
			CDralaviaGUIManager gui = CDralaviaGUIManager.GetInstance();
			if (potion == null || gui == null || gui.PotionUI == null || potion.ActivePotion)
			{
				return;
			}
			EPotionType type = gui.PotionUI.GetCurrentPotion();
			if (type == EPotionType.None)
			{
				return;
			}
			potion.UsePotion(type);
			gui.PotionUI.UsePotion();
		}

		/// <summary>
		/// Stops the player's run, e.g. before a dialog opens.
		/// </summary>
		public void RunStop()
		{
			if (GameManager.Instance.Player != null)
			{
				GameManager.Instance.Player.SetHorizontalMove(0f);
			}
		}

		public void StartVibra(float _strength)
		{
			m_vibration = _strength;
		}

		public void StartVibraTime(float _duration, float _strength)
		{
			StartVibra(_strength);
			CancelInvoke("StopVibra");
			Invoke("StopVibra", _duration);
		}

		public void StopVibra()
		{
			m_vibration = 0f;
		}
	}
}
