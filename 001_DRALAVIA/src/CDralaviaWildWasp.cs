/*
 * Scene logic for the 2-3_Wild_Wasp level. OnStart prepares the camera transition, runs the base
 * start and publishes this object as Instance and current logic. It marks a dialog as open, turns
 * shooter input off, refreshes the HUD and enables the first child of the HUD UI, creating the HUD
 * if it is missing, then starts the level sound. OnEnd stops the sound and clears Instance.
 */
using DRALAVIA;
using MoreMountains.CorgiEngine;
using UnityEngine;

public class CDralaviaWildWasp : CLogic
{
    public CDralaviaWildWasp()
        : base()
    {
        Scene = "2-3_Wild_Wasp";
    }

    public static CDralaviaWildWasp Instance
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
            // Sets the dialog-open flag at start; OnEnd leaves it unchanged.
            InputManager.Instance.m_dialogOpen = true;
        }

        if (InputManager.Instance && InputManager.Instance.m_playerActions != null)
        {
            InputManager.Instance.m_playerActions.m_isShooter = false;
        }

        if (CDralaviaGUIManager.GetInstance())
        {
            CDralaviaGUIManager.GetInstance().RefreshHUD();
        }

        CDralaviaDebug.Assert(m_Instance.m_bScreenInit, "Starting 2-3_Wild_Wasp");
        if (CDralaviaGUIManager.GetInstance() != null && CDralaviaGUIManager.GetInstance().m_HUD_UI != null)
        {
            CDralaviaGUIManager.GetInstance().m_HUD_UI.transform.GetChild(0).gameObject.SetActive(true);
        }
        else if (CDralaviaGUIManager.GetInstance() != null)
        {
            // When m_HUD_UI is null, the next line relies on InitHUD having set it.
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
        base.OnEnd();

        m_Instance = null;
    }

    private static CDralaviaWildWasp m_Instance = null;
}
