/*
 * Drives the play menu's save-slot screen from player input through a small state machine held in
 * m_subMenuID: 0 is the slot list, 1 picks a difficulty for an empty slot, 2 confirms that
 * difficulty, and 3 offers play or delete for a used slot. NavMenu moves the cursors and toggles
 * each button's "Select" child, then hands Confirm to ButtonPress and Abort to GoSubMenuBack.
 * ButtonPress either advances through ShowSubMenu or opens an auto-save or delete request. The
 * request's callback, StartGame or DeleteSlot, finishes the flow after a half-second coroutine.
 * Start must load the slot data first, since ButtonPress does nothing while m_savegame is null.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DRALAVIA;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using MoreMountains.CorgiEngine;

public class CDralaviaPlayMenuNav : CDralaviaMenuNav
{
    /// <summary>
    /// Inspector bundle for one menu panel; buttons are addressed by index, and each is expected to
    /// own a child named "Select" that marks the cursor.
    /// </summary>
    [System.Serializable]
    public class GroupObject
    {
        public GameObject m_rootObject;
        public GameObject m_frame;
        public GameObject m_backGround;
        public GameObject[] m_buttons;
    }

    #region Variables
    public GroupObject m_menuSlots;
    /// <summary>
    /// Button 0 is the confirm button, shown only in state 2; buttons 1 to 3 are the difficulty
    /// choices, matching the 1..3 cursor range in NavMenu.
    /// </summary>
    public GroupObject m_menuNewGame;
    /// <summary>
    /// Two buttons: index 0 plays the slot, index 1 deletes it.
    /// </summary>
    public GroupObject m_menuContinue;
    public GameObject m_root;

    public Sprite      m_newGame;
    public Sprite      m_usedSlot;

    [Space(10)]
    public GameObject    m_autoSave;

    /// <summary>
    /// Starts on the slot list; only ShowSubMenu and GoSubMenuBack change it.
    /// </summary>
    int m_subMenuID = 0;
    /// <summary>
    /// Difficulty cursor and its last highlighted value; they stay in 1..3 and also become the
    /// difficulty passed on when a new game starts.
    /// </summary>
    int m_buttonIndxDifCur = 1;
    int m_buttonIndxDifOld = 1;
    /// <summary>
    /// Filled by LoadSaveGameInfos; an entry is null when that slot holds no game.
    /// </summary>
    DRALAVIA.SaveGameData[] m_savegame = null;

    /// <summary>
    /// True selects the play button of the continue panel, false the delete button.
    /// </summary>
    bool m_buttonPlayContinue = true;

    #endregion //Variables

    void Awake()
    {

    }

    protected override void Start()
    {
        base.Start();

        // Slot data must be in place before any Confirm, because ButtonPress checks m_savegame.
        LoadSaveGameInfos();
    }

    protected override void NavMenu()
    {
        // Ensures the action set exists before any of the WasPressed reads below.
        if (InputManager.Instance.m_playerActions == null)
        {
            InputManager.Instance.ResetPlayerActions();
        }

        if (InputManager.Instance.m_playerActions.Up.WasPressed) //up
        {
            if (m_subMenuID == 0)
            {
                m_buttonIndxCur--;
            }
            if (m_subMenuID == 1)
            {
                m_buttonIndxDifCur--;
            }

            if (m_subMenuID == 0 && m_buttonIndxCur < 0)
            {
                m_buttonIndxCur = m_menuSlots.m_buttons.Length - 1;
            }

            // Up wraps below 1 rather than 0, so the cursor never lands on the confirm button at
            // index 0; from 1 it jumps to the last button, e.g. 3 with four buttons.
            if (m_subMenuID == 1 && m_buttonIndxDifCur < 1)
            {
                m_buttonIndxDifCur = m_menuNewGame.m_buttons.Length - 1;
            }
        }
        else if (InputManager.Instance.m_playerActions.Down.WasPressed) //down
        {
            //down
            if (m_subMenuID == 0)
            {
                m_buttonIndxCur++;
            }
            if (m_subMenuID == 1)
            {
                m_buttonIndxDifCur++;
            }

            if (m_subMenuID == 0 && m_buttonIndxCur >= m_menuSlots.m_buttons.Length)
            {
                m_buttonIndxCur = 0;
            }

            // Down wraps from 3 back to 1, a fixed bound that does not depend on the button count.
            if (m_subMenuID == 1 && m_buttonIndxDifCur > 3)
            {
                m_buttonIndxDifCur = 1;
            }
        }

        // The highlight changes only when the index moved: the old "Select" is cleared if it was
        // in range, the new one is shown, and a cursor sound plays.
        if (m_subMenuID == 0 && m_buttonIndxCur != m_buttonIndxOld)
        {
            if (m_buttonIndxOld >= 0 && m_buttonIndxOld < m_menuSlots.m_buttons.Length)
            {
                m_menuSlots.m_buttons[m_buttonIndxOld].transform.Find("Select").gameObject.SetActive(false);
            }

            m_buttonIndxOld = m_buttonIndxCur;
            m_menuSlots.m_buttons[m_buttonIndxCur].transform.Find("Select").gameObject.SetActive(true);
            CAudioManager.Instance.PlayAndFadeIn("sfx_ui_shop_cursor_00");
        }

        if (m_subMenuID == 1 && m_buttonIndxDifCur != m_buttonIndxDifOld)
        {
            //if from 1 to 3
            if (m_buttonIndxDifOld >= 1 && m_buttonIndxDifOld < 4)
            {
                m_menuNewGame.m_buttons[m_buttonIndxDifOld].transform.Find("Select").gameObject.SetActive(false);
            }

            m_buttonIndxDifOld = m_buttonIndxDifCur;
            m_menuNewGame.m_buttons[m_buttonIndxDifCur].transform.Find("Select").gameObject.SetActive(true);

            CAudioManager.Instance.PlayAndFadeIn("sfx_ui_shop_cursor_00");
        }

        // In state 3, Left and Right both flip the choice because there are only two buttons; the
        // up/down code above changes nothing in this state.
        if (m_subMenuID == 3)
        {
            if (InputManager.Instance.m_playerActions.Left.WasPressed || InputManager.Instance.m_playerActions.Right.WasPressed)
            {
                m_buttonPlayContinue = !m_buttonPlayContinue;

                m_menuContinue.m_buttons[0].transform.Find("Select").gameObject.SetActive(m_buttonPlayContinue);
                m_menuContinue.m_buttons[1].transform.Find("Select").gameObject.SetActive(!m_buttonPlayContinue);

                CAudioManager.Instance.PlayAndFadeIn("sfx_ui_shop_cursor_00");
            }
        }

        //select
        if (InputManager.Instance.m_playerActions.Confirm.WasPressed)
        {
            CAudioManager.Instance.PlayAndFadeIn("sfx_ui_shop_buy_00");
            ButtonPress();
        }
        //back
        else if (InputManager.Instance.m_playerActions.Abort.WasPressed)
        {
            // From the slot list, Abort returns to the main menu and reloads the active scene with
            // the back sound; deeper states step back one level.
            if (m_subMenuID == 0)
            {
                CDralaviaPlayMenu.Instance.BackToMainMenu();

                StartNextScene(SceneManager.GetActiveScene().name, "sfx_ui_shop_back_00");
            }
            else
            {
                GoSubMenuBack();
            }

        }
    }
    #region SubMenu
    void ShowSubMenu(bool _isNewGame)
    {
        switch (m_subMenuID)
        {
            // From the slot list, an empty slot opens difficulty selection and a used slot opens
            // the continue panel; the difficulty confirm button and frame are hidden either way.
            case 0:
                m_menuContinue.m_rootObject.SetActive(!_isNewGame);
                m_menuNewGame.m_buttons[0].gameObject.SetActive(false);
                if (m_menuNewGame.m_frame)
                    m_menuNewGame.m_frame.SetActive(false);

                if (m_menuNewGame.m_rootObject)
                    m_menuNewGame.m_rootObject.SetActive(_isNewGame);

                if (_isNewGame)
                {
                    // The difficulty cursor starts on the middle choice, index 2, with both
                    // current and old set to 2, so NavMenu sees no move and plays no sound.
                    m_buttonIndxDifCur = 2;
                    m_buttonIndxDifOld = 2;
                    for (int i = 1; i < m_menuNewGame.m_buttons.Length; i++)
                    {
                        m_menuNewGame.m_buttons[i].transform.Find("Select").gameObject.SetActive(false);
                    }

                    m_menuNewGame.m_buttons[2].transform.Find("Select").gameObject.SetActive(true);

                    m_subMenuID = 1;
                }
                else
                {
                    m_subMenuID = 3;

                    m_buttonPlayContinue = true;

                    for (int i = 0; i < m_menuContinue.m_buttons.Length; i++)
                    {
                        m_menuContinue.m_buttons[i].transform.Find("Select").gameObject.SetActive(false);
                    }
                    m_menuContinue.m_buttons[0].transform.Find("Select").gameObject.SetActive(true);
                }
                break;
            case 1: //diff menu            
                // Confirming a difficulty reveals button 0 and the frame; the next Confirm reaches
                // ButtonPress in state 2 and starts the game.
                m_subMenuID = 2;
                m_menuNewGame.m_buttons[0].gameObject.SetActive(true);
                m_menuNewGame.m_buttons[0].transform.Find("Select").gameObject.SetActive(true);                
                m_menuNewGame.m_frame.SetActive(true);
                break;
        }
    }

    void GoSubMenuBack()
    {
        CAudioManager.Instance.PlayAndFadeIn("sfx_ui_shop_back_00");

        // State 0 has no case here because NavMenu handles Abort there itself.
        switch (m_subMenuID)
        {
            case 1: //play continue menu                                
                m_subMenuID = 0;

                m_menuNewGame.m_rootObject.SetActive(false);
                break;
            case 2: //diff menu                

                m_subMenuID = 1;

                // Undoes ShowSubMenu case 1 and leaves the difficulty cursor where it was.
                m_menuNewGame.m_buttons[0].gameObject.SetActive(false);        
                m_menuNewGame.m_buttons[0].transform.Find("Select").gameObject.SetActive(false);     
                         
                m_menuNewGame.m_frame.SetActive(false);
                break;     
            case 3:                        
                m_menuContinue.m_rootObject.SetActive(false);
                m_subMenuID = 0;                
                break;       
        }
    }
    #endregion //SubMenu
    #region buttonUpdates
    protected override void ButtonPress(bool _isSubMenu = false)
    {
        switch (m_subMenuID)
        {
            //main
            case 0:
            case 1:
                // States 0 and 1 both advance through ShowSubMenu; in state 1 its argument is
                // ignored, so the empty-slot test only matters in state 0.
                if(m_savegame != null)
                    ShowSubMenu(m_savegame[m_buttonIndxCur] == null);
                break;

            //play new
            case 2:
                
                // Navigation stays off while the request is up; the slot panels are hidden and the
                // auto-save notice is shown.
                m_canNav = false;
                m_root.gameObject.SetActive(false);
                if (m_menuSlots.m_frame)
                    m_menuSlots.m_frame.SetActive(false);
                if (m_menuSlots.m_backGround)
                    m_menuSlots.m_backGround.SetActive(false);

                m_autoSave.SetActive(true);
                // StartGame runs when the request closes, whatever its result.
                CDralaviaGUIManager.GetInstance().m_requester.ShowRequest(CDralaviaUIRequester.RequestType.AutoSave, 22, 20, StartGame);
                break;
            case 3:
                
                m_canNav = false;

                // Play follows the same path as starting a new game in state 2.
                if (m_buttonPlayContinue)
                {
                    m_root.gameObject.SetActive(false);
                    if (m_menuSlots.m_frame)
                        m_menuSlots.m_frame.SetActive(false);
                    if (m_menuSlots.m_backGround)
                        m_menuSlots.m_backGround.SetActive(false);

                    m_autoSave.SetActive(true);
                    CDralaviaGUIManager.GetInstance().m_requester.ShowRequest(CDralaviaUIRequester.RequestType.AutoSave, 22, 20, StartGame);
                }
                else
                {
                    // The delete path hides the slot panels but leaves m_autoSave alone, and asks
                    // for confirmation with DeleteSlot as the callback.
                    if (m_menuSlots.m_frame)
                        m_menuSlots.m_frame.SetActive(false);
                    if (m_menuSlots.m_backGround)
                        m_menuSlots.m_backGround.SetActive(false);
                    m_root.gameObject.SetActive(false);
                    CDralaviaGUIManager.GetInstance().m_requester.ShowRequest(CDralaviaUIRequester.RequestType.DeleteSlot, 22, 20, DeleteSlot);
                }

                break;
        }
    }

    void StartGame(bool _result, CDralaviaUIRequester.RequestType _type)
    {
        // _result and _type are ignored; the game starts once the request returns.
        StartCoroutine(PlayGame());
    }

    IEnumerator PlayGame()
    {
        m_autoSave.SetActive(false);
        // m_subMenuID is read after the wait: it is still 3 for a used slot and 2 for a new one.
        yield return new WaitForSeconds(0.5f);

        if (m_subMenuID == 3)    //lets play or continue
            CDralaviaPlayMenu.Instance.StartGame(m_buttonIndxCur);
        else                     //starting new game
            CDralaviaPlayMenu.Instance.StartGame(m_buttonIndxCur, m_buttonIndxDifCur);
    }

    void DeleteSlot(bool _request, CDralaviaUIRequester.RequestType _type)
    {
        if (_request)
        {
            // Deletes save "User" at the selected slot and refreshes the manager's save list.
            // After 0.5 s, WaitTime re-enables navigation and reloads the play menu so the slot
            // shows as empty.
            CSaveDataManager.Instance.DeleteSlot("User", m_buttonIndxCur, OnDeleteSlot);
            CDralaviaGameManager.GetInstance().ReloadSaveGames();
            StartCoroutine(WaitTime(0.5f, true));
        }
        else
        {
            // On cancel, navigation returns after 0.5 s while the slot panels come back at once;
            // m_subMenuID stays 3.
            StartCoroutine (WaitTime (0.5f));

            m_root.gameObject.SetActive(true);
            if (m_menuSlots.m_frame)
                m_menuSlots.m_frame.SetActive(true);
            if (m_menuSlots.m_backGround)
                m_menuSlots.m_backGround.SetActive(true);

            ShowButtons();
        }
    }

    IEnumerator WaitTime(float v, bool _reload = false)
    {
        yield return new WaitForSeconds(v);
        m_canNav = true;

        if (_reload)
        {
            CDralaviaPlayMenu.Instance.Reload();
        }
    }

    private void OnDeleteSlot(string SaveName, int Slot, DeleteDataResult Result)
    {
        switch (Result)
        {
            case DeleteDataResult.NoError:
                break;
            case DeleteDataResult.AccessError:
                break;
            case DeleteDataResult.NoSpaceError:
                break;
        }
    }
    #endregion
    #region UIUpdates
    void LoadSaveGameInfos()
    {
        // Save i fills slot button i, so there must be at least as many slot buttons as saves.
        m_savegame = CDralaviaGameManager.GetInstance().GetSaveGames();

        for (int i = 0; i < m_savegame.Length; ++i)
        {
            // A slot not found in storage comes as a fresh save without a difficulty; it is empty.
            if (m_savegame[i] != null && m_savegame[i].Difficulty == 0) m_savegame[i] = null;
            if (m_savegame[i] != null)
            {
                float progressFloat = m_savegame[i].Progress;
                // Picks a localization entry by difficulty: 3 and 2 each have their own, and any
                // other value takes the third. It passes the progress rounded to a whole number,
                // e.g. 42.6 gives "43".
                string progress = CDralaviaLocaManager.GetInstance().Get(m_savegame[i].Difficulty == 3 ? 58 : m_savegame[i].Difficulty == 2 ? 57 : 56, progressFloat.ToString("F0"));

                m_menuSlots.m_buttons[i].transform.Find("txt_Progress").GetComponent<Text>().text = progress;

                if (m_usedSlot)
                    m_menuSlots.m_buttons[i].transform.Find("img_BG").GetComponent<Image>().sprite = m_usedSlot;
            }
            else
            {
                // Empty slots get a fixed localized text and the new-game sprite, if one is set.
                m_menuSlots.m_buttons[i].transform.Find("txt_Progress").GetComponent<Text>().text = CDralaviaLocaManager.GetInstance().Get(59);
                if (m_newGame)
                    m_menuSlots.m_buttons[i].transform.Find("img_BG").GetComponent<Image>().sprite = m_newGame;
            }
        }
    }
    #endregion //UIUpdates
}
