/*
 * Drives keyboard and gamepad navigation of the pause menu and lowers the music while it is open.
 * OnEnable resets the cursor, puts one of the two switch buttons into slot 2 of m_buttonsPauseMenu
 * depending on whether the current logic is the world map, and lowers the music volume.
 * ClosePauseMenu restores that volume. Update polls InputManager every frame while the game is
 * paused and no dialog is open. It moves a highlight by toggling each button's "Selection" child
 * and invokes onClick on Confirm.
 */
using DRALAVIA;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CDralaviaUIPauseNav : MonoBehaviour
{
	public Button[] m_buttonsPauseMenu;
	public Button[] m_switchButtons;
	public Text m_txtBackToWorldMap;
	public Font m_fontNormal;
	public Font m_fontDisable;
	public float m_originalMusicVolume;
	private int m_buttonIndxCur;
	/// <summary>
	/// -1 means nothing is highlighted yet, which forces the next Update to draw the highlight on
	/// button 0.
	/// </summary>
	private int m_buttonIndxOld = -1;
	/// <summary>
	/// Keeps OnEnable from saving an already lowered volume as the original when it runs again
	/// before ClosePauseMenu.
	/// </summary>
	private bool m_isOpen = false;

	// Use this for initialization
	void OnEnable()
	{
		m_buttonIndxCur = 0;
		m_buttonIndxOld = -1;

		for (int i = 0; i < m_buttonsPauseMenu.Length; ++i)
		{
			m_buttonsPauseMenu[i].transform.Find("Selection").gameObject.SetActive(false);
		}

		m_switchButtons[0].gameObject.SetActive(false);
		m_switchButtons[1].gameObject.SetActive(false);

		// switch back to map if in a level / crush command if in bolus
		if (CDralaviaGameManager.GetInstance().m_CurrentLogic is CDralaviaWorldMap)
		{
			// switch "switch to hub <-> back to map" button to back to map
			m_buttonsPauseMenu[2] = m_switchButtons[0];
			m_switchButtons[0].gameObject.SetActive(true);
		}
		else
		{
			InputManager.Instance.StopVibra();

			// switch "switch to hub <-> back to map" button to back to map
			m_buttonsPauseMenu[2] = m_switchButtons[1];
			m_switchButtons[1].gameObject.SetActive(true);

			// In hub areas and bolus levels the back-to-map text uses m_fontDisable. In those same
			// cases Confirm leaves the menu active.
			m_txtBackToWorldMap.font = (InputManager.Instance.m_isHubArea || CDralaviaGameManager.GetInstance().m_isBolusLvl) ? m_fontDisable : m_fontNormal;
		}

		if (CAudioManager.Instance != null && m_isOpen == false)
		{
			// Music drops to 0.2, or to a quarter of its level if it is already at or below 0.2.
			// For example, 0.8 becomes 0.2 and 0.12 becomes 0.03.
			m_originalMusicVolume = CAudioManager.Instance.GetCategoryVolume(AudioCategory.Music);
			CAudioManager.Instance.SetCategoryVolume(
				AudioCategory.Music,
				m_originalMusicVolume > 0.2f ?
				0.2f :
				(m_originalMusicVolume / 4)
			);
		}

		if (!m_isOpen)
		{
			m_isOpen = true;
		}
	}

	public void ClosePauseMenu()
	{
		m_buttonIndxCur = 0;
		m_buttonIndxOld = -1;

		m_isOpen = false;

		if (CAudioManager.Instance != null)
		{
			CAudioManager.Instance.SetCategoryVolume(AudioCategory.Music, m_originalMusicVolume);
		}

		CDralaviaControlsButton ctrlButton = gameObject.GetComponentInChildren<CDralaviaControlsButton>();
		for (int i = 0; i < m_buttonsPauseMenu.Length; ++i)
		{
			m_buttonsPauseMenu[i].transform.Find("Selection").gameObject.SetActive(false);
		}
	}

	// Update is called once per frame
	void Update()
	{
		NavPauseMenu();
	}

	// navigation with keyboard or gamepad through pause menu
	private void NavPauseMenu()
	{
		if (InputManager.Instance.m_dialogOpen) return;

		// nav pause menu
		if (PersistentSingleton<GameManager>.Instance.Paused)
		{
			if (InputManager.Instance.m_playerActions == null)
			{
				InputManager.Instance.ResetPlayerActions();
			}

			if (InputManager.Instance.m_playerActions.Up.WasPressed)
			{
				--m_buttonIndxCur;
				if (m_buttonIndxCur < 0)
				{
					// Up from the first button wraps to the last, and Down from the last wraps to
					// the first.
					m_buttonIndxCur = m_buttonsPauseMenu.Length - 1;
				}
			}
			else if (InputManager.Instance.m_playerActions.Down.WasPressed)
			{
				++m_buttonIndxCur;
				if (m_buttonIndxCur >= m_buttonsPauseMenu.Length)
				{
					m_buttonIndxCur = 0;
				}
			}

			if (m_buttonIndxCur != m_buttonIndxOld)
			{
				if (m_buttonIndxOld >= 0 && m_buttonIndxOld < m_buttonsPauseMenu.Length)
				{
					m_buttonsPauseMenu[m_buttonIndxOld].transform.Find("Selection").gameObject.SetActive(false);
				}

				// The EventSystem selection is cleared so that only the custom Selection child
				// marks the current button.
				EventSystem.current.SetSelectedGameObject(null);

				m_buttonIndxOld = m_buttonIndxCur;

				m_buttonsPauseMenu[m_buttonIndxCur].transform.Find("Selection").gameObject.SetActive(true);
				CAudioManager.Instance.PlayAndFadeIn("sfx_ui_shop_cursor_00", PlayType.SFX);
			}

			if (InputManager.Instance.m_playerActions.Confirm.WasPressed)
			{
				m_buttonsPauseMenu[m_buttonIndxCur].onClick.Invoke();

				// Slot 2 holds the swapped map/hub button. When it is confirmed, the HUD's
				// LevelSelector receives the volume saved before lowering.
				if (m_buttonIndxCur == 2 && CAudioManager.Instance != null)
				{
					CDralaviaGUIManager.GetInstance().m_HUD_UI.GetComponent<LevelSelector>().m_originalMusicVolume = m_originalMusicVolume;
				}

				// Confirming the controls button returns early, so the pause menu stays active.
				if (m_buttonsPauseMenu[m_buttonIndxCur].name == "btn_Controls") return;

				if (!InputManager.Instance.m_isHubArea && !CDralaviaGameManager.GetInstance().m_isBolusLvl)
				{
					gameObject.SetActive(false);
				}
			}
			else if (InputManager.Instance.m_playerActions.Abort.WasPressed)
			{
				// quit pause menu
				PersistentSingleton<GameManager>.Instance.Pause();
			}
		}
	}
}
