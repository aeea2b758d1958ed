/*
 * Scene logic for the 0-3_Withering_Witch level. Besides the usual level setup, OnStart sets
 * input's dialog-open and witch-fight flags. OnEnd clears the witch-fight flag after stopping the
 * sound and before the base end, so that flag is set only while this logic is running. Instance is
 * published in OnStart and cleared at the end of OnEnd.
 */
using DRALAVIA;
using MoreMountains.CorgiEngine;
using UnityEngine;

public class CDralaviaWitheringWitch : CLogic
{
    public CDralaviaWitheringWitch()
        : base()
    {
        Scene = "0-3_Withering_Witch";
    }

    public static CDralaviaWitheringWitch Instance
    {
        get { return m_Instance; }
    }

    public override void OnStart()
    {

        CDralaviaCameraManager.Instance.PreInitCameraTransition();

        base.OnStart();

        m_Instance = this;

        CDralaviaGameManager.GetInstance().m_CurrentLogic = this;

        if (InputManager.Instance)
        {
            // Both flags are set only when InputManager exists; m_witchFigth is reset in OnEnd.
            InputManager.Instance.m_dialogOpen = true;
            InputManager.Instance.m_witchFigth = true;
        }

        if (InputManager.Instance && InputManager.Instance.m_playerActions != null)
        {
            InputManager.Instance.m_playerActions.m_isShooter = false;
        }

        if (CDralaviaGUIManager.GetInstance())
        {
            CDralaviaGUIManager.GetInstance().RefreshHUD();
        }

        CDralaviaDebug.Assert(m_Instance.m_bScreenInit, "Starting 0-3_Withering_Witch");
        if (CDralaviaGUIManager.GetInstance() != null && CDralaviaGUIManager.GetInstance().m_HUD_UI != null)
        {
            CDralaviaGUIManager.GetInstance().m_HUD_UI.transform.GetChild(0).gameObject.SetActive(true);
        }
        else if (CDralaviaGUIManager.GetInstance() != null)
        {
            CDralaviaGUIManager.GetInstance().InitHUD();
            CDralaviaGUIManager.GetInstance().m_HUD_UI.transform.GetChild(0).gameObject.SetActive(true);
        }
        CDralaviaAudioMixer.Instance.PlayLvlSound();
    }



    public override void OnEnd()
    {
        if (CAudioManager.Instance != null)
        {
            CDralaviaAudioMixer.Instance.StopLvlSound();
        }
        // This write is unguarded, so InputManager.Instance must be non-null here; m_dialogOpen is
        // not reset.
        InputManager.Instance.m_witchFigth = false;
        base.OnEnd();

        m_Instance = null;
    }

    private static CDralaviaWitheringWitch m_Instance = null;
}
