/*
 * Scene logic for the 3-3_Spiteful_Spider level. OnStart prepares the camera transition, runs the
 * base start and publishes this object as Instance and current logic. It marks a dialog as open,
 * turns shooter input off, refreshes the HUD and enables the first child of the HUD UI, creating
 * the HUD if needed. It then starts the level sound and resets the player's ladder flag. OnEnd
 * stops the sound and clears Instance.
 */
using DRALAVIA;
using MoreMountains.CorgiEngine;
using UnityEngine;

public class CDralaviaSpitefulSpider : CLogic
{
    public CDralaviaSpitefulSpider()
        : base()
    {
        Scene = "3-3_Spiteful_Spider";
    }

    public static CDralaviaSpitefulSpider Instance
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
            // Sets the dialog-open flag at scene start; nothing in this file clears it again.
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

        CDralaviaDebug.Assert(m_Instance.m_bScreenInit, "Starting 3-3_Spiteful_Spider");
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

        // Runs last, after the HUD and sound setup; the game manager's Player must be non-null at
        // this point.
        CDralaviaGameManager.GetInstance().Player.LadderDown = false;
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

    private static CDralaviaSpitefulSpider m_Instance = null;
}
