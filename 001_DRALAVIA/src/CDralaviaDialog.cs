/*
 * Steps the player through an array of DialogInfo entries on a text panel. OpenDialog,
 * OpenDialogAfterSec, RestartDialogue or SetDialog resets the index pair and calls ShowMsg, which
 * fills title and message from CDralaviaLocaManager, sets the speakers' Animator talk values,
 * updates the GUI buttons and moves m_nextMessageID on. Update then polls Confirm, Abort and Skip,
 * or a per-entry timer, to advance or close. CloseDialog hides the panel and clears InputManager's
 * m_dialogOpen flag 0.2 seconds later; OnDisable clears it directly when that coroutine can no
 * longer run.
 */
using UnityEngine;
using System.Collections;
using DRALAVIA;
using UnityEngine.UI;
using MoreMountains.CorgiEngine;
using PRG_CommonUnity;
using UnityEngine.SocialPlatforms;

/// <summary>
/// manages the dialog panel and text display
/// </summary>
public class CDralaviaDialog : MonoBehaviour
{
    /// <summary>
    /// ShowMsg writes 1 to the speaker's TalkID for Normal and 2 for any other value.
    /// </summary>
    public enum TalkTypes
    {
        Normal = 1,
        Special,
    };

    /// <summary>
    /// GetFont maps each value to a FontSettings field, with Normal using the default branch; Rick
    /// also makes ShowMsg use the player's Animator.
    /// </summary>
    public enum FontTypes
    {
        Rick,
        Patty,
        Tree,
        Badger,
        Enemy,
        Normal,
    };

    /// <summary>
    /// One line of a dialog; titleID and messageID are keys passed to CDralaviaLocaManager, and
    /// each Btn ID goes to the GUI manager together with its show flag.
    /// </summary>
    [System.Serializable]
    public class DialogInfo
    {
        public bool showTitle = true;
        public int titleID;
        public FontTypes fontType = FontTypes.Enemy;
        public bool showMessage = true;
        public int messageID;
        [Space(10)]
        public bool timeDialog;
        public float waitTime = 0.0f;

        [Space(10)]
        public Animator anim;
        public TalkTypes talkType = TalkTypes.Normal;
        public string sfx;

        [Space(10)]
        public bool showBtnConfirm = true;
        public int BtnConfirmID = 0;

        public bool showBtnAbort;
        public int BtnAbortID;

        public bool showBtnInfo;
        public int BtnInfoID;

        public bool showBtnSkip;
        public int BtnSkipID;
    }

    [System.Serializable]
    public class FontSettings
    {
        public Font fontNormal;
        public Font fontRick;
        public Font fontPatty;
        public Font fontTree;
        public Font fontBadger;
        public Font fontEnemy;
    }

    [HideInInspector]
    public SpriteRenderer m_Arrow;

    public FontSettings m_fontSettings;

    /// <summary>
    /// SetDialog replaces the array but keeps the same DialogInfo objects, so animators assigned by
    /// ShowMsg are written into the caller's entries.
    /// </summary>
    public DialogInfo[] m_Dialogs;	

    #region UI Definitions
    protected GameObject Panel_txt;	

    protected GameObject m_message;
    protected Text m_msg;
    protected Text m_titleText;

    protected CDralaviaCharacterBehavior m_player;	

    protected bool m_DialogOpen;	
    /// <summary>
    /// Set once the last entry is on screen; it switches Update from advancing to closing.
    /// </summary>
    protected bool m_end;
    /// <summary>
    /// Set only when ShowMsg runs again while the last entry is already current, or at once for a
    /// one-entry dialog: with one entry, next=0 and current=0, 0+1&gt;=1, so it is true after the
    /// first ShowMsg.
    /// </summary>
    protected bool m_isFinish;
    /// <summary>
    /// Index of the entry ShowMsg shows next; it stays one ahead of m_currentMessageID until the
    /// last entry, where both are equal.
    /// </summary>
    protected int m_nextMessageID;
    protected int m_currentMessageID;
    protected float m_timer;
    #endregion
    /// <summary>
    /// -1 means no boss hint; OpenHintDialog sets it and Update uses and resets it at the entry
    /// whose messageID is 51.
    /// </summary>
    protected int m_bossID = -1;

    /// <summary>
    /// True while the DisableButtons coroutine runs; Update does nothing meanwhile.
    /// </summary>
    protected bool m_stopShopNav;

    /// <summary>
    /// Format parameter for messages; once set to 0 or more it is used for every later message,
    /// since this private field is never set back to -1.
    /// </summary>
    private int m_pram = -1;

    /// <summary>
    /// Seconds the GUI buttons stay disabled in DisableButtons before they are shown again.
    /// </summary>
    private float m_btnDisableTime = 1.1f;

    /// <summary>
    /// True from CloseDialog until Close has released the input block.
    /// </summary>
    private bool m_releaseInput;

    protected virtual void OnDisable()
    {
        // A disable stops the Close coroutine; only a dialog that holds the input block frees it.
        bool heldInput = m_DialogOpen || m_releaseInput;
        m_DialogOpen = false;
        m_end = false;
        m_stopShopNav = false;
        m_releaseInput = false;
        m_nextMessageID = 0;
        m_currentMessageID = 0;
        if (heldInput && InputManager.Instance != null)
        {
            InputManager.Instance.m_dialogOpen = false;
        }
    }

    protected virtual void Start()
    {
        init();
    }

    /// <summary>
    /// Looks up the panel, message and title by child name, so a renamed child makes this throw;
    /// the Panel_txt check makes the lookup run once, and both objects start hidden.
    /// </summary>
    private void init()
    {
        // If no character is found, m_player stays null and Update logs an error every frame.
        m_player = GameObject.FindObjectOfType<DRALAVIA.CDralaviaCharacterBehavior>();

        if (Panel_txt == null)
        {
            Panel_txt = transform.Find("txt_Panel").gameObject;
            m_message = Panel_txt.transform.Find("txt_Message").gameObject;
            m_titleText = Panel_txt.transform.Find("txt_Title").gameObject.GetComponent<Text>();
            m_msg = m_message.GetComponent<Text>();
            m_message.gameObject.SetActive(false);
            Panel_txt.SetActive(false);
        }
    }

    protected virtual void Update()
    {
        if (!m_DialogOpen || m_stopShopNav)
        {
            return;
        }   
        if (InputManager.Instance.m_playerActions == null)
        {
            return;
        }
        // Only the first matching branch runs each frame: advance on Confirm, advance by timer,
        // close at the end on Abort or Confirm, close on Abort or Skip at any entry, close a timed
        // last entry. Panel_txt.activeSelf ignores Confirm while OpenDialogAfterSec is still
        // waiting.
        if (!m_end && !m_Dialogs[m_currentMessageID].timeDialog && IsConfirm(false) && InputManager.Instance.m_playerActions.Confirm.WasPressed && Panel_txt.activeSelf)
        {
            // A first entry with messageID 100 mutes this dialog's UI sounds here, on open, on
            // close and in SetDialog.
            if (CAudioManager.Instance != null && m_Dialogs[0].messageID != 100)
            {
                CAudioManager.Instance.PlayAndFadeIn("sfx_ui_shop_text_switch_00");
            }

            // The first time a boss hint reaches messageID 51, the boss's flag is saved and
            // StopForSave pauses input and shows the next line after m_btnDisableTime; later times
            // advance at once.
            if (m_bossID >= 0 && m_Dialogs[m_currentMessageID].messageID == 51)
            {
                if (CDralaviaGameDataManager.Instance.UsedBossHelp[m_bossID] == false)
                {
                    CDralaviaGameDataManager.Instance.UsedBossHelp[m_bossID] = true;
                    StopForSave(null);
                    CDralaviaGameDataManager.Instance.SaveDataToCurrentSlot();
                }
                else
                {
                    ShowMsg();
                }

                m_bossID = -1;
            }
            else
            {
                ShowMsg();
            }
        }
        else if (!m_end && m_Dialogs[m_currentMessageID].timeDialog)
        {
            m_timer += Time.deltaTime;
            // waitTime is in seconds, counted from the moment ShowMsg reset m_timer; a value of 0
            // advances on the first frame after it. A delayed dialog's line waits while it is hidden.
            if (Panel_txt.activeSelf && m_timer > m_Dialogs[m_currentMessageID].waitTime)
            {
                if (CAudioManager.Instance != null && m_Dialogs[0].messageID != 100)
                {
                    CAudioManager.Instance.PlayAndFadeIn("sfx_ui_shop_text_switch_00");
                }
                ShowMsg();
            }
        }
        else if (m_end && !m_Dialogs[m_currentMessageID].timeDialog && InputManager.Instance.m_playerActions.Abort.WasPressed && IsAbortBtn(false))
        {
            CloseDialog();
        }
        else if (m_end && !m_Dialogs[m_currentMessageID].timeDialog && IsConfirm(false) && InputManager.Instance.m_playerActions.Confirm.WasPressed)
        {
            CloseDialog();
        }
        else if (InputManager.Instance.m_playerActions != null && InputManager.Instance.m_playerActions.Abort.WasPressed)
        {
            if (IsAbortBtn(false))
            {
                CloseDialog();
            }
        }
        else if (InputManager.Instance.m_playerActions != null && InputManager.Instance.m_playerActions.Skip.WasPressed)
        {
            if (IsSkipBtn(false))
            {
                CloseDialog();
            }
        }
        else if (m_end && m_Dialogs[m_currentMessageID].timeDialog)
        {
            m_timer += Time.deltaTime;
            if (m_timer > m_Dialogs[m_currentMessageID].waitTime)
            {
                CloseDialog();
            }
        }
        if (m_player)
        {
            if (m_DialogOpen)
            {
                // Set every frame while open, and the player is stopped every frame.
                InputManager.Instance.m_dialogOpen = true;
                m_player.StopRunning();
            }
        }
        else
        {
            Debug.LogError("Player = NULL");
        }
    }

    /// <summary>
    /// Shows m_Dialogs[m_nextMessageID], makes it current, then either moves the next index on or
    /// sets m_end; with no localization manager nothing changes.
    /// </summary>
    protected virtual void ShowMsg(int _param = -1)
    {
        if(CDralaviaLocaManager.GetInstance() == null)
        {
            return;
        }

        // A parameter of 0 or more replaces the stored one; -1 keeps whatever was stored.
        if (_param >= 0)
        {
            m_pram = _param;
        }

        m_message.SetActive(true);
        m_timer = 0;
        if (m_Dialogs[m_nextMessageID].showMessage)
        {
            m_msg.enabled = true;

            // A stored parameter is passed to the lookup with the key; otherwise the key alone is
            // looked up.
            if (m_pram >= 0)
            {
                m_msg.text = CDralaviaLocaManager.GetInstance().Get(m_Dialogs[m_nextMessageID].messageID, m_pram);
            }
            else if (m_pram >= 0)
            {
                m_msg.text = CDralaviaLocaManager.GetInstance().Get(m_Dialogs[m_nextMessageID].messageID, m_pram);
            }
            else
            {
                m_msg.text = CDralaviaLocaManager.GetInstance().Get(m_Dialogs[m_nextMessageID].messageID);
            }
        }
        else
        {
            m_msg.enabled = false;
        }

        if (m_Dialogs[m_nextMessageID].showTitle)
        {
            m_titleText.enabled = true;
            m_titleText.text = CDralaviaLocaManager.GetInstance().Get(m_Dialogs[m_nextMessageID].titleID);
            m_titleText.font = GetFont(m_Dialogs[m_nextMessageID].fontType);
        }
        else
        {
            m_titleText.enabled = false;
        }

        // When the line changes, the previous speaker's TalkID is set to -1; the block below may
        // set it to 0 if the new line also has a speaker.
        int talkID = -1;
        if (m_nextMessageID != m_currentMessageID)
        {
            // Rick entries borrow the player's Animator and store it in the entry.
            if (m_Dialogs[m_currentMessageID].anim != null || m_Dialogs[m_currentMessageID].fontType == FontTypes.Rick)
            {
                if (m_Dialogs[m_currentMessageID].fontType == FontTypes.Rick)
                {
                    m_Dialogs[m_currentMessageID].anim = m_player.GetComponent<Animator>();
                }
                m_Dialogs[m_currentMessageID].anim.SetInteger(CDralaviaAnimationStrings.TalkIDHash, talkID);
            }
        }
                
        // Previous speaker goes to 0 first, then the new one to 1 or 2 with the Talk trigger; when
        // both are the same entry or Animator, as on the first line, the talk value wins.
        if (m_Dialogs[m_nextMessageID].anim != null || m_Dialogs[m_nextMessageID].fontType == FontTypes.Rick)
        {
            talkID = (m_Dialogs[m_nextMessageID].talkType == TalkTypes.Normal) ? 1 : 2;

            if (m_Dialogs[m_currentMessageID].anim != null || m_Dialogs[m_currentMessageID].fontType == FontTypes.Rick)
            {
                if (m_Dialogs[m_currentMessageID].fontType == FontTypes.Rick)
                {
                    m_Dialogs[m_currentMessageID].anim = m_player.GetComponent<Animator>();
                }
                m_Dialogs[m_currentMessageID].anim.SetInteger(CDralaviaAnimationStrings.TalkIDHash, 0);
            }

            if (m_Dialogs[m_nextMessageID].fontType == FontTypes.Rick)
            {
                m_Dialogs[m_nextMessageID].anim = m_player.GetComponent<Animator>();
            }
            m_Dialogs[m_nextMessageID].anim.SetInteger(CDralaviaAnimationStrings.TalkIDHash, talkID);
            m_Dialogs[m_nextMessageID].anim.SetTrigger(CDralaviaAnimationStrings.TalkHash);
        }

        // Button visibility follows the entry just shown.
        if (CDralaviaGUIManager.GetInstance())
        {
            CDralaviaGUIManager.GetInstance().ShowBtnAbort(m_Dialogs[m_nextMessageID].showBtnAbort, m_Dialogs[m_nextMessageID].BtnAbortID);
            CDralaviaGUIManager.GetInstance().ShowBtnConfirm(m_Dialogs[m_nextMessageID].showBtnConfirm, m_Dialogs[m_nextMessageID].BtnConfirmID);
            CDralaviaGUIManager.GetInstance().ShowBtnInfo(m_Dialogs[m_nextMessageID].showBtnInfo, m_Dialogs[m_nextMessageID].BtnInfoID);
            CDralaviaGUIManager.GetInstance().ShowBtnSkip(m_Dialogs[m_nextMessageID].showBtnSkip, m_Dialogs[m_nextMessageID].BtnSkipID);
        }

        if (m_currentMessageID == m_nextMessageID && (m_nextMessageID + 1) >= m_Dialogs.Length)
        {
            m_isFinish = true;
        }

        m_currentMessageID = m_nextMessageID;

        // Both branches set m_end; timed and untimed endings differ only in how Update closes
        // them. With three entries, three calls show 0, 1 and 2, leaving next=2, current=2 and
        // m_end true.
        if ((m_nextMessageID + 1) >= m_Dialogs.Length && !m_Dialogs[m_currentMessageID].timeDialog)
        {
            m_end = true;
        }
        else if ((m_nextMessageID + 1) >= m_Dialogs.Length && m_Dialogs[m_currentMessageID].timeDialog)
        {
            m_end = true;
        }
        else
        {
            m_nextMessageID++;
            m_isFinish = false;
        }
    }

    /// <summary>
    /// Returns null when the matching FontSettings field is left unassigned.
    /// </summary>
    protected virtual Font GetFont(FontTypes _fontType)
    {
        Font font = null;

        switch (_fontType)
        {
            case FontTypes.Badger:
                font = m_fontSettings.fontBadger;
                break;
            case FontTypes.Enemy:
                font = m_fontSettings.fontEnemy;
                break;
            case FontTypes.Patty:
                font = m_fontSettings.fontPatty;
                break;
            case FontTypes.Rick:
                font = m_fontSettings.fontRick;
                break;
            case FontTypes.Tree:
                font = m_fontSettings.fontTree;
                break;
            default:
                font = m_fontSettings.fontNormal;
                break;
        }

        return font;
    }

    /// <summary>
    /// The boss index is stored even if OpenDialog then returns because a dialog is already open.
    /// </summary>
    public virtual void OpenHintDialog(int _bossID)
    {
        m_bossID = _bossID;
        OpenDialog(false);
    }

    public virtual void OpenDialog(bool _dontSwitch = false)
	{
        if (m_DialogOpen)
        {
            return;
        }
        // Set before anything else so repeated calls return early.
        m_DialogOpen = true;
        
        m_nextMessageID = 0;
		m_currentMessageID = 0;
        if (CAudioManager.Instance != null && m_Dialogs[0].messageID != 100)
        {
            CAudioManager.Instance.PlayAndFadeIn("sfx_ui_shop_text_00");
        }
        // The season is switched away from SeasonB before the first line, except during a boss
        // fight.
        if (m_player != null && !m_player.BehaviorState.InBossFight && CDralaviaSeasonManager.Instance != null && CDralaviaSeasonManager.Instance.IsCurrentSeason(CDralaviaSeasonManager.Instance.SeasonB))
        {
            CDralaviaSeasonManager.Instance.SwitchSeason();
        }

        // OpenDialog does not set InputManager's flag itself; Update sets it on the next frame.
        ShowMsg();

        Panel_txt.SetActive(true);
    }

    /// <summary>
    /// Input is blocked and the dialog marked open at once, while the panel stays hidden until
    /// StartAfterWait runs.
    /// </summary>
    public virtual void OpenDialogAfterSec(float _sec, bool _dontSwitch = false)
    {
        if (m_DialogOpen)
        {
            return;
        }
        InputManager.Instance.m_dialogOpen = true;
        m_DialogOpen = true;

        m_nextMessageID = 0;
        m_currentMessageID = 0;
        StartCoroutine(StartAfterWait(_sec, _dontSwitch));
    }

    /// <summary>
    /// The season switch here is skipped by _dontSwitch instead of the boss-fight check used in
    /// OpenDialog.
    /// </summary>
    IEnumerator StartAfterWait(float _sec, bool _dontSwitch = false)
    {
        yield return new WaitForSeconds(_sec);

        if (CAudioManager.Instance != null && m_Dialogs[0].messageID != 100)
        {
            CAudioManager.Instance.PlayAndFadeIn("sfx_ui_shop_text_00");
        }

        if (!_dontSwitch && CDralaviaSeasonManager.Instance != null && CDralaviaSeasonManager.Instance.IsCurrentSeason(CDralaviaSeasonManager.Instance.SeasonB))
        {
            CDralaviaSeasonManager.Instance.SwitchSeason();
        }

        ShowMsg();

        Panel_txt.SetActive(true);
    }

	/// <summary>
	/// Resets the animator of the entry at m_nextMessageID, which equals the current entry at the
	/// end; on an already closed dialog it only hides and resets, with no sound and no input
	/// release.
	/// </summary>
	public virtual void CloseDialog()
	{
        if (m_Dialogs[m_nextMessageID].anim != null)
        {
            m_Dialogs[m_nextMessageID].anim.SetInteger(CDralaviaAnimationStrings.TalkIDHash, -1);
        }
        if (m_DialogOpen && CAudioManager.Instance != null && m_Dialogs[0].messageID != 100)
        {
            CAudioManager.Instance.PlayAndFadeIn("sfx_ui_shop_back_00");
        }

        bool doClose = m_DialogOpen;
		m_DialogOpen = false;
		m_end = false;

		m_message.SetActive(false);
        Panel_txt.SetActive(false);

        if (CDralaviaGUIManager.GetInstance())
        {
            CDralaviaGUIManager.GetInstance().DisableButtons();
        }
        m_nextMessageID = 0;
        m_currentMessageID = 0;
        if (doClose)
        {
            // Marks that Close still owes the input release, so OnDisable releases it if the
            // object is disabled during the 0.2 seconds.
            m_releaseInput = true;
            StartCoroutine(Close());
        }
    }

    IEnumerator Close()
    {
        // Input stays blocked for 0.2 seconds after the panel is hidden.
        yield return new WaitForSeconds(0.2f);
        m_releaseInput = false;
        InputManager.Instance.m_dialogOpen = false;
    }

    /// <summary>
    /// Needs at least one entry, since m_Dialogs[0] is read; the dialog restarts from its first
    /// line even if one was open.
    /// </summary>
    public void SetDialog(DialogInfo[] _dialog)
    {
        if (_dialog == null)
        {
            Debug.LogWarning("Dialogue to start is empty!!!");
            return;
        }
        m_Dialogs = new DialogInfo[_dialog.Length];
        _dialog.CopyTo(m_Dialogs, 0);

        if (CAudioManager.Instance != null && m_Dialogs[0].messageID != 100)
        {
            CAudioManager.Instance.PlayAndFadeIn("sfx_ui_shop_text_00");
        }

        RestartDialogue();
    }

    /// <summary>
    /// A call with only an array resolves to the overload above, as C# prefers the candidate that
    /// needs no default argument; -1 here leaves the stored parameter as it was.
    /// </summary>
    public void SetDialog(DialogInfo[] _dialog, int _param = -1)
    {
        if (_dialog == null)
        {
            Debug.LogWarning("Dialogue to start is empty!!!");
            return;
        }
        m_Dialogs = new DialogInfo[_dialog.Length];
        _dialog.CopyTo(m_Dialogs, 0);
        if (_param != -1)
        {
            m_pram = _param;
        }
        if (CAudioManager.Instance != null && m_Dialogs[0].messageID != 100)
        {
            CAudioManager.Instance.PlayAndFadeIn("sfx_ui_shop_text_00");
        }

        RestartDialogue();
    }

    public virtual bool IsDialogClose()
    {
        return !m_DialogOpen;
    }

    /// <summary>
    /// _isShop picks the queued entry instead of the one on screen; the last entry is used when the
    /// next index is past the end.
    /// </summary>
    public bool IsInfoBtn(bool _isShop = false)
    {
        if (m_nextMessageID < m_Dialogs.Length)
        {
            return m_DialogOpen && m_Dialogs[GetCurrentID(_isShop)].showBtnInfo;
        }
        return m_DialogOpen && m_Dialogs[m_Dialogs.Length - 1].showBtnInfo;
    }

    public bool IsSkipBtn(bool _isShop = false)
    {
        if (m_nextMessageID < m_Dialogs.Length)
        {
            return m_DialogOpen && m_Dialogs[GetCurrentID(_isShop)].showBtnSkip;
        }
        return m_DialogOpen && m_Dialogs[m_Dialogs.Length - 1].showBtnSkip;
    }

    public bool IsConfirm(bool _isShop = false)
    {
        if (m_nextMessageID < m_Dialogs.Length)
        {
            return m_DialogOpen && m_Dialogs[GetCurrentID(_isShop)].showBtnConfirm;
        }
        return m_DialogOpen && m_Dialogs[m_Dialogs.Length - 1].showBtnConfirm;
    }

    public bool IsAbortBtn(bool _isShop = false)
    {
        if (m_nextMessageID < m_Dialogs.Length)
        {
            return m_DialogOpen && m_Dialogs[GetCurrentID(_isShop)].showBtnAbort;
        }
        return m_DialogOpen && m_Dialogs[m_Dialogs.Length - 1].showBtnAbort;
    }

    /// <summary>
    /// A negative index is clamped to 0.
    /// </summary>
    private int GetCurrentID(bool _isShop)
    {
        int id = m_nextMessageID;
        id = (_isShop) ? m_nextMessageID : m_currentMessageID;

        return (id < 0) ? 0 : id;
    }

    /// <summary>
    /// An index past the end starts from 0; it does not check m_DialogOpen, so it also restarts an
    /// open dialog, and it switches away from SeasonB without a boss-fight check.
    /// </summary>
    public void RestartDialogue(int _msgID = 0) 
    {
        m_DialogOpen = true;
        if (_msgID < m_Dialogs.Length)
        {
            m_nextMessageID = _msgID;
            m_currentMessageID = _msgID;
        }
        else
        {
            m_nextMessageID = 0;
            m_currentMessageID = 0;
        }

        if (CDralaviaSeasonManager.Instance != null && CDralaviaSeasonManager.Instance.IsCurrentSeason(CDralaviaSeasonManager.Instance.SeasonB))
        {
            CDralaviaSeasonManager.Instance.SwitchSeason();
        }

        // Lets SetDialog run before Start has called init.
        if (!m_message)
        {
            init();
        }
        ShowMsg();

        Panel_txt.SetActive(true);
    }

    /// <summary>
    /// Advances like Confirm but without button or sound checks; on the last entry it shows it
    /// again and sets m_isFinish.
    /// </summary>
    public void NextMessage()
    {
        ShowMsg();
    }

    public bool IsFinish()
    {
        return m_isFinish;
    }

    /// <summary>
    /// Pauses Update and the given shop's input for m_btnDisableTime, then restores the buttons and
    /// shows the next line.
    /// </summary>
    public void StopForSave(GameObject _triggerObject)
    {
        StartCoroutine(DisableButtons(_triggerObject));
    }

    IEnumerator DisableButtons(GameObject _triggerObject)
    {
        m_stopShopNav = true;
        CDralaviaShop shop = null;

        if (_triggerObject)
        {
            shop = _triggerObject.GetComponent<CDralaviaShop>();

            if (shop)
            {
                shop.DoWait(true);
            }
        }

        if (CDralaviaGUIManager.GetInstance())
        {
            CDralaviaGUIManager.GetInstance().DisableButtons();
        }
        yield return new WaitForSeconds(m_btnDisableTime);
        if (CDralaviaGUIManager.GetInstance())
        {
            // Restores the buttons of the queued entry, which ShowMsg below then puts on screen.
            CDralaviaGUIManager.GetInstance().ShowBtnAbort(m_Dialogs[m_nextMessageID].showBtnAbort, m_Dialogs[m_nextMessageID].BtnAbortID);
            CDralaviaGUIManager.GetInstance().ShowBtnConfirm(m_Dialogs[m_nextMessageID].showBtnConfirm, m_Dialogs[m_nextMessageID].BtnConfirmID);
            CDralaviaGUIManager.GetInstance().ShowBtnInfo(m_Dialogs[m_nextMessageID].showBtnInfo, m_Dialogs[m_nextMessageID].BtnInfoID);
            CDralaviaGUIManager.GetInstance().ShowBtnSkip(m_Dialogs[m_nextMessageID].showBtnSkip, m_Dialogs[m_nextMessageID].BtnSkipID);
        }
        
        if (shop)
        {
            shop.DoWait(false);
        }
        m_stopShopNav = false;
        ShowMsg();
    }
}
