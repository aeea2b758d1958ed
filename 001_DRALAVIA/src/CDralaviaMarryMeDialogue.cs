/*
 * Dialog that hands a choice back to a caller. OpenDialog stores a callback. Before the last
 * message, Confirm or a message's timer advances through ShowMsg. Once m_end is reached, Abort,
 * Confirm, Info and Skip report 0, 1, 2 and 3, then close the dialog and deactivate the object.
 * CloseDialog clears the callback, so each opening needs a fresh one.
 */
using UnityEngine;
using MoreMountains.CorgiEngine;
using DRALAVIA;
using System;

public class CDralaviaMarryMeDialogue : CDralaviaDialog
{
    Action<int> m_result;

    protected override void Update()
    {
        if (!m_DialogOpen)
            return;

        if (InputManager.Instance.m_playerActions == null)
            return;

        // Untimed messages advance only on Confirm while the text panel is active.
        if (!m_end && !m_Dialogs[m_currentMessageID].timeDialog && IsConfirm() && InputManager.Instance.m_playerActions.Confirm.WasPressed && Panel_txt.activeSelf)
        {
            if (CAudioManager.Instance != null)
            {
                CAudioManager.Instance.PlayAndFadeIn("sfx_ui_shop_text_switch_00", PlayType.SFX, 0f);
            }

            ShowMsg();
        }
        else if(!m_end && m_Dialogs[m_currentMessageID].timeDialog)
        {
            // Timed messages advance on their own once waitTime has passed.
            m_timer += Time.deltaTime;

            if (m_timer > m_Dialogs[m_currentMessageID].waitTime)
            {
                if (CAudioManager.Instance != null)
                {
                    CAudioManager.Instance.PlayAndFadeIn("sfx_ui_shop_text_switch_00", PlayType.SFX, 0f);
                }

                ShowMsg();
            }
        }
        else if (m_end && !m_Dialogs[m_currentMessageID].timeDialog && InputManager.Instance.m_playerActions.Abort.WasPressed && IsAbortBtn())
        {
            // Requires opening through OpenDialog(Action<int>); the base OpenDialog leaves
            // m_result unset. Branches are checked in order, so Abort wins over Confirm in the
            // same frame.
            m_result(0);

            CloseDialog();

            gameObject.SetActive(false);
        }
        else if (m_end && !m_Dialogs[m_currentMessageID].timeDialog && IsConfirm() && InputManager.Instance.m_playerActions.Confirm.WasPressed)
        {
            m_result(1);

            CloseDialog();

            gameObject.SetActive(false);
        }
        else if (m_end && !m_Dialogs[m_currentMessageID].timeDialog && IsInfoBtn() && InputManager.Instance.m_playerActions.Info.WasPressed)
        {
            m_result(2);

            CloseDialog();

            gameObject.SetActive(false);
        }
        else if (m_end && !m_Dialogs[m_currentMessageID].timeDialog && IsSkipBtn() && InputManager.Instance.m_playerActions.Skip.WasPressed)
        {
            m_result(3);

            CloseDialog();

            gameObject.SetActive(false);
        }
        else if(InputManager.Instance.m_playerActions != null && InputManager.Instance.m_playerActions.Abort.WasPressed)
        {
            // Before the end, Abort or Skip closes the dialog without reporting a result.
            if (IsAbortBtn())
            {
                CloseDialog();
                gameObject.SetActive(false);
            }
        }
        else if(InputManager.Instance.m_playerActions != null && InputManager.Instance.m_playerActions.Skip.WasPressed)
        {
            if(IsSkipBtn())
            {
                CloseDialog();
                gameObject.SetActive(false);
            }
        }
        else if(m_end && m_Dialogs[m_currentMessageID].timeDialog)
        {
            // A timed final message closes the dialog after waitTime, also without a result.
            m_timer += Time.deltaTime;

            if (m_timer > m_Dialogs[m_currentMessageID].waitTime)
            {
                CloseDialog();

                gameObject.SetActive(false);
            }
        }

        // Re-asserted every frame while open, so input elsewhere stays blocked.
        if(m_DialogOpen)
            InputManager.Instance.m_dialogOpen = true;
    }

    public void OpenDialog(Action<int> _result)
    {
        // Stored before the base open, so the callback is in place before the first Update.
        m_result = _result;

        OpenDialog();
    }

    public override void CloseDialog()
    {
        // Cleared before the base close, so a later close cannot report a stale choice.
        m_result = null;

        base.CloseDialog();
    }
}
