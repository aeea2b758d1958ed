/*
 * Provides the base for pad or keyboard menus. While m_canNav holds, Up and Down move a wrapping
 * index over m_MenuButtons, showing the new button's "Select" child and hiding the old one.
 * Confirm calls the overridable ButtonPress, and Abort returns to the play menu's main menu. Start
 * shows each GUI prompt whose text id is above zero. StartNextScene disables navigation, plays a
 * sound, waits briefly, then swaps the current scene's logic for the loading scene logic.
 */
using System.Collections;
using System.Collections.Generic;
using DRALAVIA;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CDralaviaMenuNav : MonoBehaviour
{
    /// <summary>
    /// Serializable so a root object and its buttons can be assigned in the inspector as one group.
    /// </summary>
    [System.Serializable]
	public class GroupObject
    {
		public GameObject m_rootObject;
        public GameObject[] m_buttons;
	}

    /// <summary>
    /// These are prompt text ids; ShowButtons shows a prompt only when its id is above zero, so 0
    /// hides it.
    /// </summary>
    public int m_btnTextIdConfirm;
    public int m_btnTextIdAbort;
    public int m_btnTextIdSkyp;
    public int m_btnTextIdInfo;

    public Transform[] m_MenuButtons;

    protected int m_buttonIndxCur;
    /// <summary>
    /// Starts at -1 so the first NavMenu frame differs from the current index 0 and highlights the
    /// first button.
    /// </summary>
    protected int m_buttonIndxOld = -1;

    /// <summary>
    /// WaitToStart turns this off so input cannot trigger a second scene change during the delay.
    /// </summary>
    protected bool m_canNav = true;

    protected string m_confirmBtnSound = "sfx_ui_shop_buy_00";
    private float m_waitBeforStart = 0.3f;

    protected virtual void Start()
    {
        ShowButtons();
    }

    protected virtual void Update()
    {
        if (m_canNav)
        {
            NavMenu();
        }
    }

    protected virtual void NavMenu()
    {
        if (InputManager.Instance.m_playerActions == null)
        {
            InputManager.Instance.ResetPlayerActions();
        }

        if (InputManager.Instance.m_playerActions.Up.WasPressed)
        {
            m_buttonIndxCur--;
            if(m_buttonIndxCur < 0)
            {
                m_buttonIndxCur = m_MenuButtons.Length - 1;
            }
        }
        else if (InputManager.Instance.m_playerActions.Down.WasPressed)
        {
            m_buttonIndxCur++;
            if(m_buttonIndxCur >= m_MenuButtons.Length)
            {
                m_buttonIndxCur = 0;
            }
        }

        // Show hide indicator
        if (m_buttonIndxCur != m_buttonIndxOld)
        {
            // The bounds check skips hiding when the old index is still -1.
            if (m_buttonIndxOld >= 0 && m_buttonIndxOld < m_MenuButtons.Length)
            {
                m_MenuButtons[m_buttonIndxOld].Find("Select").gameObject.SetActive(false);
            }
            m_buttonIndxOld = m_buttonIndxCur;
            m_MenuButtons[m_buttonIndxCur].Find("Select").gameObject.SetActive(true);
        }

        if (InputManager.Instance.m_playerActions.Confirm.WasPressed)
        {
            ButtonPress();
        }
        else if (InputManager.Instance.m_playerActions.Abort.WasPressed)
        {
            CDralaviaPlayMenu.Instance.BackToMainMenu();
        }
	}

    /// <summary>
    /// Empty hook: subclasses decide what the current index does.
    /// </summary>
    protected virtual void ButtonPress(bool _isSubMenu = false)
    {
	}

    protected virtual void ShowButtons()
    {
        if (CDralaviaGUIManager.GetInstance())
        {
            CDralaviaGUIManager.GetInstance().ShowBtnAbort(m_btnTextIdAbort > 0, m_btnTextIdAbort);
            CDralaviaGUIManager.GetInstance().ShowBtnConfirm(m_btnTextIdConfirm > 0, m_btnTextIdConfirm);
            CDralaviaGUIManager.GetInstance().ShowBtnSkip(m_btnTextIdSkyp > 0, m_btnTextIdSkyp);
            CDralaviaGUIManager.GetInstance().ShowBtnInfo(m_btnTextIdInfo > 0, m_btnTextIdInfo);
        }
    }

    protected void StartNextScene(string _curScene, string _playSound = "")
    {
        StartCoroutine(WaitToStart(_curScene, _playSound));
    }

    protected IEnumerator WaitToStart(string _curScene, string _playSound)
    {
        m_canNav = false;

        // A null or empty sound name falls back to the default confirm sound.
        if (string.IsNullOrEmpty(_playSound))
        {
            CAudioManager.Instance.PlayAndFadeIn("sfx_ui_shop_buy_00");
        }
        else
        {
            CAudioManager.Instance.PlayAndFadeIn(_playSound);
        }

        // The sound starts before this m_waitBeforStart delay (0.3 seconds), so it begins before
        // the current scene's logic is removed.
        yield return new WaitForSeconds(m_waitBeforStart);

        CLogicManager.Instance.RemoveLogic(CLogicManager.Instance.GetLogicBySceneName(_curScene));

        CLogicManager.Instance.AddLogic<CDralaviaLoadingScene>();
    }
}
