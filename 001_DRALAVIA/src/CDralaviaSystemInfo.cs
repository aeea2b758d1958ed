/*
 * Shows a modal message popup for one InfoType. ShowSystemInfo uses the first MassageInfo whose
 * type matches and sets the localized text. It also sets the button prompts, marks the input
 * manager as in a dialog, hides the given objects and activates m_root. While m_root is active,
 * Update handles at most one enabled button per frame, checking abort, confirm, info and skip in
 * that order. Every button ends in CloseInfo, and only Confirm passes true. CloseInfo restores the
 * hidden objects and then either calls the stored callback once or, if there is none, clears the
 * dialog flag after 0.1 s.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MoreMountains.Tools;
using MoreMountains.CorgiEngine;
using UnityEngine.UI;
using Facepunch.Steamworks;

/// <summary>
/// CDralaviaSystemInfo.
/// </summary>
public class CDralaviaSystemInfo : MonoBehaviour
{
    /// <summary>
    /// Configuration for one popup type: each show flag is paired with the ID passed to the GUI
    /// manager for that button prompt, and massageID is the localization key.
    /// </summary>
    [System.Serializable]
    public class MassageInfo
    {
        public InfoType infoType;
        public bool showBtnConfirm = true;
        public int BtnConfirmID;
        public bool showBtnAbort = false;
        public int BtnAbortID;
        public bool showBtnInfo = false;
        public int BtnInfoID;
        public bool showBtnSkip = false;
        public int BtnSkipID;
        [Space(10)]
        public int massageID;
    }

    public enum InfoType
    {
        Treeling,
        TreelingPlant,
        BonusLevel,
    }

    public Text m_msgText;
    public MassageInfo[] m_massageInfos;
    [Space(10)]
    public GameObject m_root;
    /// <summary>
    /// Objects hidden while the popup is open and turned back on by CloseInfo.
    /// </summary>
    private GameObject[] m_paramObjs;
    private MassageInfo m_currentInfo;
    /// <summary>
    /// One-shot result callback, called with true for Confirm and false for every other button.
    /// </summary>
    private System.Action<bool> m_callBackAction;
#region ButtonStates

    // Update is called once per frame
    void Update()
    {
        // If several buttons are pressed on the same frame, the order of these checks gives abort
        // priority.
        if (m_root.activeSelf && m_currentInfo != null)
        {
            if (m_currentInfo.showBtnAbort && InputManager.Instance.m_playerActions.Abort.WasPressed)
            {
                Abort();
            }
            else if (m_currentInfo.showBtnConfirm && InputManager.Instance.m_playerActions.Confirm.WasPressed)
            {
                Confirm();
            }
            else if (m_currentInfo.showBtnInfo && InputManager.Instance.m_playerActions.Info.WasPressed)
            {
                Info();
            }
            else if (m_currentInfo.showBtnSkip && InputManager.Instance.m_playerActions.Skip.WasPressed)
            {
                Skip();
            }
        }
    }

    /// <summary>
    /// Skip this instance.
    /// </summary>
    private void Skip()
    {
        CloseInfo();
    }

    /// <summary>
    /// Info this instance.
    /// </summary>
    private void Info()
    {
        CloseInfo();
    }

    /// <summary>
    /// Confirm this instance.
    /// </summary>
    private void Confirm()
    {
        CloseInfo(true);
    }

    /// <summary>
    /// Abort this instance.
    /// </summary>
    private void Abort()
    {
        CloseInfo();
    }
#endregion

    public void CloseInfo(bool _closeResult = false)
    {
        // When the popup is already closed this does nothing, so closing twice cannot call the
        // callback twice.
        if (!m_root.activeSelf)
        {
            return;
        }
        DRALAVIA.CDralaviaGUIManager.GetInstance().DisableButtons();
        m_root.SetActive(false);
        if (m_paramObjs != null)
        {
            foreach (GameObject obj in m_paramObjs)
            {
                obj.SetActive(true);
            }
        }
        // The callback is copied and cleared before it is called, so a callback that opens a new
        // popup with its own callback keeps that new one.
        System.Action<bool> callBack = m_callBackAction;
        m_callBackAction = null;
        if (callBack != null)
        {
            callBack(_closeResult);
        }
        else
        {
            // Without a callback, the dialog flag is cleared 0.1 s later rather than at once; with
            // a callback, the flag is left as it is.
            StartCoroutine(ResetMove());
        }
    }

    private IEnumerator ResetMove()
    {
        yield return new WaitForSeconds(0.1f);
        InputManager.Instance.m_dialogOpen = false;
    }

    /// <summary>
    /// This overload leaves m_callBackAction untouched. If no entry matches _infoType, nothing
    /// changes and no popup appears.
    /// </summary>
    public void ShowSystemInfo(InfoType _infoType, int _param = -1, GameObject[] _deativateActivateObjs = null)
    {
        foreach (MassageInfo info in m_massageInfos)
        {
            if (info.infoType == _infoType)
            {
                m_currentInfo = info;
                if (m_msgText)
                {
                    if (_param >= 0)
                    {
                        // A non-negative _param selects the localization overload that takes a
                        // parameter.
                        m_msgText.text = CDralaviaLocaManager.GetInstance().Get(info.massageID, _param);
                    }
                    else
                    {
                        m_msgText.text = CDralaviaLocaManager.GetInstance().Get(info.massageID);
                    }
                }
                // Button prompts are set only when the CorgiEngine GUIManager singleton exists.
                if (MoreMountains.Tools.Singleton<MoreMountains.CorgiEngine.GUIManager>.Instance)
                {
                    DRALAVIA.CDralaviaGUIManager.GetInstance().ShowBtnConfirm(info.showBtnConfirm, info.BtnConfirmID);
                    DRALAVIA.CDralaviaGUIManager.GetInstance().ShowBtnInfo(info.showBtnInfo, info.BtnInfoID);
                    DRALAVIA.CDralaviaGUIManager.GetInstance().ShowBtnSkip(info.showBtnSkip, info.BtnSkipID);
                    DRALAVIA.CDralaviaGUIManager.GetInstance().ShowBtnAbort(info.showBtnAbort, info.BtnAbortID);
                }
                InputManager.Instance.m_dialogOpen = true;

                // This replaces any earlier list without restoring it.
                m_paramObjs = _deativateActivateObjs;
                if (m_paramObjs != null)
                {
                    foreach (GameObject obj in m_paramObjs)
                    {
                        obj.SetActive(false);
                    }
                }
                m_root.SetActive(true);
                break;
            }
        }
    }

    /// <summary>
    /// The callback is stored before the search, so it is kept even when no entry matches.
    /// </summary>
    public void ShowSystemInfo(InfoType _infoType, System.Action<bool> _action, int _param = -1, GameObject[] _deativateActivateObjs = null)
    {
        m_callBackAction = _action;
        foreach (MassageInfo info in m_massageInfos)
        {
            if (info.infoType == _infoType)
            {
                m_currentInfo = info;
                if (m_msgText)
                {
                    if (_param >= 0)
                    {
                        m_msgText.text = CDralaviaLocaManager.GetInstance().Get(info.massageID, _param);
                    }
                    else
                    {
                        m_msgText.text = CDralaviaLocaManager.GetInstance().Get(info.massageID);
                    }
                }
                if (MoreMountains.Tools.Singleton<MoreMountains.CorgiEngine.GUIManager>.Instance)
                {
                    DRALAVIA.CDralaviaGUIManager.GetInstance().ShowBtnConfirm(info.showBtnConfirm, info.BtnConfirmID);
                    DRALAVIA.CDralaviaGUIManager.GetInstance().ShowBtnInfo(info.showBtnInfo, info.BtnInfoID);
                    DRALAVIA.CDralaviaGUIManager.GetInstance().ShowBtnSkip(info.showBtnSkip, info.BtnSkipID);
                    DRALAVIA.CDralaviaGUIManager.GetInstance().ShowBtnAbort(info.showBtnAbort, info.BtnAbortID);
                }
                InputManager.Instance.m_dialogOpen = true;

                m_paramObjs = _deativateActivateObjs;
                if (m_paramObjs != null)
                {
                    foreach (GameObject obj in m_paramObjs)
                    {
                        obj.SetActive(false);
                    }
                }
                m_root.SetActive(true);
                break;
            }
        }
    }
}
