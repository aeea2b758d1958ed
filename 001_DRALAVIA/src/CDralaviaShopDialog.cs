/*
 * Advances the shop dialog each frame. Manual messages move on when Confirm is pressed while the
 * text panel is visible. Timed messages move on once m_timer passes the message's waitTime. While
 * the dialog is open, the input manager is marked as in a dialog and the player is stopped from
 * running.
 */
using UnityEngine;
using MoreMountains.CorgiEngine;

public class CDralaviaShopDialog : CDralaviaDialog
{
    /// <summary>
    /// Update is called every frame, if the MonoBehaviour is enabled.
    /// </summary>
    protected override void Update()
    {
        if(IsAbortBtn(true) && InputManager.Instance.m_playerActions.Abort.WasPressed)
        {
            // The early return also skips stopping the player on this frame.
            return;
        }
        if (m_DialogOpen && !m_isFinish && !m_Dialogs[m_currentMessageID].timeDialog)
        {
            if (InputManager.Instance.m_playerActions.Confirm.WasPressed && Panel_txt.activeSelf)
            {
                CAudioManager.Instance.PlayAndFadeIn("sfx_ui_shop_text_switch_00");
                ShowMsg();
            }
        }
        else if (m_DialogOpen && !m_isFinish && m_Dialogs[m_currentMessageID].timeDialog)
        {
            m_timer += Time.deltaTime;
            if (m_timer > m_Dialogs[m_currentMessageID].waitTime)
            {
                CAudioManager.Instance.PlayAndFadeIn("sfx_ui_shop_text_switch_00");
                ShowMsg();
            }
        }
        else if (m_isFinish && m_Dialogs[m_currentMessageID].timeDialog)
        {
            // After the last timed message the timer keeps counting, but nothing advances.
            m_timer += Time.deltaTime;
        }
        if (m_DialogOpen)
        {
            if (m_player != null)
            {
                InputManager.Instance.m_dialogOpen = true;
                m_player.StopRunning();
            }
            else
            {
                Debug.LogError("Player = NULL");
            }
        }
    }
}
