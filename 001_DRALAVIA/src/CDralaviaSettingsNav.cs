/*
 * Runs a settings screen with a top-level list, a controls submenu that opens controller or
 * keyboard config panels, and a sound submenu with two ten-step volume sliders. Update first
 * checks that the settings menu singleton is still active and otherwise unloads the "SettingsMenu"
 * scene. NavMenu, the base navigation override, reads up, down, confirm and abort each frame.
 * Confirm goes to ButtonPress, which opens the submenus and panels, and abort goes to MenuBack,
 * which steps back one level. m_buttonIndxCur and m_buttonIndxOld index the highlighted button in
 * whichever list is showing, and the flags record which panel is open. Volumes are kept as integer
 * levels 0–10 and turned into 0..1 when they are applied and saved.
 */
using UnityEngine;
using UnityEngine.UI;
using MoreMountains.Tools;
using MoreMountains.CorgiEngine;
using UnityEngine.SceneManagement;
using DRALAVIA;

public class CDralaviaSettingsNav : CDralaviaMenuNav
{
    // Value Tags
    public GroupObject m_menuSettings;
    /// <summary>
    /// Its button count also bounds index wrapping in NavMenu and the old-index check in Select
    /// whenever any submenu is open, including the sound submenu.
    /// </summary>
    public GroupObject m_menuControls;
    public GroupObject m_menuSound;
    //
    public GameObject m_controller;
    /// <summary>
    /// Keyboard layout panel that KeyboardConfig toggles.
    /// </summary>
    public GameObject m_keyboard;
    public Image m_imgInGameBG;
    /// <summary>
    /// True while the controller panel is shown; it blocks vertical navigation and confirm.
    /// </summary>
    private bool m_isControls = false;
    /// <summary>
    /// True while the keyboard panel is shown; it blocks vertical navigation and confirm.
    /// </summary>
    private bool m_isKeyboard = false;
    /// <summary>
    /// True while the sound submenu is open, so NavMenu routes left and right to SetSounds.
    /// </summary>
    private bool m_isSound = false;
    /// <summary>
    /// Horizontal distance per volume level: x = 1.11 + 0.49 * level - 3.55, so level 0 gives -2.44
    /// and level 10 gives 2.46.
    /// </summary>
    private float m_sliderStep = 0.49f;
    private float m_xOffset = 3.55f;
    //
    private Transform[] m_controls;
    /// <summary>
    /// Handle of the sound row that is currently highlighted; Select and ButtonPress point it at a
    /// row, and SetSounds moves it.
    /// </summary>
    private CDralaviaSliderIndicator m_sliderIndicator;
    private int m_currentControl = 0;
    /// <summary>
    /// Effects level, 0–10.
    /// </summary>
    private int m_currentSfx = 0;
    /// <summary>
    /// Music level, 0–10.
    /// </summary>
    private int m_currentMsc = 0;
    private int m_oldControl = 0;
    //---

    #region Unity-Callbacks

    /// <summary>
    /// This function is called when the object becomes enabled and active.
    /// </summary>
    private void OnEnable()
    {
        // Outside the main menu scene (no logic registered for "MainMenu"), the pause screen is
        // hidden while settings is open; OnDisable shows it again.
        if (DRALAVIA.CDralaviaGUIManager.GetInstance() && CLogicManager.Instance.GetLogicBySceneName("MainMenu") == null)
        {
            DRALAVIA.CDralaviaGUIManager.GetInstance().PauseScreen.SetActive(false);
        }
    }

    /// <summary>
    /// This function is called when the behaviour becomes disabled or inactive.
    /// </summary>
    private void OnDisable()
    {
        if (DRALAVIA.CDralaviaGUIManager.GetInstance() && CLogicManager.Instance.GetLogicBySceneName("MainMenu") == null)
        {
            DRALAVIA.CDralaviaGUIManager.GetInstance().PauseScreen.SetActive(true);
        }
    }
    #endregion

    #region Ingame_Callback

    /// <summary>
    /// Update is called every frame, if the MonoBehaviour is enabled.
    /// </summary>
    protected override void Update()
    {
        // If the settings menu is gone or inactive, the scene is unloaded and navigation is
        // skipped for this frame.
        if(CDralaviaSettingsMenu.Instance == null || !CDralaviaSettingsMenu.Instance.IsActive())
        {
            SceneManager.UnloadSceneAsync(SceneManager.GetSceneByName("SettingsMenu"));
            return;
        }

        base.Update();
    }
    #endregion

    #region Nav-Sys-Func

    /// <summary>
    /// Controller for Navigation in Settings Menu
    /// </summary>
    protected override void NavMenu()
    {
        if (InputManager.Instance.m_playerActions == null)
        {
            // Rebuilds the player actions when they are null, because every input read below goes
            // through them.
            InputManager.Instance.ResetPlayerActions();
        }
        // Either submenu root being active counts as a submenu.
        bool isSubMenu = m_menuControls.m_rootObject.activeSelf || m_menuSound.m_rootObject.activeSelf ? true : false;

        // Slider changes run before vertical navigation, so on a frame with Up or Down, SetSounds
        // still applies the mute and music volume for the row that was highlighted before the
        // move.
        if (isSubMenu && m_isSound)
        {
            SetSounds();
        }

        // Inside a controller or keyboard panel the highlight stays frozen, which MenuBack relies
        // on to know which panel to close.
        if (!m_isKeyboard && !m_isControls)
        {
            if (InputManager.Instance.m_playerActions.Up.WasPressed)
            {
                m_buttonIndxCur--;
                if (m_buttonIndxCur < 0)
                {
                    // Wraps to the last button: with three buttons, Up at index 0 gives index 2.
                    m_buttonIndxCur = (isSubMenu ? m_menuControls.m_buttons.Length : m_menuSettings.m_buttons.Length) - 1;
                }
            }
            else if (InputManager.Instance.m_playerActions.Down.WasPressed)
            {
                m_buttonIndxCur++;
                if (m_buttonIndxCur >= (isSubMenu ? m_menuControls.m_buttons.Length : m_menuSettings.m_buttons.Length))
                {
                    m_buttonIndxCur = 0;
                }
            }
            // Runs every frame; Select only acts when the index changed.
            Select(isSubMenu);
        }


        if (InputManager.Instance.m_playerActions.Confirm.WasPressed && !m_isKeyboard && !m_isControls)
        {
            // Confirm is ignored while a config panel is open, but abort is not, so abort is the
            // only way out of a panel.
            ButtonPress(isSubMenu);
        }
        else if (InputManager.Instance.m_playerActions.Abort.WasPressed)
        {
            MenuBack();
        }
    }

    /// <summary>
    /// Define menu back for navigation
    /// </summary>
    private void MenuBack()
    {
        // At the top level with no panel or submenu open, abort closes the whole settings menu.
        if (!m_isKeyboard && !m_isControls && !m_menuControls.m_rootObject.activeSelf && !m_menuSound.m_rootObject.activeSelf)
        {
            CAudioManager.Instance.PlayAndFadeIn("sfx_ui_shop_back_00");
            CDralaviaSettingsMenu.Instance.CloseSettings();
        }
        else
        {
            if (m_menuSound.m_rootObject.activeSelf)
            {
                m_menuSettings.m_rootObject.SetActive(true);
                m_menuSound.m_rootObject.SetActive(false);

                // set paused music volume with slider
                if (CDralaviaGameManager.GetInstance().Paused)
                {
                    // While paused, the chosen level is stored as 0..1 on the pause screen, and
                    // the live music gets a reduced value: level 2 stores 0.2 and plays 0.05,
                    // while level 3 or higher plays 0.2.
                    float volume = m_currentMsc / 10f;
                    DRALAVIA.CDralaviaGUIManager.GetInstance().PauseScreen.GetComponent<CDralaviaUIPauseNav>().m_originalMusicVolume = volume;
                    CAudioManager.Instance.SetCategoryVolume(AudioCategory.MUSIC, volume > 0.2f ? 0.2f : volume / 4 );
                }
                // SetSounds mutes music while the effects row is highlighted, so leaving the sound
                // panel must unmute it.
                CAudioManager.Instance.SetCategoryMute(AudioCategory.MUSIC, false);
                // The highlight returns to the Sound entry, which is index 1 in ButtonPress.
                m_buttonIndxCur = 1;
                m_isSound = false;
                CDralaviaGUIManager.GetInstance().ShowBtnConfirm(true, m_btnTextIdConfirm);

                foreach (GameObject button in m_menuSettings.m_buttons)
                {
                    button.SetActive(true);
                }
                m_menuSettings.m_buttons[0].transform.Find("Select").gameObject.SetActive(false);
                m_menuSettings.m_buttons[1].transform.Find("Select").gameObject.SetActive(true);
                // Persists both levels and clears m_isSound again.
                SaveSound();
                Select(false);
                if (CDralaviaSettingsMenu.Instance != null)
                {
                    CDralaviaSettingsMenu.Instance.DisableObjects(false);
                }
            }
            else if (!m_isKeyboard && !m_isControls)
            {
                // Controls submenu with no panel open: return to the top list with the Controls
                // entry (index 0) highlighted.
                foreach (GameObject button in m_menuSettings.m_buttons)
                {
                    button.gameObject.SetActive(true);
                }
                m_menuControls.m_rootObject.SetActive(false);
                m_menuSettings.m_rootObject.SetActive(true);
                m_buttonIndxCur = 0;
                Select(false);
            }
            else
            {
                // A panel is open; the frozen index shows which one, and calling its toggle again
                // closes it.
                switch (m_buttonIndxCur)
                {
                    case 0: ControlConfig();
                        break;
                    case 1: KeyboardConfig();
                        break;
                }
            }
            // Played for every step back except closing the whole menu, which plays the same sound
            // above.
            CAudioManager.Instance.PlayAndFadeIn("sfx_ui_shop_back_00");
        }
    }

    /// <summary>
    /// Set and Save volume options of sound sliders
    /// </summary>
    private void SetSounds()
    {
        bool setSlider = false;
        // Up and Down leave setSlider false, but the mute and music volume lines below still run.
        if (InputManager.Instance.m_playerActions.Up.WasPressed || InputManager.Instance.m_playerActions.Down.WasPressed)
        {
            // vertical navigation leaves the sliders unchanged
        }
        else if (InputManager.Instance.m_playerActions.Left.WasPressed)
        {
            // Row 1 is music; any other index is the effects row.
            if (m_buttonIndxCur == 1)
            {
                m_currentMsc--;
                if (m_currentMsc < 0)
                {
                    m_currentMsc = 0;
                }
            }
            else
            {
                m_currentSfx--;
                if (m_currentSfx < 0)
                {
                    m_currentSfx = 0;
                }
            }
            // Set even when the level is already at its limit, so pressing at 0 or 10 still
            // replays the cursor sound without moving the handle.
            setSlider = true;
        }
        else if (InputManager.Instance.m_playerActions.Right.WasPressed)
        {
            if (m_buttonIndxCur == 1)
            {
                m_currentMsc++;
                if (m_currentMsc > 10)
                {
                    m_currentMsc = 10;
                }
            }
            else
            {
                m_currentSfx++;
                if (m_currentSfx > 10)
                {
                    m_currentSfx = 10;
                }
            }
            setSlider = true;
        }
        // Music plays only while the music row is highlighted and is muted on every other row.
        CAudioManager.Instance.SetCategoryMute(AudioCategory.MUSIC, m_buttonIndxCur == 1 ? false : true);
        if (m_buttonIndxCur == 1)
        {
            // The ternary gives the same value as level / 10 (7 gives 0.7), so the music row
            // reapplies its level every frame.
            CAudioManager.Instance.SetCategoryVolume(AudioCategory.MUSIC, m_currentMsc == 10 ? 1 : m_currentMsc == 0 ? 0 : m_currentMsc / 10f);
        }
        if (setSlider && m_sliderIndicator != null)
        {
            float p_currentMsc = m_currentMsc == 10 ? 1 : m_currentMsc == 0 ? 0 : m_currentMsc / 10f;
            float p_currentSfx = m_currentSfx == 10 ? 1 : m_currentSfx == 0 ? 0 : m_currentSfx / 10f;

            Vector3 pos = (m_sliderIndicator.transform.localPosition);
            // Only the handle of the highlighted row moves; which row it is comes from
            // m_sliderIndicator, set by Select.
            pos.x = 1.11f + m_sliderStep * (m_buttonIndxCur == 1 ? m_currentMsc : m_currentSfx) - m_xOffset;
            m_sliderIndicator.transform.localPosition = pos;
            if (m_buttonIndxCur == 1)
            {
                CAudioManager.Instance.SetCategoryVolume(AudioCategory.MUSIC, p_currentMsc);
                // The settings manager gets the new value at once; SaveSound writes the save data
                // when leaving the panel.
                CSettingsManager.Instance.MusicVolume = p_currentMsc;
            }
            else
            {
                CAudioManager.Instance.SetCategoryVolume(AudioCategory.SFX, p_currentSfx);
                CSettingsManager.Instance.EffectsVolume = p_currentSfx;
            }
            CAudioManager.Instance.PlayAndFadeIn("sfx_ui_shop_cursor_00");
        }

    }

    /// <summary>
    /// Select menu item in navigation
    /// </summary>
    /// <param name="_isSubMenu">true = _isSubMenu</param>
    private void Select(bool _isSubMenu)
    {
        // i_menu picks the list: 0 for the top list, 1 for controls, 2 for sound.
        int i_menu = 0;
        int c_buttons = m_menuSettings.m_buttons.Length;
        if (_isSubMenu)
        {
            if (this.m_menuControls.m_rootObject.activeSelf)
            {
                i_menu = 1;
                c_buttons = m_menuControls.m_buttons.Length;
            }
            else
            {
                i_menu = 2;
                c_buttons = m_menuSound.m_buttons.Length;
            }
        }
        // Acting only when the index changed means the per-frame call from NavMenu plays the
        // cursor sound once per move.
        if (m_buttonIndxCur != m_buttonIndxOld)
        {
            // An old index of -1, set when a submenu opens, means there is no marker to clear.
            if (m_buttonIndxOld >= 0)
            {
                // For any submenu this check uses the controls button count.
                if (m_buttonIndxOld < (_isSubMenu ? m_menuControls.m_buttons.Length : m_menuSettings.m_buttons.Length))
                {
                    switch (i_menu)
                    {
                        case 0:
                            m_menuSettings.m_buttons[m_buttonIndxOld].transform.Find("Select").gameObject.SetActive(false);
                            break;
                        case 1:
                            m_menuControls.m_buttons[m_buttonIndxOld].transform.Find("Select").gameObject.SetActive(false);
                            break;
                        case 2:
                            m_menuSound.m_buttons[m_buttonIndxOld].transform.Find("Select").gameObject.SetActive(false);
                            break;
                    }
                }
            }
            m_buttonIndxOld = m_buttonIndxCur;
            switch (i_menu)
            {
                case 0:
                    m_menuSettings.m_buttons[m_buttonIndxOld].transform.Find("Select").gameObject.SetActive(true);
                    break;
                case 1:
                    m_menuControls.m_buttons[m_buttonIndxOld].transform.Find("Select").gameObject.SetActive(true);
                    break;
                case 2:
                    m_menuSound.m_buttons[m_buttonIndxOld].transform.Find("Select").gameObject.SetActive(true);
                    // Moving onto a sound row makes that row's handle the one SetSounds moves.
                    m_sliderIndicator = m_menuSound.m_buttons[m_buttonIndxOld].GetComponentInChildren<CDralaviaSliderIndicator>();
                    break;
            }
            CAudioManager.Instance.PlayAndFadeIn("sfx_ui_shop_cursor_00");
        }

    }

    /// <summary>
    /// Call specific actions, if button is pressed
    /// </summary>
    /// <param name="_isSubMenu">true = button is from subMenu</param>
    protected override void ButtonPress(bool _isSubMenu = false)
    {
        switch (m_buttonIndxCur)
        {
            // Top list index 0 opens the controls submenu; inside the controls submenu index 0
            // opens the controller panel.
            case 0:
                if (!_isSubMenu)
                {
                    CAudioManager.Instance.PlayAndFadeIn("sfx_ui_shop_buy_00");
                    foreach (GameObject button in m_menuSettings.m_buttons)
                    {
                        button.gameObject.SetActive(false);
                    }
                    m_menuSettings.m_rootObject.SetActive(false);
                    m_menuControls.m_rootObject.SetActive(true);
                    m_buttonIndxCur = 0;
                    // Setting the old index to -1 makes Select treat index 0 as a change, so it
                    // highlights it and plays the cursor sound.
                    m_buttonIndxOld = -1;
                    for (int i = 0; i < m_menuControls.m_buttons.Length; i++)
                    {
                        m_menuControls.m_buttons[i].transform.Find("Select").gameObject.SetActive(false);
                    }
                    Select(true);
                }
                else
                {
                    if (!m_isControls)
                    {
                        if (m_menuControls.m_rootObject.activeSelf)
                        {
                            ControlConfig();
                        }
                    }
                }
                break;
            // Top list index 1 opens the sound submenu; inside the controls submenu index 1 opens
            // the keyboard panel.
            case 1:
                if (!_isSubMenu)
                {
                    CAudioManager.Instance.PlayAndFadeIn("sfx_ui_shop_buy_00");
                    foreach (GameObject button in m_menuSettings.m_buttons)
                    {
                        button.SetActive(false);
                    }
                    this.m_menuSound.m_rootObject.SetActive(true);
                    m_menuSettings.m_rootObject.SetActive(false);
                    m_buttonIndxCur = 0;
                    m_buttonIndxOld = -1;
                    m_isSound = true;
                    for (int i = 0; i < m_menuSound.m_buttons.Length; i++)
                    {
                        m_menuSound.m_buttons[i].transform.Find("Select").gameObject.SetActive(false);
                    }
                    float f_Sound = CAudioManager.Instance.GetCategoryVolume(AudioCategory.SFX) * 10;

                    // The 0..1 volume is scaled and truncated: 0.75 gives 7.5, which becomes level
                    // 7.
                    m_currentSfx = (int)f_Sound;

                    if (CDralaviaGameManager.GetInstance().Paused)
                    {
                        // While paused, the level comes from the pause screen's stored volume
                        // instead of the live music volume, which MenuBack sets to a reduced value
                        // while paused.
                        f_Sound = DRALAVIA.CDralaviaGUIManager.GetInstance().PauseScreen.GetComponent<CDralaviaUIPauseNav>().m_originalMusicVolume * 10;
                        m_currentMsc = (int)f_Sound;
                    }
                    else
                    {
                        f_Sound = CAudioManager.Instance.GetCategoryVolume(AudioCategory.MUSIC) * 10;
                        m_currentMsc = (int)f_Sound;
                    }

                    if (m_currentSfx > 10)
                    {
                        m_currentSfx = 10;
                    }
                    if (m_currentMsc > 10)
                    {
                        m_currentMsc = 10;
                    }
                    // Both handles are placed to match the loaded levels: row 0 for effects and
                    // row 1 for music.
                    m_sliderIndicator = m_menuSound.m_buttons[0].GetComponentInChildren<CDralaviaSliderIndicator>();

                    Vector3 pos = m_sliderIndicator.transform.localPosition;
                    pos.x = 1.11f + m_sliderStep * m_currentSfx - m_xOffset;
                    m_sliderIndicator.transform.localPosition = pos;
                    m_sliderIndicator = m_menuSound.m_buttons[1].GetComponentInChildren<CDralaviaSliderIndicator>();
                    pos = m_sliderIndicator.transform.localPosition;
                    pos.x = 1.11f + m_sliderStep * m_currentMsc - m_xOffset;
                    m_sliderIndicator.transform.localPosition = pos;
                    // The confirm prompt is hidden while in the sound panel; MenuBack shows it
                    // again.
                    CDralaviaGUIManager.GetInstance().ShowBtnConfirm(false, 0);
                    // m_sliderIndicator was left on the music row; this Select call moves it back
                    // to row 0, because the old index is -1.
                    Select(true);
                    if (CDralaviaSettingsMenu.Instance != null)
                    {
                        CDralaviaSettingsMenu.Instance.DisableObjects(true);
                    }
                }
                else
                {

                    if (!m_isKeyboard)
                    {
                        if (m_menuControls.m_rootObject.activeSelf)
                        {
                            KeyboardConfig();
                        }
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Save menu sound options
    /// </summary>
    private void SaveSound()
    {
        m_isSound = false;
        // A fresh save data object carries the two levels converted to 0..1, using the same
        // mapping as SetSounds.
        DRALAVIA.CSettingsSaveData l_settingsData = new DRALAVIA.CSettingsSaveData();
        float p_currentMsc = m_currentMsc == 10 ? 1 : m_currentMsc == 0 ? 0 : m_currentMsc / 10f;
        float p_currentSfx = m_currentSfx == 10 ? 1 : m_currentSfx == 0 ? 0 : m_currentSfx / 10f;
        l_settingsData.MusicVolume = p_currentMsc;
        l_settingsData.EffectsVolume = p_currentSfx;
        CSettingsManager.Instance.SetSaveData(l_settingsData);
        // The autosave indicator is shown only when the GUI manager exists.
        if (DRALAVIA.CDralaviaGUIManager.GetInstance())
        {
            DRALAVIA.CDralaviaGUIManager.GetInstance().ShowAutoSave();
        }
    }

    /// <summary>
    /// Show and close menu for controller and settings
    /// </summary>
    private void ControlConfig()
    {
        // Toggles: the first call opens the controller panel, and the next call closes it.
        if (!m_isControls)
        {
            CAudioManager.Instance.PlayAndFadeIn("sfx_ui_shop_buy_00");
            m_currentControl = 0;
            m_oldControl = m_currentControl;
            m_isControls = true;
            m_controller.SetActive(true);
			CDralaviaGUIManager.GetInstance().ShowBtnConfirm(false, m_btnTextIdConfirm);
            // The controls submenu list is hidden while the panel covers it and shown again on
            // close.
            m_menuControls.m_rootObject.SetActive(false);
        }
        else if (m_isControls)
        {

            m_isControls = false;
            // Closing also clears the keyboard flag, so both panels count as closed.
            m_isKeyboard = false;
            m_controller.SetActive(false);
			CDralaviaGUIManager.GetInstance().ShowBtnConfirm(true, m_btnTextIdConfirm);
            foreach (GameObject button in m_menuSettings.m_buttons)
            {
                button.gameObject.SetActive(true);
            }
            m_menuControls.m_rootObject.SetActive(true);
        }

        if (CDralaviaSettingsMenu.Instance != null)
        {
            // DisableObjects gets true when the panel opens and false when it closes.
            CDralaviaSettingsMenu.Instance.DisableObjects(m_isControls);
        }
    }

    /// <summary>
    /// Show and close menu for keyboard and settings
    /// </summary>
    private void KeyboardConfig()
    {
        // The same toggle as ControlConfig but for the keyboard panel, and without resetting the
        // control index.
        if (!m_isKeyboard)
        {
            CAudioManager.Instance.PlayAndFadeIn("sfx_ui_shop_buy_00");
            m_isKeyboard = true;
            m_keyboard.SetActive(true);
			CDralaviaGUIManager.GetInstance().ShowBtnConfirm(false, m_btnTextIdConfirm);
            m_menuControls.m_rootObject.SetActive(false);
        }
        else if (m_isKeyboard)
        {
            m_isKeyboard = false;
            m_keyboard.SetActive(false);
			CDralaviaGUIManager.GetInstance().ShowBtnConfirm(true, m_btnTextIdConfirm);
            foreach (GameObject button in m_menuSettings.m_buttons)
            {
                button.SetActive(true);
            }
            m_menuControls.m_rootObject.SetActive(true);
        }

        if (CDralaviaSettingsMenu.Instance != null)
        {
            // DisableObjects gets the new keyboard flag, true when opening and false when closing.
            CDralaviaSettingsMenu.Instance.DisableObjects(m_isKeyboard);
        }
    }
    #endregion
}
