/*
 * Scene logic for the 2-2_Tricky_Treetops_Pell level, which turns shooter input on. OnStart
 * prepares the camera, publishes Instance and current logic, sets up the HUD and the level sound,
 * then looks up the HUD loader logic. Once that loader is found, OnUpdate counts down one second
 * and then hides the loading screen a single time. OnEnd stops the sound and clears Instance.
 */
using DRALAVIA;
using MoreMountains.CorgiEngine;
using UnityEngine;

public class CDralaviaTrickyTreetops : CLogic
{
    public CDralaviaTrickyTreetops()
        : base()
    {
        Scene = "2-2_Tricky_Treetops_Pell";
    }

    public static CDralaviaTrickyTreetops Instance
    {
        get { return m_Instance; }
    }
    /// <summary>
    /// Fetched from the logic manager at the end of OnStart; if it is null, the countdown never
    /// runs and this logic never hides the loading screen.
    /// </summary>
    CDralaviaHUDLoader m_HUD = null;
    bool m_HUDHide = false;
    /// <summary>
    /// Seconds left before HideLoadingScreen is called; for example, at 60 frames per second it
    /// reaches 0 after about 60 updates.
    /// </summary>
    float m_HUDHideCountdown = 1f;
    public override void OnStart()
    {

        CDralaviaCameraManager.Instance.PreInitCameraTransition();

        base.OnStart();

        m_Instance = this;

        CDralaviaGameManager.GetInstance().m_CurrentLogic = this;

        if (CDralaviaGUIManager.GetInstance())
        {
            CDralaviaGUIManager.GetInstance().RefreshHUD();
        }

        if (InputManager.Instance && InputManager.Instance.m_playerActions != null)
        {
            InputManager.Instance.m_playerActions.m_isShooter = true;
        }

        CDralaviaDebug.Assert(m_Instance.m_bScreenInit, "Starting 2-2_Tricky_Treetops_Pell");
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
        m_HUD = CLogicManager.Instance.GetLogic<CDralaviaHUDLoader>();
    }

    public override void OnUpdate()
    {
        if (m_HUD != null && !m_HUDHide)
        {
            m_HUDHideCountdown -= Time.deltaTime;
            if (m_HUDHideCountdown <= 0)
            {
                m_HUD.HideLoadingScreen();
                // Latches, so HideLoadingScreen is called only once for each instance.
                m_HUDHide = true;
            }
        }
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

    private static CDralaviaTrickyTreetops m_Instance = null;
}
