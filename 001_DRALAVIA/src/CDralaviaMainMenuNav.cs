/*
 * Drives the title screen's two button lists, a main list and a bonus (extras) list, reusing the
 * base class cursor index for whichever list m_isSubMenu selects. NavMenu moves the highlight by
 * toggling each button's "Select" child and hands Confirm to ButtonPress. ButtonPress reloads the
 * active scene toward a named world map point, opens the settings logic, or swaps to the bonus
 * list. While settings are open, navigation is off and Update polls m_settings until it closes,
 * then restores the main list. ShowMainMenu and ShowBonusMenu reset both cursor indices so the
 * highlight matches the list being shown.
 */
using DRALAVIA;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Text = UnityEngine.UI.Text;

public class CDralaviaMainMenuNav : CDralaviaMenuNav
{
    /// <summary>
    /// ShowMainMenu indexes buttons 1 and 2 directly, so this list needs at least three buttons,
    /// each with a "Select" child.
    /// </summary>
    public GroupObject m_menuMain;
    public GroupObject m_menuBonus;

    /// <summary>
    /// These fonts are applied to the text of the bonus button named "btn_Wedding", depending on
    /// whether CheckWedding found an unlocked save.
    /// </summary>
    [Space(10f)]
    public Font m_availableFont;
    public Font m_notAvailableFont;

    /// <summary>
    /// This object is handed to the settings menu through its params when the settings button is
    /// confirmed.
    /// </summary>
    [Space(10f)]
    public GameObject m_hideObject;

    protected bool m_showControls = false;

    /// <summary>
    /// Non-null only while a settings menu opened from here is live; Update clears it once the menu
    /// reports inactive, so the return to the main list happens once.
    /// </summary>
    private CDralaviaSettingsMenu m_settings = null;

    /// <summary>
    /// Chooses which list m_buttonIndxCur indexes into; only ShowBonusMenu sets or clears it.
    /// </summary>
    private bool m_isSubMenu = false;

    /// <summary>
    /// Set by CheckWedding; nothing in this class sets it back to false.
    /// </summary>
    private bool m_isWeddingActive = false;

    protected override void Start()
    {
        base.Start();

        if (CDralaviaGUIManager.GetInstance())
        {
            CDralaviaGUIManager.GetInstance().DisableButton(true);
        }
        else
        {
            CDralaviaGUIManager.GetInstance().ShowBtnAbort(false);
        }
    }

    /// <summary>
    /// Replaces the base Update: while navigation is off and a settings menu was opened, it polls
    /// that menu each frame. On close it re-enables navigation and shows the main list with the
    /// settings button highlighted.
    /// </summary>
    protected override void Update()
    {
        if (m_canNav)
        {
            NavMenu();
        }
        else if (m_settings != null && !m_settings.IsActive())
        {
            // Settings menu closed
            m_canNav = true;
            ShowMainMenu(true, true);

            m_settings = null;
        }
    }

    /// <summary>
    /// Uses the same wrapping cursor as the base class, but bounded by the active list's length.
    /// Abort acts only inside the bonus list, where it returns to the main list.
    /// </summary>
    protected override void NavMenu()
    {
        if (InputManager.Instance.m_playerActions == null)
        {
            InputManager.Instance.ResetPlayerActions();
        }

        if (InputManager.Instance.m_playerActions.Up.WasPressed)
        {
            // Wraps around the active list: on a three-button main list, Up from 0 gives -1 and
            // lands on 2.
            m_buttonIndxCur--;
            if (m_buttonIndxCur < 0)
            {
                if (m_isSubMenu)
                {
                    m_buttonIndxCur = m_menuBonus.m_buttons.Length - 1;
                }
                else
                {
                    m_buttonIndxCur = m_menuMain.m_buttons.Length - 1;
                }
            }
        }
        else if (InputManager.Instance.m_playerActions.Down.WasPressed)
        {
            m_buttonIndxCur++;
            if (m_isSubMenu && m_buttonIndxCur >= m_menuBonus.m_buttons.Length)
            {
                m_buttonIndxCur = 0;
            }
            else if (!m_isSubMenu && m_buttonIndxCur >= m_menuMain.m_buttons.Length)
            {
                m_buttonIndxCur = 0;
            }
        }

        // Show hide indicator
        if (m_buttonIndxCur != m_buttonIndxOld)
        {
            // The old index is range-checked because it may be -1 after ShowBonusMenu, or may have
            // been set while the other list was active.
            if (m_isSubMenu)
            {
                if (m_buttonIndxOld >= 0 && m_buttonIndxOld < m_menuBonus.m_buttons.Length)
                {
                    m_menuBonus.m_buttons[m_buttonIndxOld].transform.Find("Select").gameObject.SetActive(false);
                }
            }
            else
            {
                if (m_buttonIndxOld >= 0 && m_buttonIndxOld < m_menuMain.m_buttons.Length)
                {
                    m_menuMain.m_buttons[m_buttonIndxOld].transform.Find("Select").gameObject.SetActive(false);
                }
            }
            
            m_buttonIndxOld = m_buttonIndxCur;

            if (m_isSubMenu)
            {
                m_menuBonus.m_buttons[m_buttonIndxCur].transform.Find("Select").gameObject.SetActive(true);
            }
            else
            {
                m_menuMain.m_buttons[m_buttonIndxCur].transform.Find("Select").gameObject.SetActive(true);
            }

            // The cursor sound plays only when the index changed, which includes the first frame
            // after ShowBonusMenu sets the old index to -1.
            CAudioManager.Instance.PlayAndFadeIn("sfx_ui_shop_cursor_00");
        }

        if (InputManager.Instance.m_playerActions.Confirm.WasPressed)
        {
            // ButtonPress runs before the sound because it chooses m_confirmBtnSound, for example
            // switching to the no-cash sound for a locked bonus entry.
            ButtonPress();
            CAudioManager.Instance.PlayAndFadeIn(m_confirmBtnSound);
        }
        else if (InputManager.Instance.m_playerActions.Abort.WasPressed)
        {
            if (m_isSubMenu)
            {
                // Returns with the extras button (index 2) highlighted; ShowBonusMenu(false) then
                // hides the bonus buttons and clears m_isSubMenu.
                ShowMainMenu(true);
                ShowBonusMenu(false);
                CAudioManager.Instance.PlayAndFadeIn("sfx_ui_shop_back_00");
            }
        }
    }

    protected override void ButtonPress(bool _isSubMenu = false)
    {
        // Reset on every press so a no-cash sound chosen by an earlier press does not carry over.
        m_confirmBtnSound = "sfx_ui_shop_buy_00";

        // The same index means different buttons per list. In the main list, 0 heads to
        // "PlayMenu", 1 opens settings and 2 opens extras. In the extras list, 0 starts the
        // wedding, 1 the credits outro, and 2 only picks a sound.
        switch (m_buttonIndxCur)
        {
            case 0:
                if (m_isSubMenu) // Extras
                {
                    // With the wedding still locked, nothing happens beyond the default confirm
                    // sound.
                    if (m_isWeddingActive)
                    {
                        // A scene change sets the game manager's target point and map flag, then
                        // calls StartNextScene, which removes the active scene's logic and adds
                        // the loading scene after a short delay.
                        CDralaviaGameManager.GetInstance().m_goToMap = false;
                        CDralaviaGameManager.GetInstance().m_currentWorldMapPoint = "Wedding";

                        CDralaviaAudioMixer.Instance.StopLvlSound("Title");
                        StartNextScene(SceneManager.GetActiveScene().name);
                    }
                }
                else // Main Menu
                {
                    CDralaviaGameManager.GetInstance().m_goToMap = false;
                    CDralaviaGameManager.GetInstance().m_currentWorldMapPoint = "PlayMenu";

                    StartNextScene(SceneManager.GetActiveScene().name);
                    m_canNav = false;
                }
                break;
            case 1:
                if (m_isSubMenu) // Extras
                {
                    CDralaviaGameManager.GetInstance().m_goToTitle = false;
                    CDralaviaGameManager.GetInstance().m_goToMap = false;
                    CDralaviaGameManager.GetInstance().m_isMenu = true;
                    CDralaviaGameManager.GetInstance().m_currentWorldMapPoint = "CreditsOutro";

                    StartNextScene(SceneManager.GetActiveScene().name);
                    CDralaviaAudioMixer.Instance.StopLvlSound("Title");
                }
                else // Main Menu
                {
                    // Go to settings menu
                    ShowMainMenu(false, true);
                    // Turning navigation off hands control to Update, which watches m_settings
                    // until the menu closes.
                    CDralaviaSettingsUIParams _settingsParams = new CDralaviaSettingsUIParams();
                    _settingsParams.m_hideObject = m_hideObject;
                    m_settings = CLogicManager.Instance.AddLogic<CDralaviaSettingsMenu>(_settingsParams);
                    m_canNav = false;
                }
                break;
            case 2:
                if (m_isSubMenu) // Extras
                {
                    // Only the confirm sound changes here; no scene or menu is started.
                    if (!m_isWeddingActive)
                    {
                        m_confirmBtnSound = "sfx_ui_shop_noCash";
                    }
                }
                else // Main Menu
                {
                    // Set Menu
                    ShowMainMenu(false);
                    // CheckWedding must run before ShowBonusMenu so the wedding button's font
                    // reflects the save data.
                    CheckWedding();
                    ShowBonusMenu(true);
                    m_menuBonus.m_rootObject.SetActive(true);
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Unlocks the wedding entry if any save slot has a StoryProgress of exactly 20. Null slots, a
    /// missing manager and a missing save array are skipped.
    /// </summary>
    private void CheckWedding()
    {
        if (CDralaviaGameManager.GetInstance() != null && CDralaviaGameManager.GetInstance().SaveGames != null)
        {
            for (int i = 0; i < CDralaviaGameManager.GetInstance().SaveGames.Length; i++)
            {
                if (CDralaviaGameManager.GetInstance().SaveGames[i] != null && CDralaviaGameManager.GetInstance().SaveGames[i].StoryProgress == 20)
                {
                    m_isWeddingActive = true;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Hiding only toggles the root; _isSettings is ignored then. Showing also clears every
    /// indicator and puts the cursor on the settings button (1) after settings, or on the extras
    /// button (2) otherwise.
    /// </summary>
    private void ShowMainMenu(bool _show, bool _isSettings = false)
    {
        m_menuMain.m_rootObject.SetActive(_show);

        if (_show)
        {
            foreach (GameObject m_menuBtn in m_menuMain.m_buttons)
            {
                m_menuBtn.transform.Find("Select").gameObject.SetActive(false);
            }
            if (_isSettings)
            {
                m_buttonIndxCur = 1;
                // Setting old equal to current stops NavMenu from replaying the cursor sound for
                // this placement.
                m_buttonIndxOld = 1;
            }
            else
            {
                m_buttonIndxCur = 2;
                m_buttonIndxOld = 2;
            }
            m_menuMain.m_buttons[m_buttonIndxCur].transform.Find("Select").gameObject.SetActive(true);

            // The abort prompt is hidden because Abort does nothing in the main list.
            CDralaviaGUIManager.GetInstance().ShowBtnAbort(false, m_btnTextIdAbort);
            CDralaviaGUIManager.GetInstance().ShowBtnConfirm(true, m_btnTextIdConfirm);
        }
    }

    private void ShowBonusMenu(bool _show)
    {
        // Toggles each bonus button itself, not only the root, and refreshes the wedding label's
        // font on every call.
        for (int i = 0; i < m_menuBonus.m_buttons.Length; i++)
        {
            m_menuBonus.m_buttons[i].SetActive(_show);

            if (m_menuBonus.m_buttons[i].transform.name == "btn_Wedding")
            {
                Transform _btnText = m_menuBonus.m_buttons[i].transform.Find("txt_Name");
                if (_btnText)
                {
                    _btnText.GetComponent<Text>().font = m_isWeddingActive ? m_availableFont : m_notAvailableFont;
                }
            }
        }

        if (_show)
        {
            m_isSubMenu = true;

            // Set button indx
            for (int i = 0; i < m_menuBonus.m_buttons.Length; i++)
            {
                m_menuBonus.m_buttons[i].transform.Find("Select").gameObject.SetActive(false);
            }
            m_buttonIndxCur = 0;
            // With old at -1, the next NavMenu frame sees a change, re-selects index 0 and plays
            // the cursor sound once; the list needs at least one button.
            m_buttonIndxOld = -1;

            m_menuBonus.m_buttons[m_buttonIndxCur].transform.Find("Select").gameObject.SetActive(true);

            // The abort prompt is shown here because Abort leads back to the main list.
            CDralaviaGUIManager.GetInstance().ShowBtnAbort(true, m_btnTextIdAbort);
            CDralaviaGUIManager.GetInstance().ShowBtnConfirm(true, m_btnTextIdConfirm);
        }
        else
        {
            m_isSubMenu = false;
        }

        m_menuBonus.m_rootObject.SetActive(_show);
    }
}
