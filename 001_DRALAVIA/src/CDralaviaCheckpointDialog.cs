/*
 * Runs the checkpoint dialog on top of the base dialog. While the dialog is open on a message that
 * shows the abort button, Abort closes it with a back sound and Info asks the checkpoint logic
 * singleton to buy the checkpoint. Callers open it with SetMessageIDAndOpen, which writes the
 * message ID into the first or the last dialog entry. A nonnegative cost stored by the
 * two-argument overload makes OpenDialog show the message with that cost.
 */
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;

public class CDralaviaCheckpointDialog : CDralaviaDialog 
{
    int m_cost = -1;

    protected override void Update()
    {
        if (m_DialogOpen && m_Dialogs[m_currentMessageID].showBtnAbort)
        {
            if (MoreMountains.CorgiEngine.InputManager.Instance.m_playerActions.Abort.WasPressed)
            {
                CloseDialog();
                CAudioManager.Instance.PlayAndFadeIn("SFX_UI_shop_back_00");
                // Returning skips base.Update for the frame in which the dialog was closed.
                return;
            }
            else if (MoreMountains.CorgiEngine.InputManager.Instance.m_playerActions.Info.WasPressed)
            {
                CDralaviaCheckpointDialogLogic.Instance.BuyCheckPoint();
            }
        }
        
        base.Update();
    }

    public override void CloseDialog()
    {
        base.CloseDialog();

        InputManager.Instance.m_dialogOpen = false;
        
        if(CDralaviaCheckpointDialogLogic.Instance != null)
        {
            CDralaviaCheckpointDialogLogic.Instance.CloseDialog();
        }
    }

    public void SetMessageIDAndOpen(int _msgID)
    {
        m_Dialogs[0].messageID = _msgID;
        OpenDialog();
    }

    public void SetMessageIDAndOpen(int _msgID, int _cost)
    {
        m_cost = _cost;
        m_Dialogs[m_Dialogs.Length - 1].messageID = _msgID;
        OpenDialog();
    }

    public override void OpenDialog(bool _dontSwitch = false)
    {
        if(m_DialogOpen)
        {
            return;    
        }
        m_DialogOpen = true;
        CAudioManager.Instance.PlayAndFadeIn("sfx_ui_shop_text_00");

        // When the season manager exists and season B is current, the season is switched before
        // the message is shown.
        if (DRALAVIA.CDralaviaSeasonManager.Instance && DRALAVIA.CDralaviaSeasonManager.Instance.IsCurrentSeason(DRALAVIA.CDralaviaSeasonManager.Instance.SeasonB))
        {
            DRALAVIA.CDralaviaSeasonManager.Instance.SwitchSeason();
        }

        if (m_cost >= 0)
        {
            ShowMsg(m_cost);
        }
        else
        {
            ShowMsg();
        }

        Panel_txt.SetActive(true);
    }
}
